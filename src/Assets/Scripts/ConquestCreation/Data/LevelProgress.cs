using UnityEngine;

public class LevelProgress : ScriptableObject
{

    [SerializeField]
    private LevelData level;
    [SerializeField]
    private int objectivesDone;
    [SerializeField]
    private float bestTime = 99*60*60+59*60+59; //Some high number, equival to seconds
    [SerializeField]
    private int minUnitsUsed = -1;
    [SerializeField]
    private float totalTimePlayed;
    [SerializeField]
    private int totalUnitsUsed;
    [SerializeField]
    private bool locked;
    [SerializeField]
    private bool initiallyLocked;
    [SerializeField]
    private bool firstRewardClaimed = false;

    #region Fields
    public LevelData Level { get { return level; } set { level = value; } }
    public int ObjectivesDone { get { return objectivesDone; } set { objectivesDone = value; } }
    /// <summary>
    /// Best time in seconds.
    /// </summary>
    public float BestTime { get { return bestTime; } set { bestTime = value; } }
    /// <summary>
    /// Units used to finish the level succesfully. If -1 is returned it means the level hasn't been passed.
    /// </summary>
    public int MinUnitsUsed { get { return minUnitsUsed; } set { minUnitsUsed = value; } }
    /// <summary>
    /// Total time played in this level in seconds.
    /// </summary>
    public float TotalTimePlayed { get { return totalTimePlayed; } set { totalTimePlayed = value; } }
    /// <summary>
    /// Inclusive of retries (also failures).
    /// </summary>
    public int TotalUnitsUsed { get { return totalUnitsUsed; } set { totalUnitsUsed = value; } }
    /// <summary>
    /// This means the player has not unlocked this level.
    /// </summary>
    public bool Locked { get { return locked; } set { locked = value; } }
    /// <summary>
    /// Matches the initial state of lock. True if "Locked" was true in the last "Reset" call.
    /// </summary>
    public bool InitiallyLocked { get { return initiallyLocked; } set { initiallyLocked = value; } }
    public bool FirstRewardClaimed { get { return firstRewardClaimed; } set { firstRewardClaimed = value; } }
    #endregion

    /// <summary>
    /// This means the player has completed at least the required minimum of objectives to pass the level.
    /// </summary>
    public bool Passed { get { return ObjectivesDone > 0; } }

    /// <summary>
    /// Resets this progress to a "new progress file" state.
    /// </summary>
    public void Reset()
    {
        // Restores the level's starting lock state. Reset never changes InitiallyLocked itself.
        Locked = InitiallyLocked;
        ObjectivesDone = 0;
        // Keep this equal to the bestTime initializer so a reset file matches a fresh one.
        BestTime = 99 * 60 * 60 + 59 * 60 + 59;
        MinUnitsUsed = -1;
        TotalTimePlayed = 0;
        TotalUnitsUsed = 0;
        firstRewardClaimed = false;
    }

    public override string ToString()
    {
        // Fields are joined with '^' in the exact order ParseAndLoad reads them. InitiallyLocked
        // is not written, so it keeps its asset value. A level name containing '^' would shift
        // every later field.
        return (Level.name + '^' + ObjectivesDone + '^' + BestTime + '^' + MinUnitsUsed + '^' + TotalTimePlayed + '^' + TotalUnitsUsed + '^' + Locked + '^' +  FirstRewardClaimed);
    }

    public static void ParseAndLoad(string data)
    {
        // Expects at least eight fields. Fewer throw IndexOutOfRangeException, and any extra
        // fields are ignored.
        string[] components = data.Split('^');
        int index = 0;
        // The first field is the level name. Values are written into the existing progress object
        // returned for that name, not a new one.
        LevelProgress progress = ConquestProgress.Instance.GetLevelProgress(components[index++]);
        progress.objectivesDone = int.Parse(components[index++]);
        progress.bestTime = float.Parse(components[index++]);
        progress.minUnitsUsed = int.Parse(components[index++]);
        progress.totalTimePlayed = float.Parse(components[index++]);
        progress.totalUnitsUsed = int.Parse(components[index++]);
        progress.locked = bool.Parse(components[index++]);
        progress.firstRewardClaimed = bool.Parse(components[index++]);
    }
}

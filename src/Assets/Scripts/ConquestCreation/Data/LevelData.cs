/*
 * Holds one level's settings as a Unity asset and resolves what it only names by path: next levels
 * under "Levels/", its layout under "LevelsLayout/" and its progress record under
 * "Levels/Progress/". The layout and progress are loaded on first access and cached in
 * non-serialized fields, and the grid-related properties read straight from that loaded layout.
 * CopyFrom overwrites the gameplay settings from another level. The static helpers scan every
 * level asset to filter by zone, read the selected level from player preferences or find the
 * highest numeric level number.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class LevelData : ScriptableObject
{
    [SerializeField]
    private string displayName;
    [SerializeField]
    private KeyRegionName levelZone;
    [SerializeField]
    private string levelNumber;
    [SerializeField]
    private List<string> nextLevelsName = new List<string>(1);
    [SerializeField]
    private List<UnitImprovement> improvementRequirements = new List<UnitImprovement>();
    [SerializeField]
    private bool isBossLevel;
    [SerializeField]
    private string levelLayoutName;
    /// <summary>
    /// Cache for the layout named by levelLayoutName; it is not serialized, so it is filled again
    /// from Resources after this asset is loaded.
    /// </summary>
    private LevelLayout tempLevelLayout;
    [SerializeField]
    private List<Objective> objectives = new List<Objective>();
    [SerializeField]
    private LevelReward rewardFirstTime;
    [SerializeField]
    private LevelReward reward;
    [SerializeField]
    private bool outsideReward = true;
    [SerializeField]
    private int maxWeight = 10;
    /// <summary>
    /// Compared with fixedUnits.Count by AllFixed, e.g. 3 slots and 3 fixed units make AllFixed
    /// true.
    /// </summary>
    [SerializeField]
    private int fixedSlots = 3;
    [SerializeField]
    private List<FixedUnitDetail> fixedUnits = new List<FixedUnitDetail>();
    [SerializeField]
    private bool isProcedural = false;
    /// <summary>
    /// Fraction of the enemies' weight used by calcWeightForProceduralGeneratedLevel; the inspector
    /// limits it to 0..1.
    /// </summary>
    [SerializeField]
    [Range(0,1)]
    private float enemyWeightPercentage = 1f;
    [SerializeField]
    private List<ColRule> colRules = new List<ColRule>();
    [SerializeField]
    private List<LineRule> lineRules = new List<LineRule>();
    [SerializeField]
    private List<EntityRule> entityRules = new List<EntityRule>();
    
    // Progress
    private LevelProgress levelProgress;

    #region Fields
    public string DisplayName { get { return displayName; } set { displayName = value; } }

    public KeyRegionName LevelZone { get { return levelZone; } set { levelZone = value; } }

    /// <summary>
    /// This is a string because some levels might have names such as:
    /// 2-T, 2-I, 10, 10-T, 10-X ... etc.
    /// </summary>
    public string LevelNumber { get { return levelNumber; } set { levelNumber = value; } }

    public List<string> NextLevelsName { get { return nextLevelsName; } set { nextLevelsName = value; } }

    /// <summary>
    /// Falls back to an empty string when no next level is listed, so callers get no index
    /// exception on an empty list.
    /// </summary>
    public string NextLevelName { get { return nextLevelsName.Count > 0 ? nextLevelsName[0] : string.Empty; } }

    public List<LevelData> NextLevels
    {
        get
        {
            // Builds a fresh list and loads each named asset on every access; Resources.Load
            // yields null for a missing name, so the result keeps one entry per name, possibly
            // null, in the listed order.
            List<LevelData> nextLevels = new List<LevelData>(nextLevelsName.Count);
            NextLevelsName.ForEach(delegate (string levelName) {
                nextLevels.Add(Resources.Load<LevelData>("Levels/" + levelName));
            });
            return nextLevels;
        }
    }

    /// <summary>
    /// Returns null when no next level is listed rather than loading "Levels/" with an empty name.
    /// </summary>
    public LevelData NextLevel { get { return nextLevelsName.Count > 0 ? Resources.Load<LevelData>("Levels/" + NextLevelName) : null; } }

    public List<UnitImprovement> ImprovementRequirements { get { return improvementRequirements; } }

    public bool IsBossLevel { get { return isBossLevel; } set { isBossLevel = value; } }

    public LevelLayout LevelLayout
    {
        get
        {
            // Only a successful load is cached; if the named asset is missing, the lookup repeats
            // on every access.
            if (tempLevelLayout == null)
            {
                tempLevelLayout = Resources.Load<LevelLayout>("LevelsLayout/" + levelLayoutName);
            }
            return tempLevelLayout;
        }
        set
        {
            // Stores the asset's name so the choice survives serialization; the value must not be
            // null because its name is read.
            levelLayoutName = value.name;
            tempLevelLayout = value;
        }
    }

    public bool HasZombieDrop()
    {
        // Walks every cell of every line and stops at the first whose dropped unit refers to
        // entity data; the outer check skips cells with no drop set.
        foreach (LevelLayout.LineData lineData in LevelLayout.Lines)
        {
            foreach (LevelLayout.CellData cell in lineData.Cells)
            {
                if(cell.ZombieDropped != null)
                {
                    if(cell.ZombieDropped.EntityDataRelated != null)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Passthrough.
    /// </summary>
    public List<LevelLayout.LineData> Lines { get { return LevelLayout.Lines; } }
	/// <summary>
	/// Size the a Cell in this level.
	/// </summary>
    public Vector2 CellSize { get { return new Vector2(Cell.CellSize.x * CameraUtil.RatioProportionToRefRatio(), Cell.CellSize.y); } }

    public List<Objective> Objectives { get { return objectives; } }

    public List<LevelLayout.MultiLineEnemy> EnemiesMultiLine { get { return LevelLayout.EnemiesMultiLine; } }

    public LevelReward RewardFirstTime { get { return rewardFirstTime; } }

    public LevelReward Reward { get { return reward; } }

    public bool OutsideReward { get { return outsideReward; } set { outsideReward = value; } }

    public int MaxWeight { get { return maxWeight; } set { maxWeight = value; } }

    public int FixedSlots { get { return fixedSlots; } set { fixedSlots = value; } }

    public List<FixedUnitDetail> FixedUnits { get { return fixedUnits; } }

    public bool IsProcedural { get { return isProcedural; } set { isProcedural = value; } }

    public float EnemyWeightPercentage { get { return enemyWeightPercentage; } set { enemyWeightPercentage = value; } }

    public List<ColRule> ColRules { get { return colRules; } }

    public List<LineRule> LineRules { get { return lineRules; } }

    public List<EntityRule> EntityRules { get { return entityRules; } }

    public List<TileData> PossibleTiles { get { return LevelLayout.PossibleTiles; } }

    public LevelProgress LevelProgress
    {
        get
        {
            // Searches all progress assets for the one whose Level is this asset; if none matches,
            // the field stays null and the search runs again on the next access.
            if(levelProgress == null)
            {
                levelProgress = new List<LevelProgress>(Resources.LoadAll<LevelProgress>("Levels/Progress/")).Find(delegate (LevelProgress obj) {
                    return obj.Level == this;
                });
            }
            return levelProgress;
        }
    }

    /// <summary>
    /// True if there are enough fixed slots filled with fixed (unrandom) units.
    /// </summary>
    public bool AllFixed { get { return fixedSlots <= fixedUnits.Count; } }

    #endregion

    /// <summary>
    /// Edits this level to look exactly the same as the one passed by argument.
    /// </summary>
    /// <param name="otherLevelData">Level to copy from.</param>
    public void CopyFrom(LevelData otherLevelData)
    {
        // Copies gameplay settings only; display name, zone, level number, next levels,
        // improvement requirements and layout name keep their current values.
        isBossLevel = otherLevelData.isBossLevel;
        // Writes the other layout's lines into this level's own layout asset instead of swapping
        // the reference, so each level keeps its own layout.
        LevelLayout.CopyFrom(otherLevelData.LevelLayout);
        // A new list holding the same objective entries, so adding or removing objectives here
        // later does not change the other level's list.
        objectives = new List<Objective>(otherLevelData.objectives);
        // Both rewards of the other level must be set, since Clone is called on them directly.
        rewardFirstTime = (LevelReward)otherLevelData.rewardFirstTime.Clone();
        reward = (LevelReward)otherLevelData.reward.Clone();
        outsideReward = otherLevelData.outsideReward;
        maxWeight = otherLevelData.maxWeight;
        fixedSlots = otherLevelData.fixedSlots;
        fixedUnits.Clear();
        fixedUnits = ArrayUtils.Clone(otherLevelData.fixedUnits);
        IsProcedural = otherLevelData.IsProcedural;
        enemyWeightPercentage = otherLevelData.enemyWeightPercentage;
        colRules.Clear();
        colRules = ArrayUtils.Clone(otherLevelData.colRules);
        lineRules.Clear();
        lineRules = ArrayUtils.Clone(otherLevelData.lineRules);
        entityRules.Clear();
        entityRules = ArrayUtils.Clone(otherLevelData.entityRules);
    }

    /// <summary>
    /// Calculates the max weight the procedural level should generate based on the weight of the enemies.
    /// </summary>
    /// <param name="enemiesWeight">Enemies weight.</param>
    public int calcWeightForProceduralGeneratedLevel(int enemiesWeight)
    {
        // Scales the enemy weight by EnemyWeightPercentage and rounds to an integer, e.g. 30 with
        // 0.5 gives 15.
        return Mathf.RoundToInt(enemiesWeight * EnemyWeightPercentage);
    }

	/// <summary>
	/// This is useful for editor scripts only, level scripts shouldn't use this method since it
	/// reloads everything everytime it is called.
	/// </summary>
	public static LevelData[] getAllLevels()
	{
		// Loads every LevelData asset under "Levels/" on each call, with no caching.
		return Resources.LoadAll<LevelData>("Levels/");
	}

	/// <summary>
	/// Get all levels for a given zone.
	/// </summary>
	public static LevelData[] getLevelsForZone(KeyRegionName keyRegion)
	{
        // Loads all levels and keeps those whose zone equals keyRegion, in load order; an empty
        // array comes back when none match.
        List<LevelData> levels = new List<LevelData>(Resources.LoadAll<LevelData>("Levels/"));
        return levels.FindAll(delegate (LevelData obj) {
            return obj.LevelZone == keyRegion;
        }).ToArray();
	}

	public static LevelData getSelectedLevel()
	{
		// Reads the name stored under "LevelSelected" in PlayerPrefs, using "Level01" when the key
		// is absent; the result is null if no level asset has that name.
		string levelName = PlayerPrefs.GetString("LevelSelected", "Level01");
		LevelData level = Resources.Load<LevelData>("Levels/" + levelName);
		return level;
	}

    public static int getLastLevelNumber()
    {
        // Starts at -1, which is returned when no level has a purely integer number.
        int max = -1;
        int number;
        foreach (LevelData level in getAllLevels())
        {
            // Numbers such as "10-T" fail to parse and are skipped, so levels numbered "2", "10"
            // and "10-T" yield 10.
            if(int.TryParse(level.levelNumber, out number))
            {
                if (number > max)
                {
                    max = number;
                }
            }
        }
        return max;
    }
}

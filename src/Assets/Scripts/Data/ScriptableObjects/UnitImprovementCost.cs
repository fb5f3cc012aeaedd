/*
 * Tracks study progress for an improvement that units work on, scaled by how many units study
 * compared with a maximum. Each update adds elapsed time since the checkpoint, times efficiency,
 * divided by TotalTime, and then moves the checkpoint to now. Changing UnitsStudying first credits
 * progress at the old count, then recomputes InProgress and saves. ToString and ParseAndFill store
 * progress, unit count, state, checkpoint ticks and an optional entity name.
 */
using System;
using UnityEngine;

/// <summary>
/// Represents the cost to perform an improvement to an entity as a whole.
/// Required for special resource and time based costs.
/// </summary>
[Serializable]
public class UnitImprovementCost : ImprovementCost, ISerializationCallbackReceiver {

    [SerializeField]
    private int maxUnitsToSit;

    [SerializeField]
    private int minUnitsToSit; // Min Units to research

    [SerializeField]
    private int unitsStudying;

    [SerializeField]
    private EntityData entityDataRelated;

    public EntityData EntityDataRelated {
        get {
            return entityDataRelated;
        }
        set {
            this.entityDataRelated = value;
        }
    }

    public float TimeWithMaxUnits {
        get {
            return TotalTime;
        }
        set {
            TotalTime = value;
        }
    }

    public int MaxUnitsToSit {
        get {
            return maxUnitsToSit;
        }
        set {
            maxUnitsToSit = value;
        }
    }

    public int MinUnitsToSit {
        get {
            return minUnitsToSit;
        }
        set {
            minUnitsToSit = value;
        }
    }

    public int UnitsStudying {
        get {
            return unitsStudying;
        }
        // updateProgress must run before the new count is stored, so time already spent is
        // credited at the old rate.
        set {
            updateProgress();
            unitsStudying = value;
            InProgress = unitsStudying > 0 && Progress < 1f;
            Persister.SaveSchoolData();
        }
    }

    public void OnBeforeSerialize() {
    }

    public void OnAfterDeserialize() {
        // DateTimeKind.Local won't be deserialized, so we construct ourselves the dateTime
        if (this.checkPointForGUI.year > 0) {
            this.checkPoint = new DateTime(
            checkPointForGUI.year, checkPointForGUI.month, checkPointForGUI.day,
            checkPointForGUI.hours, checkPointForGUI.minutes, checkPointForGUI.seconds, checkPointForGUI.miliseconds);
        }
    }

    public override void updateProgress() {
        // Below the minimum, or once complete, nothing accrues, but the checkpoint still moves to
        // now, so time spent under the minimum is not credited later.
        if (UnitsStudying >= MinUnitsToSit && Progress < 1f) {
            float timeSpent = TimeManager.calcDifferenceToCurrentTime(CheckPoint);
            float efficience = calcEfficience(UnitsStudying, MaxUnitsToSit);
            Progress += timeSpent * efficience / TimeWithMaxUnits;
            if (Progress > 1f) {
                InProgress = false;
                Progress = 1f;
            }
        }
        CheckPoint = DateTime.Now;
    }

    /// <summary>
    /// Efficiency rises with diminishing gains and reaches 1 at maxUnits. With maxUnits 3, rate =
    /// 0.2 and dTotal = 3·(1 − 0.4) = 1.8, so 2 units give 1.6/1.8 ≈ 0.89 and 1 unit gives 1/1.8 ≈
    /// 0.56.
    /// </summary>
    public static float calcEfficience(int unitsStudying, int maxUnits) {
        float rate = -1f / (-2f * maxUnits + 1);
        float dTotal = (maxUnits * (1 - (maxUnits - 1) * rate));
        float dNow = (unitsStudying * (1 - (unitsStudying - 1) * rate)) / dTotal;
        return dNow;
    }

    public override float calcRemainingTime() {
        return calcRemainingTimeFor(UnitsStudying);
    }

    /// <summary>
    /// Divides the remaining share of TotalTime by efficiency; e.g. TotalTime 100, Progress 0.5 and
    /// efficiency 0.5 give 100. Zero or fewer units return Single.MaxValue.
    /// </summary>
    public float calcRemainingTimeFor(int unitsStudying) {
        if (unitsStudying > 0) {
            float efficience = calcEfficience(unitsStudying, MaxUnitsToSit);
            return TotalTime * (1 - Progress) / efficience;
        } else {
            return Single.MaxValue;
        }
    }

    public bool isMinReached() {
        return UnitsStudying >= MinUnitsToSit;
    }

	public override string ToString() {
        string str = this.Progress + ";" + unitsStudying + ";" + InProgress + ";" + checkPoint.Ticks;
        if(this.entityDataRelated != null) {
            str += ";" + this.entityDataRelated.name;
        }
        return str;
    }

    /// <summary>
    /// Writes unitsStudying directly, so unlike the UnitsStudying setter it does no progress update
    /// or save. Only a fifth part, if present, sets the entity.
    /// </summary>
    public static void ParseAndFill(UnitImprovementCost cost, string data) {
        string[] parts = data.Split(';');
        cost.Progress = Single.Parse(parts[0]);
        cost.unitsStudying = Int32.Parse(parts[1]);
        cost.InProgress = Boolean.Parse(parts[2]);
        cost.CheckPoint = new DateTime(long.Parse(parts[3]));
        if(parts.Length > 4) {
            cost.entityDataRelated = Resources.Load("Units/" + parts[4]) as EntityData;
        }
    }
}

/*
 * Records a queued production of some amount of one entity type, started at a given time, and
 * computes the time left. Setting CreationTime also rebuilds a GUIDateTime copy, which
 * OnAfterDeserialize uses to restore the DateTime after Unity deserialization. ToString and Parse
 * use "ticks;entityName;amount" and load the entity from the Units resources folder.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitCreation : ISerializationCallbackReceiver, ICloneable {

    private const string SERIALIZATION_DATE_TIME_FORMAT = "MM/dd/yy hh:mm:ss.fff tt";

    [SerializeField]
    private EntityData entityDataRelated;
    [SerializeField]
    private DateTime creationTime;
    [SerializeField]
    private GUIDateTime creationTimeForGUI;
    [SerializeField]
    private int amount;

	public UnitCreation() {}

    public UnitCreation(EntityData entityData, DateTime creationTime, int amount) {
        this.EntityDataRelated = entityData;
        this.CreationTime = creationTime;
        this.Amount = amount;
    }

    public UnitCreation(EntityData entityData, DateTime creationTime) : this(entityData, creationTime, 1){}
    
	public EntityData EntityDataRelated {
		get {
			return this.entityDataRelated;
		}
		set {
			this.entityDataRelated = value;
		}
	}

    public DateTime CreationTime {
        get {
            return this.creationTime;
        }
        set {
            this.creationTime = value;
            this.creationTimeForGUI = new GUIDateTime(this.creationTime);
        }
    }

    public int Amount {
        get {
            return amount;
        }
        set {
            amount = value;
        }
    }

    /// <summary>
    /// Total time is BuildingTime times Amount, counted from CreationTime and clamped at 0; e.g.
    /// BuildingTime 10, Amount 3 and 12 elapsed leave 18.
    /// </summary>
    public float calcLeftTime() {
        float deltaSpentTime = TimeManager.calcDifferenceToCurrentTime(this.CreationTime);
        return Mathf.Max(EntityDataRelated.BuildingTime * Amount - deltaSpentTime, 0f);
    }

    public void OnBeforeSerialize() { }

    public void OnAfterDeserialize() {
        // DateTimeKind.Local won't be deserialized, so we construct ourselves the dateTime
        if (this.creationTimeForGUI.year > 0) {
            this.creationTime = new DateTime(
            creationTimeForGUI.year, creationTimeForGUI.month, creationTimeForGUI.day,
            creationTimeForGUI.hours, creationTimeForGUI.minutes, creationTimeForGUI.seconds, creationTimeForGUI.miliseconds);
        }
    }

    public override string ToString() {
        return creationTime.Ticks + ";" + entityDataRelated.name + ";" + amount;
    }

    public static UnitCreation Parse(string data) {
        UnitCreation unitCreation = new UnitCreation();
        string[] parts = data.Split(';');
        // Going through the CreationTime setter rebuilds the GUIDateTime copy; the ticks carry no
        // DateTimeKind, so the Kind is Unspecified.
        unitCreation.CreationTime = new DateTime(long.Parse(parts[0]));
        // An unknown name, or an asset that is not EntityData, leaves entityDataRelated null
        // through the as cast.
        unitCreation.entityDataRelated = Resources.Load("Units/" + parts[1]) as EntityData;
        unitCreation.amount = int.Parse(parts[2]);
        return unitCreation;
    }

    public object Clone() {
        return new UnitCreation(EntityDataRelated, CreationTime, Amount);
    }
}

/*
 * Pairs an EntityData with a count, ordered by the entity's SortOrder. It converts a pair to and
 * from "quantity;entityName" and loads the entity from the Units resources folder; Clone and
 * CompareTo are virtual so subclasses can override them.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitDetail : ICloneable, IComparable {

    [SerializeField]
    private EntityData entityDataRelated;

    [SerializeField]
    private int quantity;

	public UnitDetail() { }

    public UnitDetail(EntityData entityData) : this(entityData, 1){}

    public UnitDetail(EntityData entityData, int quantity) {
        this.entityDataRelated = entityData;
        this.quantity = quantity;
    }

	public EntityData EntityDataRelated {
		get {
			return entityDataRelated;
		}
		set {
			entityDataRelated = value;
		}
	}

	public int Quantity {
		get {
			return quantity; 
		}
		set {
			quantity = value;
		}
	}

    /// <summary>
    /// Returns the entity related to the unit data of this detail
    /// </summary>
    public Entity getEntity() {
        return entityDataRelated.EntityRelated;
    }

    public override string ToString() {
        return quantity + ";" + entityDataRelated.name;
    }

    public static UnitDetail Parse(string data) {
        string[] parts = data.Split(';');
        int quantity = Int32.Parse(parts[0]);
        // An unknown name, or an asset that is not EntityData, gives null through the as cast.
        EntityData unit = Resources.Load("Units/" + parts[1]) as EntityData;
        return new UnitDetail(unit, quantity);
    }

    public virtual object Clone() {
        return new UnitDetail(EntityDataRelated, Quantity);
    }
	
    /// <summary>
    /// Objects that are not UnitDetail compare as equal (0), and a null EntityDataRelated on either
    /// side throws.
    /// </summary>
    public virtual int CompareTo(object obj) {
	    if(obj is UnitDetail) {
            UnitDetail other = (UnitDetail) obj;
            return this.EntityDataRelated.SortOrder.CompareTo(other.EntityDataRelated.SortOrder);
        }
        return 0;
	}
}

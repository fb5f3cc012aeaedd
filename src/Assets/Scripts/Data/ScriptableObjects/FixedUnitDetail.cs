/*
 * Extends UnitDetail with a level, which the shorter constructors default to 1, and carries that
 * level through cloning and the ';'-separated text form.
 */
using System;
using UnityEngine;

[Serializable]
public class FixedUnitDetail : UnitDetail
{
    [SerializeField]
    private int level = 1;

    public FixedUnitDetail(EntityData entityDataRelated, int quantity, int level) : base(entityDataRelated, quantity)
    {
        this.level = level;
    }

    public FixedUnitDetail(EntityData entityDataRelated, int quantity) : this(entityDataRelated, quantity, 1)
    {
        
    }

    public FixedUnitDetail(EntityData entityDataRelated) : this(entityDataRelated, 1)
    {
        
    }

    public FixedUnitDetail() : base()
    {

    }

    public int Level
    {
        get { return level; }
        set { level = value; }
    }

    public override object Clone()
    {
        return new FixedUnitDetail(EntityDataRelated, Quantity, Level);
    }

    /// <summary>
    /// Expects quantity;name;level. For example "3;Name;2" gives quantity 3, the EntityData at
    /// Resources path Units/Name, and level 2. A missing part or a non-number throws.
    /// </summary>
    public static new UnitDetail Parse(string data)
    {
        string[] detail = data.Split(';');
        int quantity = int.Parse(detail[0]);
        EntityData entity = (EntityData)Resources.Load("Units/" + detail[1]);
        int level = int.Parse(detail[2]);

        return new FixedUnitDetail(entity, quantity, level);
    }

    public override string ToString()
    {
        return base.ToString() + ";" + level;
    }
}

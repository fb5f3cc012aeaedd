/// <summary>
/// MELEE is 0, the value an unassigned field of this type holds.
/// </summary>
public enum AttackType
{
    MELEE,
    RANGED
}

public enum UnitType
{
}

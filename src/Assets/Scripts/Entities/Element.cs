/// <summary>
/// Element of an attack or an entity. Entities default to NEUTRAL.
/// </summary>
public enum Element
{
    NEUTRAL,
    ICE,
    FIRE,
    ELECTRIC
}

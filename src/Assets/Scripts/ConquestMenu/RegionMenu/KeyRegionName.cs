/// <summary>
/// Member names are matched as strings in RegionController.getKeyRegion, so a rename needs that
/// switch updated.
/// </summary>
public enum KeyRegionName
{
    GUERRILLA,
    ROBOTS,
    CLANS,
    UNUSED
}

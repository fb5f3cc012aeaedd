/// <summary>
/// Floor tile kinds. HIDDEN tiles drop entities, and the GO_ kinds shift them to a neighbouring
/// line.
/// </summary>
public enum TileType
{
    GOOD,
    HIDDEN,
    GO_UP,
    GO_DOWN,
    GO_BOTH
}

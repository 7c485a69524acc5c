/// <summary>
/// Layout of dropped loot. RANDOM picks one of GRID..INCIRCLE, which must stay in a row.
/// </summary>
public enum DROP_OFFSET_TYPE
{
    RANDOM = 0,
    GRID,
    ARC,
    LINE,
    CIRCLE,
    INCIRCLE,
}

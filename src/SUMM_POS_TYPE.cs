/// <summary>
/// Where a summoned actor appears: SPT_ON_SELF at the summoner's current position; any other
/// value at the summoner's spawn location.
/// </summary>
public enum SUMM_POS_TYPE
{
    SPT_ON_SELF = 0,
}

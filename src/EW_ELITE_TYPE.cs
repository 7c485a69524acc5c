/// <summary>
/// Rank of an actor, from the profile "Type" string (ACBasicConfig.ConvertEliteType).
/// </summary>
public enum EW_ELITE_TYPE
{
    Easy = 0,
    Normal,
    Hard,
    Elite,
    MiniBoss,
    Boss,
    Epic,
    Chest,
    Bigchest,
    Obj,
    BigObj,
}

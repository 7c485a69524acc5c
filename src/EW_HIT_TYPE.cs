/// <summary>
/// How a body reacts to a hit. HurtAgentNormal ranks reactions by value: a lower one cannot
/// replace a higher playing one (except PARRYATT, or when FORCE_BACK plays), so UP lies above KNOCK.
/// NONE is 0 and NORMAL is 1: hits of 1 or more count toward a juggle, and lethal ones above 1 turn to KNOCK.
/// </summary>
public enum EW_HIT_TYPE
{
    NONE = 0,
    NORMAL,
    HURT_NORMAL,
    HURT_FLASH,
    PARRYATT,
    PARRY_FAIL,
    BLACKHOLE,
    KNOCK,
    UP,
    DOWN,
    DIZZY,
    LEVITATE,
    PETRIFY,
    FORCE_BACK,
    FORCE_FREEZE,
}

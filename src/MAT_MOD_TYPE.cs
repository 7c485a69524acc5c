/// <summary>
/// Timed material effect (flash, loop, petrify) kept in an ACMaterialModeConfig. NONE means no effect.
/// </summary>
public enum MAT_MOD_TYPE
{
    NONE = 0,
    SELECT,
    HURT,
    GOD,
    HURT_LOOP,
    GOD_LOOP,
    PETRIFY,
    CRACK,
}

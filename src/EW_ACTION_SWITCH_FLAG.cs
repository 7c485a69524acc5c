/// <summary>
/// Switches an AIAgent keeps on its actor while an action or effect runs (AIAgent.SetActionSwitchFlag).
/// </summary>
public enum EW_ACTION_SWITCH_FLAG
{
    CANT_MOVE = 0,
    CANT_ROTATE,
    INVINCIBLE,
    IN_GOD,
    IN_RIGIDBODY,
    IN_RIGIDBODY2,
    IN_DEEP_FREEZE,
    IN_SUPER_NAMEKIAN,
    ONEHITKILL,
}

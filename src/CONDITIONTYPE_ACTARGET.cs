/// <summary>
/// What a target condition measures.
/// </summary>
public enum CONDITIONTYPE_ACTARGET
{
    DISTANCE = 0,
    ANGLE,
    HITTYPE,
    ANGLE_INPUTDIR,
}

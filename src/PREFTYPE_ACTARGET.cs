/// <summary>
/// What a target preference compares.
/// </summary>
public enum PREFTYPE_ACTARGET
{
    DISTANCE = 0,
    ANGLE,
    HITTYPE,
    TIME,
}

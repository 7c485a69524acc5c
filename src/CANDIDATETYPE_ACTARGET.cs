/// <summary>
/// Where a target choice takes its candidates from. NONE disables the choice.
/// </summary>
public enum CANDIDATETYPE_ACTARGET
{
    NONE = 0,
    RECENT_VICTIM,
    RECENT_INFLICTOR,
}

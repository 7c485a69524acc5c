/// <summary>
/// Result of an actor's parry, kept until the next hit reads it: NONE, a parry, or a failed one.
/// </summary>
public enum EW_PARRY_EFFECT
{
    NONE = 0,
    PARRY,
    FAIL,
}

/// <summary>
/// What ends a change over time of an attribute: its duration, its count of steps, or the
/// attribute reaching full (rising) or empty (falling).
/// </summary>
public enum ACAttributeDOTEndCondition
{
    TIME = 0,
    COUNT,
    VALUE,
}

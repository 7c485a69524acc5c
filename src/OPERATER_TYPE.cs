/// <summary>
/// Comparison of a value with a threshold ("value op threshold").
/// </summary>
public enum OPERATER_TYPE
{
    GREATER = 0,
    GREATEREQUAL,
    LESS,
    LESSEQUAL,
    EQUAL,
}

/// <summary>
/// Character effect an attack or a charge plays. INVALID means none.
/// </summary>
public enum EW_CHARACTER_EFFECT
{
    INVALID = -1,
}

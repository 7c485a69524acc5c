/// <summary>
/// Outcome of the critical roll for one hit. NONE until DamageCounter has rolled.
/// </summary>
public enum DMG_RESULT_TYPE
{
    NONE = 0,
    HIT,
    CRITICAL,
}

/// <summary>
/// Material set a render unit wears, one MaterialTypeConfig each. DEFAULT is the normal look.
/// </summary>
public enum MAT_TYPE
{
    DEFAULT = 0,
    DEFAULT_PETRIFY,
    DEFAULT_STONECRACK,
    EVIL_WARRIOR,
    EVIL_ASSASSIN,
    EVIL_MAGE,
}

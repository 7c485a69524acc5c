/// <summary>
/// Element of an attack. The value indexes the element boost and reduction arrays
/// (EW_CONST.MAX_DAMAGE_TYPE of them); NONE (0) is physical and gets no element factor.
/// </summary>
public enum ELEMENT_TYPE
{
    NONE = 0,
    FIRE,
    ICE,
    LIGHTNING,
    POISON,
}

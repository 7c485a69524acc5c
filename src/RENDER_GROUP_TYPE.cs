/// <summary>
/// Group of render units of a character: the skinned body, the armour and the weapons.
/// </summary>
public enum RENDER_GROUP_TYPE
{
    AC_SKINNED = 0,
    AC_ARMOR,
    AC_WEAPON,
}

/// <summary>
/// Kind of weapon a slot holds. MAX means no particular kind (all weapons).
/// </summary>
public enum EW_EQUIPMENTS_TYPE
{
    WEAPON_HEAVY = 0,
    WEAPON_LIGHT,
    MAX,
}

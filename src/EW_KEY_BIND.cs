/// <summary>
/// Input key an attack is bound to. The values follow the key mapping in EW_CONST (EW_KEY_*), so
/// (int) of a key is its slot there; NONE (no key) lies below it, and a key above 0 is an attack key.
/// </summary>
public enum EW_KEY_BIND
{
    NONE = -1,
    DIRECTION = EW_CONST.EW_KEY_DIRECTION,
    ATTACK_1 = EW_CONST.EW_KEY_ATTACK_1,
    ATTACK_2 = EW_CONST.EW_KEY_ATTACK_2,
}

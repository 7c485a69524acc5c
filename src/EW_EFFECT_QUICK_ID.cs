/// <summary>
/// Key of a group of global effects in HitEffectList. Hit effects use the hit's ELEMENT_TYPE value as
/// the key, so 0 is the physical (blood) group. No key is named by the code.
/// </summary>
public enum EW_EFFECT_QUICK_ID
{

}

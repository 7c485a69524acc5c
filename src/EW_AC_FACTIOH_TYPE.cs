/// <summary>
/// Faction of an actor. The value is the physics layer its collision objects are put on, so it
/// must be a layer index (see EW_CONST.LAYER_*).
/// </summary>
public enum EW_AC_FACTIOH_TYPE
{
    NEUTRAL_2 = EW_CONST.LAYER_NEUTRAL_2,
}

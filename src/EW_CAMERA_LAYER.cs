/// <summary>
/// Physics layers (indices 0..31, not masks) that the effect and shadow cameras add to their culling
/// masks. UNSTATIC_OBJ is EW_CONST.LAYER_UNSTATIC_OBJ; TRANSPARENT_FX is Unity's built-in layer 1.
/// </summary>
public enum EW_CAMERA_LAYER
{
    TRANSPARENT_FX = 1,
    UNSTATIC_OBJ = EW_CONST.LAYER_UNSTATIC_OBJ,
    SHADOWCASTER = 24,
    ADVANCE_EFFECT_MASK = 25,
}

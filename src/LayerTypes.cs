/// <summary>
/// Physics layers (indices) of their own; Role holds the 3D preview of the player's character. It
/// is a layer EW_CONST leaves free.
/// </summary>
public enum LayerTypes
{
    Role = 8,
}

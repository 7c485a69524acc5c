/// <summary>
/// Special kind of an equipment. NONE for ordinary gear; WING for wings.
/// </summary>
public enum EW_EQUIP_TYPE
{
    NONE = 0,
    WING,
}

/// <summary>
/// Equipment attribute kinds. EquipAttList saves them by name and reads them back with Enum.Parse.
/// No kind is named by the code.
/// </summary>
public enum EW_HIT_PARAMS
{

}

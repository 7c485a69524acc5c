/// <summary>
/// Kind of an EWObject, kept in its OBJECT_ID: ordinary objects and bullets.
/// </summary>
public enum EW_OBJECT_TYPE
{
    OBJ_NORMAL = 0,
    OBJ_BULLET,
}

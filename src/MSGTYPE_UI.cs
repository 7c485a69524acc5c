/// <summary>
/// UI messages that ManagerEventDispatcher.SendUIMsg routes by type. NULL is 0, so an attribute
/// that never sets one of its message types sends nothing for it.
/// </summary>
public enum MSGTYPE_UI
{
    NULL = 0,
    AC_HP_CHANGE,
    AC_CFP_CHANGE,
    AC_CFP_FULL,
    AC_CFP_EMPTY,
}

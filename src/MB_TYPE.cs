/// <summary>
/// Kind of message box. One bit each, tested in this order by UIMessageBoxManager.ShowMessageBox;
/// MB_OKCANCEL is its own bit, not MB_OK | MB_CANCEL.
/// </summary>
[System.Flags]
public enum MB_TYPE
{
    MB_OK = 1 << 0,
    MB_CANCEL = 1 << 1,
    MB_YESNO = 1 << 2,
    MB_OKCANCEL = 1 << 3,
    MB_SHOW_ITEM = 1 << 4,
    MB_WAITING = 1 << 5,
    MB_OPTIONS = 1 << 6,
    MB_TEXT = 1 << 7,
}

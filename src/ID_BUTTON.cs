/// <summary>
/// The message box button that was clicked, handed to UIMessageBox.OnClickCallback.
/// </summary>
public enum ID_BUTTON
{
    ID_OK = 0,
    ID_CANCEL,
    ID_YES,
    ID_NO,
    ID_OPTION1,
    ID_OPTION2,
    ID_CLOSE,
}

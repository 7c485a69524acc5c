/// <summary>
/// Shared UI constants.
/// </summary>
public static class UIManagerConsts
{
    /// <summary>
    /// Names of UI nodes that UIManager opens by name.
    /// </summary>
    public static class UINodeNameConst
    {
        public const string UINODE_NAME_UIIAP = "UIIAP";
        public const string UINODE_NAME_UIVIP = "UIVIP";
    }
}

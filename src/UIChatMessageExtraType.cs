/// <summary>
/// Kind of guild notice carried in a chat message's extra data, written as its name.
/// </summary>
public enum UIChatMessageExtraType
{
    GUILD_NONE = 0,
    GUILD_MEMBER_ONLINE,
    GUILD_NEW_MEMBER,
    GUILD_ROLE_CHANGE,
    GUILD_LEAVE_MEMBER,
}

/// <summary>
/// Guild-invitation mail that carries the guild's id and name.
/// </summary>
public class MailGuildInvitation : MailBase
{
	public string _guildID;
	public string _guildName;
	
	public MailGuildInvitation()
	{
	}
}

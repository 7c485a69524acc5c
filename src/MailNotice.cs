/// <summary>
/// Notice mail that also carries a guild id and name.
/// </summary>
public class MailNotice : MailBase
{
	public string _guildID;
	public string _guildName;
	
	public MailNotice()
	{
	}
}

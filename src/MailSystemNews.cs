/// <summary>
/// System-news mail with no fields beyond the base mail.
/// </summary>
public class MailSystemNews : MailBase
{	
	public MailSystemNews()
	{
	}
}

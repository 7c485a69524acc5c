/// <summary>
/// Friend-invitation mail that adds nothing beyond the base mail fields.
/// </summary>
public class MailFriendInvitation : MailBase
{	
	public MailFriendInvitation()
	{
	}
}

using System;

/// <summary>
/// Base type for every mail kind. The defaults put creation at the earliest value and expiry at the
/// latest.
/// </summary>
public class MailBase
{
    public enum MailType
    {
        Gift = 0,
        Notice,
        News,
        FriendInvitation,
        GuildInvitation,
        None,
    }
    
	public string _from;
	public string _id;
	public string _subject;
	public string _content;
	public bool _isRead;
	public MailType _type;
    public RoleInfo.ItemClass _mailClass = RoleInfo.ItemClass.All;
	public double _createAt = double.MinValue;
	public double _expireAt = double.MaxValue;
    
    /// <summary>
    /// 邮件过期的时间倒计时 单位天
    /// </summary>
    public static int expireWarnDate = 7;
    
    /// <summary>
    /// 邮件临近过期的高亮时间
    /// </summary>
    public static int expireWarnHighlightDate = 1;
    
	/// <summary>
	/// Matching ignores case, and unknown strings give None. "system_news" maps to News.
	/// </summary>
	public static MailType GetTypeFromString(string type)
	{
		if (type.ToLower() == "gift")
		{
			return MailType.Gift;
		}
		else if (type.ToLower() == "system_news")
		{
			return MailType.News;
		}
        else if (type.ToLower() == "notice")
        {
            return MailType.Notice;
        }
        else if (type.ToLower() == "friend_invite")
        {
            return MailType.FriendInvitation;
        }
        else if (type.ToLower() == "guild_invite")
        {
            return MailType.GuildInvitation;
        }
		
		return MailType.None;
	}
	
	/// <summary>
	/// This is not the inverse of GetTypeFromString: News gives "news" rather than "system_news",
	/// and FriendInvitation gives "friendinvitation".
	/// </summary>
	public static string GetStringFromType(MailType type)
	{
		return type.ToString().ToLower();
	}
	
	public string GetSentDateString()
	{
		return Timer.GetPastTimeString((long)_createAt);
	}
    
    /// <summary>
    /// An expiry of 0 or the unset default means no expiry. Days are truncated toward zero, so 1.9
    /// days left gives 1, less than a day gives 0, and a past expiry gives a negative number.
    /// </summary>
    public int ExpireRemainDate()
    {
        if (_expireAt == 0 || _expireAt == double.MaxValue)
        {
            return int.MaxValue;
        }
        TimeSpan timespan = Timer.ConvertTimestampToDatetime(_expireAt) - Timer.ServerTime;
        return timespan.Days;
    }
}

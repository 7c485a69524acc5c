/*
 * Turns chat transport messages into UIChatMessage objects and builds outgoing JSON payloads. Each
 * payload is a Hashtable holding the sender's level, VIP, id, nickname and server time, with an
 * optional extraData table. UnpackJsonMessage reads the keys NewUserMessage writes. When extraData
 * is present, its extra_type string asks UIChatExtraMessageManager for a copy of a registered
 * prototype, which decodes the table and can later draw a chat item. The guild subclasses share
 * the field layout of UIChatGuildExtraInfo and differ only in their type string and how they
 * render.
 */
using System.Collections;
using System.Collections.Generic;

public class UIChatMessage
{
    public enum ChatType
    {
        UNKOWN = 0,
        WORLD,
        GUILD,
        PLAYER,
    }

    private class Logger : LoggerSingleton<Logger>
    {
        public Logger() { SetLoggerName("UIChatMessage"); }
    }

    public ChatType msgType;
    public string senderName;
    public string playerId;
    public int level;
    public int vipLevel;

    /// <summary>
    /// Parsed with double.Parse from the senderTime string that NewUserMessage writes.
    /// </summary>
    public double sendTimestamp;

    public System.Collections.Hashtable extraData;
    public string content = string.Empty;
    public string destName = string.Empty;
    public string OrigSender = string.Empty;

    public UIChatExtraInterface extraObject;

    /// <summary>
    /// Returns false when no current player id is set, so a message with an empty playerId never
    /// counts as the player's own.
    /// </summary>
    public bool IsFromMe()
    {
        var curId = PlayerAccountManager.Instance.accountInfo.curPlayerID;
        return !string.IsNullOrEmpty(curId) && curId == playerId;
    }

    /// <summary>
    /// Any destination other than the current world room is classed as GUILD, including every
    /// destination when no world room is set. UNKOWN and PLAYER are never assigned here.
    /// </summary>
    private void RefreshType()
    {
        var worldId = PlayerAccountManager.Instance.accountInfo.curWorldChatRoom;
        if(!string.IsNullOrEmpty(worldId) && destName == worldId)
        {
            msgType = ChatType.WORLD;
        }
        else
        {
            msgType = ChatType.GUILD;
        }
    }

    /// <summary>
    /// Decodes the JSON content, then stamps the transport sender and recipient. Exceptions thrown
    /// while decoding (e.g. a non-numeric level string reaching double.Parse) are logged and yield
    /// null. A decoded message with an empty recipient is discarded, because destName is what
    /// routes and stores it.
    /// </summary>
    public static UIChatMessage UnpackMessage(SydanoChat.ChatMessage msg)
    {
        var gm = null as UIChatMessage;
        try
        {
            gm = UnpackJsonMessage(msg.content);
            if(gm != null)
            {
                gm.OrigSender = msg.sender;
            }
        }
        catch(System.Exception e)
        {
            Logger.Error(e.ToString());
        }

        if(gm != null)
        {
            if(string.IsNullOrEmpty(msg.to)) { return null; }
            gm.destName = msg.to; 
            gm.RefreshType();
        }
        return gm;
    }

    /// <summary>
    /// Builds the outgoing payload from the current account and stores the server time as a string.
    /// Extra is nested under extraData only when it is given. The keys match what UnpackJsonMessage
    /// reads, so a message built here decodes back into a UIChatMessage.
    /// </summary>
    public static string NewUserMessage(string text, Hashtable extra)
    {
        RoleInfo role = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
        var json = new Hashtable();
        json[KEY_TEXT_NAME] = text;
        json[KEY_LEVEL_NAME] = role.level;
        json[KEY_VIP_NAME] = PlayerAccountManager.Instance.accountInfo.vip;
        json[KEY_PLAYERID_NAME] = PlayerAccountManager.Instance.accountInfo.curPlayerID;
        json[KEY_SENDER_NAME] = PlayerAccountManager.Instance.accountInfo.nickName;
        json[KEY_SENDER_TIME] = Timer.ConvertDatetimeToTimestamp(Timer.ServerTime).ToString();
        if(extra != null)
        {
            json[KEY_EXTRA_NAME] = extra;
        }

        var str = SydanoJson.jsonEncode(json);
        return str;
    }
    private const string KEY_TEXT_NAME = "text";
    private const string KEY_LEVEL_NAME = "level";
    private const string KEY_VIP_NAME = "vip";
    private const string KEY_PLAYERID_NAME = "playerId";
    private const string KEY_SENDER_NAME = "senderNick";
    private const string KEY_SENDER_TIME = "senderTime";
    private const string KEY_EXTRA_NAME = "extraData";

    /// <summary>
    /// Returns null if the string does not decode to a Hashtable, or if it lacks any of text,
    /// level, vip or playerId. senderNick, senderTime and extraData are optional. Numbers go
    /// through ToString, double.Parse and truncation, so a level of 12 stored as a number or as the
    /// string "12" gives 12.
    /// </summary>
    public static UIChatMessage UnpackJsonMessage(string jsonStr)
    {
        var table = SydanoJson.jsonDecode(jsonStr) as Hashtable;
        if(table != null)
        {
            if(!table.ContainsKey(KEY_TEXT_NAME) ||
                !table.ContainsKey(KEY_LEVEL_NAME) ||
                !table.ContainsKey(KEY_VIP_NAME) ||
                !table.ContainsKey(KEY_PLAYERID_NAME))
            {
                return null;
            }

            var msg = new UIChatMessage();

            // The ContainsKey checks on the four required keys always pass after the guard above;
            // they keep every field read in the same form.
            var curKeyName = KEY_TEXT_NAME;
            if(table.ContainsKey(curKeyName))
            {
                msg.content = table[curKeyName].ToString();
            }

            curKeyName = KEY_LEVEL_NAME;
            if(table.ContainsKey(curKeyName))
            {
                msg.level = (int)double.Parse(table[curKeyName].ToString());
            }
            curKeyName = KEY_VIP_NAME;
            if(table.ContainsKey(curKeyName))
            {
                msg.vipLevel = (int)double.Parse(table[curKeyName].ToString());
            }

            curKeyName = KEY_PLAYERID_NAME;
            if(table.ContainsKey(curKeyName))
            {
                msg.playerId = table[curKeyName].ToString();
            }
            curKeyName = KEY_SENDER_NAME;
            if(table.ContainsKey(curKeyName))
            {
                msg.senderName = table[curKeyName].ToString();
            }

            curKeyName = KEY_SENDER_TIME;
            if(table.ContainsKey(curKeyName))
            {
                msg.sendTimestamp = double.Parse(table[curKeyName].ToString());
            }

            curKeyName = KEY_EXTRA_NAME;
            if(table.ContainsKey(curKeyName))
            {
                msg.extraData = table[curKeyName] as Hashtable;
                if(msg.extraData != null)
                {
                    var protol = SingletonPtr<UIChatExtraMessageManager>.Instance.GetChatProtolByType(UIChatExtraInterface.ReadExtraTypeStr(msg.extraData));
                    protol.DoDecode(msg.extraData);
                    msg.extraObject = protol;
                }
            }

            return msg;
        }

        return null;
    }

    /// <summary>
    /// Builds a message straight from the transport fields without JSON decoding. The long cast
    /// truncates the timestamp to whole units, and msgType keeps its default, UNKOWN.
    /// </summary>
    private static UIChatMessage UnpackSysMessage(SydanoChat.ChatMessage msg)
    {
        return new UIChatMessage()
        {
            senderName = msg.sender,
            content = msg.content,
            sendTimestamp = (long)Timer.ConvertDatetimeToTimestamp(msg.timestamp)
        };
    }
}

/// <summary>
/// Base for typed payloads carried in a message's extraData table. ReadExtraTypeStr reads back the
/// extra_type key that DoEncode writes to pick the subclass, so each subclass needs a distinct
/// GetExtraType string to be told apart.
/// </summary>
public abstract class UIChatExtraInterface : System.ICloneable
{
    public const string EXTRA_TYPE = "extra_type";

    public abstract void RefreshChatItem(UIChatItem item);
    protected UIChatExtraInterface () {}
    /// <summary>
    /// A table without extra_type yields "NONE", which matches none of the registered prototypes.
    /// </summary>
    public static string ReadExtraTypeStr( Hashtable table)
    {
        if(table.ContainsKey(EXTRA_TYPE))
        {
            return table[EXTRA_TYPE].ToString();
        }
        else
        {
            return "NONE";
        }
    }

    public virtual bool DoDecode(System.Collections.Hashtable table)
    {
        return true;
    }

    public virtual void DoEncode(System.Collections.Hashtable table)
    {
        WriteExtraType(table);
    }

    //子类要区分消息类型
    public virtual string GetExtraType()
    {
        return UIChatMessageExtraType.GUILD_NONE.ToString();
    }

    public void WriteExtraType(System.Collections.Hashtable table)
    {
        table[EXTRA_TYPE] = GetExtraType();
    }
    #region Clone
    /// <summary>
    /// MemberwiseClone makes a shallow copy; the string fields share references, which is harmless
    /// because strings are immutable.
    /// </summary>
    public object Clone()
    {
        return this.MemberwiseClone();
    }
    public UIChatExtraInterface Copy()
    {
        return (UIChatExtraInterface)this.Clone();
    }
    #endregion
}

public class UIChatGuildExtraInfo : UIChatExtraInterface
{

    public string guildName;
    public string guildMemberId;
    public string guildMemberName;
    public string guildMsg;

    /// <summary>
    /// Reports success only when online_GuildName is present. The member id, member name and
    /// message are copied when present and otherwise keep their previous values.
    /// </summary>
    public override bool DoDecode(System.Collections.Hashtable table)
    {
        if(base.DoDecode(table))
        {
            var curKey = "online_GuildName";
            bool isRes = false;
            if(table.ContainsKey(curKey))
            {
                guildName = table[curKey].ToString();
                isRes = true;
            }
            curKey = "online_GuildMemberId";
            if(table.ContainsKey(curKey))
            {
                guildMemberId = table[curKey].ToString();
            }
            curKey = "online_GuildMemberName";
            if(table.ContainsKey(curKey))
            {
                guildMemberName = table[curKey].ToString();
            }
            curKey = "online_GuildMsg";
            if(table.ContainsKey(curKey))
            {
                guildMsg = table[curKey].ToString();
            }
            return isRes;
        }
        return false;
    }

    /// <summary>
    /// Writes extra_type through the base first, then all four guild fields (nulls included) under
    /// the same keys DoDecode reads.
    /// </summary>
    public override void DoEncode(System.Collections.Hashtable table)
    {
        base.DoEncode(table);

        table["online_GuildName"] = guildName;
        table["online_GuildMemberId"] = guildMemberId;
        table["online_GuildMemberName"] = guildMemberName;
        table["online_GuildMsg"] = guildMsg;
    }

    public override void RefreshChatItem(UIChatItem item)
    {

    }

    public override string GetExtraType()
    {
        return UIChatMessageExtraType.GUILD_NONE.ToString();
    }
}

public class UIChatGuildMemberOnline : UIChatGuildExtraInfo
{
    /// <summary>
    /// The localized template receives the member name as its {0} argument, and the item is shown
    /// as a system-style entry under the guild message title.
    /// </summary>
    public override void RefreshChatItem(UIChatItem item)
    {
        var title = Localization.instance.Get("IDS_GUILD_MESSAGE");
        var content = Localization.instance.Get("IDS_GUILD_MEMBER_ONINE");
        var finalContent = string.Format(content, guildMemberName);
        item.RefreshSysTypeMessage(title, finalContent);
    }

    public override string GetExtraType()
    {
        return UIChatMessageExtraType.GUILD_MEMBER_ONLINE.ToString();
    }
}

public class UIChatGuildNewMember : UIChatGuildExtraInfo
{
    public override void RefreshChatItem(UIChatItem item)
    {
        var title = Localization.instance.Get("IDS_GUILD_MESSAGE");
        var content = Localization.instance.Get("IDS_GUILD_JOIN_IN");
        var finalContent = string.Format(content, guildMemberName);
        item.RefreshSysTypeMessage(title, finalContent);
    }

    public override string GetExtraType()
    {
        return UIChatMessageExtraType.GUILD_NEW_MEMBER.ToString();
    }
}

public class UIChatGuildRoleChange : UIChatGuildExtraInfo
{
    /// <summary>
    /// Unlike the other guild notices, the body is guildMsg itself rather than a localized
    /// template.
    /// </summary>
    public override void RefreshChatItem(UIChatItem item)
    {
        var title = Localization.instance.Get("IDS_GUILD_MESSAGE");
        item.RefreshSysTypeMessage(title, guildMsg);
    }

    public override string GetExtraType()
    {
        return UIChatMessageExtraType.GUILD_ROLE_CHANGE.ToString();
    }
}

public class UIChatGuildLeaveMember : UIChatGuildExtraInfo
{
    public override void RefreshChatItem(UIChatItem item)
    {
        var title = Localization.instance.Get("IDS_GUILD_MESSAGE");
        var content = Localization.instance.Get("IDS_GUILD_LEAVE");
        var finalContent = string.Format(content, guildMemberName);
        item.RefreshSysTypeMessage(title, finalContent);
    }

    public override string GetExtraType()
    {
        return UIChatMessageExtraType.GUILD_LEAVE_MEMBER.ToString();
    }
}

/// <summary>
/// Holds one prototype per registered extra type and hands out copies, so decoding into a returned
/// object never changes the shared prototype.
/// </summary>
public class UIChatExtraMessageManager : SingletonPtr<UIChatExtraMessageManager>
{
    bool isInit = false;
    List<UIChatExtraInterface> protolBuffers = new List<UIChatExtraInterface>();

    /// <summary>
    /// Initializes on the first call. Returns a copy of the first prototype whose GetExtraType
    /// equals typeStr. An unknown type, including "NONE" or GUILD_NONE, returns null.
    /// </summary>
    public UIChatExtraInterface GetChatProtolByType(string typeStr)
    {
        if(! isInit)
        {
            Init();
        }
        foreach (var item in protolBuffers)
        {
            if(item.GetExtraType() == typeStr)
            {
                var res = item.Copy();
                if(res != null)
                {
                    return res;
                }
                break;
            }
        }
        return null;
    }

    /// <summary>
    /// Registers four types; the GUILD_NONE type reported by UIChatGuildExtraInfo itself gets no
    /// prototype.
    /// </summary>
    private void Init()
    {
        isInit = true;
        protolBuffers.Add(new UIChatGuildMemberOnline());
        protolBuffers.Add(new UIChatGuildNewMember());
        protolBuffers.Add(new UIChatGuildLeaveMember());
        protolBuffers.Add(new UIChatGuildRoleChange());
    }
}

/*
 * Routes chat between the game and SydanoChat. Outgoing text is packed into JSON and sent to the
 * world or to a room. Incoming messages are decoded, kept in a per-room history and passed to
 * listeners for that room. Update first hooks the join callback. On each later call it advances a
 * join sequence (world joined, guild joined, online notice sent), serves one buffered-history
 * listener and handles one incoming message. OnJoinRoom and Update share curState: joins only
 * record progress, and Update acts on it.
 */
using System.Collections.Generic;

public class UIChatManager : Singleton<UIChatManager>
{
    /// <summary>
    /// _CHAT_INIT_ is left when OnJoinRoom reports a world join; _CHAT_READY_ALL ends the sequence
    /// until ResetManager runs.
    /// </summary>
    private enum InnerState
    {
        _CHAT_INIT_,
        _CHAT_JOINED_WORLD,
        _CHAT_JOINING_GUILD,
        _CHAT_JOINED_GUILD,
        _CHAT_READY_ALL
    }

    private class Logger : LoggerSingleton<Logger>
    {
        public Logger() { SetLoggerName("UI.UIChatManager"); }
    }

    private bool isInit = false;
    private InnerState curState = InnerState._CHAT_INIT_;
    private static int BuffCnt = 50;

    private List<UIChatListener> listenerList = new List<UIChatListener>();
    /// <summary>
    /// Listeners registered with buffType wait here until Update passes them their room's stored
    /// history, one listener per Update.
    /// </summary>
    private List<UIChatListener> waitBuffList = new List<UIChatListener>();
    /// <summary>
    /// Local queue of raw messages pulled from SydanoChat; it is refilled only once it is empty.
    /// </summary>
    private List<SydanoChat.ChatMessage> zenmetorChatMsgList = new List<SydanoChat.ChatMessage>();
    private Dictionary<string, List<UIChatMessage>> bufMsgMap = new Dictionary<string, List<UIChatMessage>>();

    private List<string> m_joinedRooms = new List<string>();

    /// <summary>
    /// Restarts the join sequence and forgets joined rooms; listeners and stored histories are
    /// kept.
    /// </summary>
    public void ResetManager()
    {
        curState = InnerState._CHAT_INIT_;
        m_joinedRooms.Clear();
    }
    /// <summary>
    /// Every listener gets live messages for roomName. With buffType it also gets, once and on a
    /// later Update, the history stored for that room at that time.
    /// </summary>
    public void RegChatMessageListener(UnityEngine.MonoBehaviour node, string roomName, UIChatListener.OnReceiveMessage callback, bool buffType = false, UIChatListener.OnReceiveBufferedMessage bufCall = null)
    {
        var l = new UIChatListener();
        l.nodeObject = node;
        l.callback = callback;
        l.BuffType = buffType;
        l.buffCallback = bufCall;
        l.roomName = roomName;

        listenerList.Add(l);
        if (l.BuffType)
        {
            waitBuffList.Add(l);
        }
    }

    /// <summary>
    /// Removes every listener owned by node from listenerList.
    /// </summary>
    public void UnRegListener(UnityEngine.MonoBehaviour node)
    {
        listenerList.RemoveAll(item => item.nodeObject == node);
    }

    #region send method
    public void SendWorldMessage(string content)
    {
        var dest = PackMessage(content, null);
        AutoEchoMessage(dest);
        SydanoChat.Instance().SendWorld(dest);
    }

    /// <summary>
    /// Does nothing when the player has no guild id.
    /// </summary>
    public void SendGuildMessage(string content, System.Collections.Hashtable extraTable = null)
    {
        var guildId = PlayerAccountManager.Instance.accountInfo.guildId;
        if(!string.IsNullOrEmpty(guildId))
        {
            SendMessageTo(content, guildId, extraTable);
        }
    }

    /// <summary>
    /// An empty recipient returns before any packing.
    /// </summary>
    public void SendMessageTo(string content, string to, System.Collections.Hashtable extra = null)
    {
        if(string.IsNullOrEmpty(to)) { return; }
        var dest = PackMessage(content, extra);
        AutoEchoMessage(dest);
        SydanoChat.Instance().SendNormal(to, dest);
    }
    #endregion

    #region guild manage msg
    public void SendGuildNewMember(string guildName, string memberId, string memberName)
    {
        SendGuildManageMessage(UIChatMessageExtraType.GUILD_NEW_MEMBER, guildName, memberId, memberName);
    }
    public void SendGuildLeaveMember(string guildName, string memberId, string memberName)
    {
        SendGuildManageMessage(UIChatMessageExtraType.GUILD_LEAVE_MEMBER, guildName, memberId, memberName);
    }
    public void SendGuildRoleChange(string guildName, string memberId, string memberName, string guildMsg)
    {
        SendGuildManageMessage(UIChatMessageExtraType.GUILD_ROLE_CHANGE, guildName, memberId, memberName, guildMsg);
    }

    /// <summary>
    /// With no guild the sequence finishes at once. Otherwise the join is requested, and the later
    /// OnJoinRoom for the guild id moves the state to _CHAT_JOINED_GUILD. isChangeState marks the
    /// state as joining while that reply is awaited.
    /// </summary>
    public void JoinGuildRoom(bool isChangeState = false)
    {
        var guildId = PlayerAccountManager.Instance.accountInfo.guildId;
        if(!string.IsNullOrEmpty(guildId))
        {
            if(isChangeState)
            {
                curState = InnerState._CHAT_JOINING_GUILD;
            }
            SydanoChat.Instance().SendJoin(guildId);
        }
        else
        {
            //no guild
            curState = InnerState._CHAT_READY_ALL;
        }
    }

    private void SendGuildMemberOnline()
    {
        var guildName = PlayerAccountManager.Instance.accountInfo.guildName;
        var memberId = PlayerAccountManager.Instance.accountInfo.curPlayerID;
        var memberName = PlayerAccountManager.Instance.accountInfo.nickName;
        SendGuildManageMessage(UIChatMessageExtraType.GUILD_MEMBER_ONLINE, guildName, memberId, memberName);
    }

    /// <summary>
    /// Fills a fresh copy of the prototype for extraType, encodes it into an extra table and sends
    /// it to the guild with empty text. Nothing is sent when the type has no guild prototype or the
    /// player has no guild.
    /// </summary>
    private void SendGuildManageMessage(UIChatMessageExtraType extraType, string guildName, string memberId, string memberName, string guildMsg = "")
    {
        var obj = SingletonPtr<UIChatExtraMessageManager>.Instance.GetChatProtolByType(extraType.ToString());
        var info = obj as UIChatGuildExtraInfo;
        if(info != null)
        {
            Logger.Debug("SendGuildManageMessage: {0} {1} {2} {3}", extraType.ToString(), guildName, memberId, memberName);
            info.guildName = guildName;
            info.guildMemberId = memberId;
            info.guildMemberName = memberName;
            info.guildMsg = guildMsg;
            System.Collections.Hashtable extraTable = new System.Collections.Hashtable();
            info.DoEncode(extraTable);
            SendGuildMessage(string.Empty, extraTable);
        }
    }

    #endregion

    #region event recv

    private void Init()
    {
        // Hooks OnJoinRoom so that joins reported by SydanoChat drive the state sequence.
        SydanoChat.Instance().OnJoinedRoomCallbacks.Add(OnJoinRoom);
    }

    private void Destroy()
    {
        isInit = false;
        SydanoChat.Instance().OnJoinedRoomCallbacks.Remove(OnJoinRoom);
    }

    /// <summary>
    /// Exact string match against the rooms reported joined since the last reset.
    /// </summary>
    public bool IsInRoom( string room)
    {
        if(m_joinedRooms.Count > 0 && m_joinedRooms.IndexOf(room) >= 0)
        {
            return true;
        }
        return false;
    }

    private void OnJoinRoom(bool isWorld, string room)
    {
        Logger.Debug("OnJoinRoom room:{0}", room);
        // Every join is appended, so a room joined twice appears twice.
        m_joinedRooms.Add(room);
        // A world join always restarts guild joining; a non-world join changes state only when it
        // is the current guild's room.
        if(isWorld)
        {
            curState = InnerState._CHAT_JOINED_WORLD;
        }
        else
        {
            var guildId = PlayerAccountManager.Instance.accountInfo.guildId;
            if(!string.IsNullOrEmpty(guildId) && room == guildId)
            {
                curState = InnerState._CHAT_JOINED_GUILD;
            }
        }
    }

    #endregion

    void Update()
    {
        if(!isInit)
        {
            isInit = true;
            Init();
        }
        else
        {
            if(curState != InnerState._CHAT_READY_ALL)
            {
                switch (curState)
                {
                    case InnerState._CHAT_INIT_:
                    // wait world init
                    break;
                    case InnerState._CHAT_JOINED_WORLD:
                    // start joined guild
                    curState = InnerState._CHAT_JOINING_GUILD;
                    // JoinGuildRoom may overwrite the state with _CHAT_READY_ALL when the player
                    // has no guild.
                    JoinGuildRoom(true);
                    break;
                    case InnerState._CHAT_JOINED_GUILD:
                    // finished joined guild room
                    SendGuildMemberOnline();
                    curState = InnerState._CHAT_READY_ALL;
                    break;

                    default:
                    break;
                }
            }

            //call buff callback
            if(waitBuffList.Count > 0)
            {
                //只取出等待发送的第一个消息
                var target = waitBuffList[0];
                // The head listener is removed even when it has no buffered callback or its room
                // has no history yet, so it never receives history later.
                if(target.BuffType && target.buffCallback != null)
                {
                    if(bufMsgMap.ContainsKey(target.roomName))
                    {
                        var msgs = bufMsgMap[target.roomName];
                        target.buffCallback(msgs);
                    }
                }
                waitBuffList.RemoveAt(0);
            }

            //dispatch message
            if(zenmetorChatMsgList.Count > 0)
            {
                // One message per Update: the head is parsed and then dropped. SydanoChat's buffer
                // is pulled only when the local queue is empty.
                var msg = zenmetorChatMsgList[0];
                ParseOneMsg(msg);
                zenmetorChatMsgList.RemoveAt(0);
            }
            else if(SydanoChat.Instance().GetBufferedMessageCount() > 0)
            {
                zenmetorChatMsgList.AddRange(SydanoChat.Instance().GetBufferedMessage(true));
            }
        }
    }

    private void ParseOneMsg(SydanoChat.ChatMessage msg)
    {
        Logger.Debug("ParseOneMsg msg:{0}", msg.content);

        // Messages that fail to decode or have no recipient are neither stored nor dispatched.
        var unpackMsg = UIChatMessage.UnpackMessage(msg);
        if(unpackMsg != null)
        {
            AddMsgToBuff(unpackMsg);
            DispatchMessage(unpackMsg);
        }
    }

    /// <summary>
    /// Trims only once the count exceeds BuffCnt, so a room holds at most BuffCnt + 1 messages.
    /// With 50, a room at 51 drops its oldest and then adds one, staying at 51.
    /// </summary>
    private void AddMsgToBuff(UIChatMessage msg)
    {
        var buff = null as List<UIChatMessage>;
        if(bufMsgMap.ContainsKey(msg.destName))
        {
            buff = bufMsgMap[msg.destName];
        }
        else
        {
            buff = new List<UIChatMessage>();
            bufMsgMap[msg.destName] = buff;
        }

        if(buff.Count > BuffCnt)
        {
            buff.RemoveAt(0);
        }
        buff.Add(msg);
    }

    private void DispatchMessage(UIChatMessage msg)
    {
        // Iterates a snapshot so callbacks may register or unregister listeners; the Contains
        // check skips any listener removed by an earlier callback in the same pass.
        new List<UIChatListener>(listenerList).ForEach(curListener =>
        {
            if(curListener.callback != null && curListener.roomName == msg.destName && listenerList.Contains(curListener))
            {
                curListener.callback(msg);
            }
        });
    }

    private void AutoEchoMessage(string jsonStr)
    {
    }

    /// <summary>
    /// Swallows any decoding exception and returns null in that case.
    /// </summary>
    private UIChatMessage UnPackAMessage(string str)
    {
        var msg = null as UIChatMessage;
        try
        {
            msg = UIChatMessage.UnpackJsonMessage(str);
        }
        catch(System.Exception)
        {
        }

        return msg;
    }

    /// <summary>
    /// If encoding throws, the error is logged and an empty string is returned.
    /// </summary>
    private string PackMessage(string content, System.Collections.Hashtable extra)
    {
        var dest = string.Empty;
        try
        {
            dest = UIChatMessage.NewUserMessage(content, extra);
        }
        catch(System.Exception e)
        {
            Logger.Error(e.ToString());
        }

        return dest;
    }
}

/*
 * Runs the chat window with a town tab and a guild tab. Opening registers listeners on the current
 * world chat room and, if the player has a guild, on the guild channel, and each feeds its own
 * UIChatList. Update polls the visible list for its unread count and refreshes it every frame.
 * Sending checks for empty text, bad words, a character pattern and a 3-second interval before
 * routing by tab. Tapping a message opens a popup for player details, friend requests or guild
 * invites, and closing clears both lists and drops all listeners.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// 聊天主界面
/// </summary>
public class UIChat : UINodeDelegate
{
    /// <summary>
    /// The current tab decides which list is shown and where DoSend sends a message.
    /// </summary>
    private enum TabEnum
    {
        TOWN,
        GUILD,
    }

    /// <summary>
    /// Minimum gap between two sends, in seconds, checked in DoSend.
    /// </summary>
    private const int TYPED_TEXT_INTERVAL = 3;

    private UIChatList _townList;
    private UIChatList _guildList;
    private UnityEngine.GameObject chatRoot;
    private UIInput _input;
    private UIToggle guildTab;
    private UIToggle townTab;
    private UIWidget msgTip;
    private UILabel msgTipCnt;
    private UIChatList curChatList;
    private UnityEngine.GameObject tapPop;
    private UILabel tapPopName;

    private UIButton inviteGuildButton;
    private UILabel inviteGuildLabel;
    private UnityEngine.GameObject noGuildTip;

    private UIChatMessage curChatMsg;
    private UIPlayerDetail playerDetail;

    private TabEnum curTab;
    /// <summary>
    /// Player detail replies keyed by player id. Nothing in this class clears it, so a player
    /// fetched once is not requested again while this component lives.
    /// </summary>
    private Dictionary<string, System.Collections.Hashtable> cachedPlayersInfo = new Dictionary<string, System.Collections.Hashtable>();

    /// <summary>
    /// Matches a surrogate pair whose high half is D83D and low half lies in DE00 to DEFF, or a
    /// single character from 2600 to 26FF. Such text is refused with the bad-word message.
    /// </summary>
    private static readonly Regex regexEmoji = new Regex(@"\uD83D[\uDE00-\uDEFF]|[\u2600-\u26FF]");

    /// <summary>
    /// MinValue makes the very first send pass the interval check.
    /// </summary>
    private System.DateTime lastSendTime = System.DateTime.MinValue;//最近一次发送消息的时间

    private void Awake()
    {
        UnityEngine.Transform transform = base.transform;
        this._townList = base.transform.FindChild("Container/Frame/List/TownListPanel").GetComponent<UIChatList>();
        this._guildList = base.transform.FindChild("Container/Frame/List/GuildListPanel").GetComponent<UIChatList>();
        this.guildTab = base.transform.FindChild("Container/Frame/Tabs/Guild").GetComponent<UIToggle>();
        this.townTab = base.transform.FindChild("Container/Frame/Tabs/Town").GetComponent<UIToggle>();
        this.msgTip = base.transform.FindChild("Container/Frame/TipPanel/Tip").GetComponent<UIWidget>();
        this.msgTipCnt = base.transform.FindChild("Container/Frame/TipPanel/Tip/cnt").GetComponent<UILabel>();
        this._input = base.transform.FindChild("Container/Frame/Input/InputBox").GetComponent<UIInput>();
        EventDelegate item = new EventDelegate();
        // NGUI binds the submit handler by method name, so renaming OnKeyBoardReturn breaks
        // Enter-to-send.
        item.Set(this, "OnKeyBoardReturn");
        this._input.onSubmit.Add(item);
        this.tapPop = base.transform.FindChild("Container/Frame/TipPanel/Pop").gameObject;
        this.tapPopName = base.transform.FindChild("Container/Frame/TipPanel/Pop/Frame/Title/name").GetComponent<UILabel>();
        this.inviteGuildButton = base.transform.FindChild("Container/Frame/TipPanel/Pop/Frame/Buttons/Invite").GetComponent<UIButton>();
        this.inviteGuildLabel = base.transform.FindChild("Container/Frame/TipPanel/Pop/Frame/Buttons/Invite/Label").GetComponent<UILabel>();
        this.chatRoot = base.transform.FindChild("Container").gameObject;
        this.noGuildTip = base.transform.FindChild("Container/Frame/List/GuildTip").gameObject;
        // The guild tip starts hidden, and Message_Guild shows it only when the player has no
        // guild.
        this.noGuildTip.SetActive(false);
    }

    private void Init()
    {
        this.tapPop.gameObject.SetActive(false);
    }

    private void OnReceiveOneMsg(UIChatMessage msg)
    {
        _townList.AddOneMessage(msg);
    }

    private void OnReceiveMessages(List<UIChatMessage> msgs)
    {
        this._townList.AddMessageList(msgs);
    }

    private void OnReceiveGuildOneMsg(UIChatMessage msg)
    {
        _guildList.AddOneMessage(msg);
    }

    private void OnReceiveGuildMessages(List<UIChatMessage> msgs)
    {
        this._guildList.AddMessageList(msgs);
    }

    //自己点击会车键
    void OnKeyBoardReturn()
    {
        // Enter passes false so that empty input is dropped silently, while the Send button shows
        // a message.
        DoSend(false);
    }

    private void Message_Close()
    {
        Close();
        UIManager.Instance.OpenTownhudUINode("Chat");
    }

    private void Message_Tip()
    {
        curChatList.SpringTipOffset();
    }

    private void SwitchTab()
    {
        // Hides both lists and both tips so that the Message_Town or Message_Guild call that
        // follows can show just one.
        _townList.gameObject.SetActive(false);
        _guildList.gameObject.SetActive(false);
        noGuildTip.SetActive(false);
        msgTip.gameObject.SetActive(false);

        if (curChatList != null)
        {
            curChatList.gameObject.SetActive(false);
            curChatList = null;
        }
    }

    private void Message_Town()
    {
        curTab = TabEnum.TOWN;

        SwitchTab();

        townTab.value = true;
        _townList.gameObject.SetActive(true);
        curChatList = _townList;
        curChatList.ResetStatus();
    }

    private void Message_Guild()
    {
        curTab = TabEnum.GUILD;

        SwitchTab();

        guildTab.value = true;
        _guildList.gameObject.SetActive(true);
        curChatList = _guildList;
        string guildId = PlayerAccountManager.Instance.accountInfo.guildId;
        if (string.IsNullOrEmpty(guildId))
        {
            noGuildTip.SetActive(true);
        }

        curChatList.ResetStatus();
    }

    //自己点击【发送】按钮
    private void Message_Send()
    {
        DoSend(true);
    }

    //发送消息
    private void DoSend(bool emptyPrompt)
    {
        //发送消息
        string text = _input.value;
        // The Trim check also catches text made only of whitespace.
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(text.Trim()))
        {
            if (emptyPrompt)
            {
                //text is empty
                UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_TEXT_SHOULD_NOT_EMPTY"));
            }
            return;
        }

        if (UIUtils.IsContainBadWords(text))
        {
            UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_CONTAIN_BAD_WORD"));
            return;
        }

        if (regexEmoji.IsMatch(text))
        {
            UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_CONTAIN_BAD_WORD"));
            return;
        }


        //控制发送时间间隔
        System.DateTime currTime = System.DateTime.Now;
        // A refused send leaves lastSendTime alone. After a send at 10:00:00, a try at 10:00:02 (2
        // seconds) is refused and one at 10:00:03 goes through.
        System.TimeSpan ts = currTime - lastSendTime;
        if (ts.TotalSeconds < TYPED_TEXT_INTERVAL)
        {
            UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_TYPED_TOO_FAST"));
            return;
        }
        lastSendTime = currTime;


        if (curTab == TabEnum.TOWN)
        {
            // 世界消息的发送
            Singleton<UIChatManager>.Instance.SendWorldMessage(text);
        }
        else if (curTab == TabEnum.GUILD)
        {
            string targetId = PlayerAccountManager.Instance.accountInfo.guildId;
            if (!string.IsNullOrEmpty(targetId))
            {
                Singleton<UIChatManager>.Instance.SendMessageTo(text, targetId);
            }
        }
        // The input is cleared after every send that passed the checks, whichever tab is active.
        this._input.value = string.Empty;
    }

    private void Update()
    {
        if (curChatList != null)
        {
            // The unread tip follows the visible list each frame, and the list is ticked and
            // redrawn after it.
            int unReadCnt = curChatList.GetUnReadCnt();
            if (unReadCnt > 0)
            {
                msgTip.gameObject.SetActive(true);
                msgTipCnt.text = unReadCnt.ToString();
            }
            else
            {
                msgTip.gameObject.SetActive(false);
            }

            curChatList.UpdateTick();
            curChatList.RefreshItems();
        }
    }

    //用途:do open actions的话  清空聊天记录
    private void DoOpenActions(bool isTown, bool clear)
    {
        // Init hides the tap popup left from a previous opening. The currency bar closed here is
        // reopened in OnCloseNode.
        this.Init();

        UIManager.Instance.CloseCurrencyBar();

        // 监听世界频道聊天
        string channelName = PlayerAccountManager.Instance.accountInfo.curWorldChatRoom;
        Singleton<UIChatManager>.Instance.RegChatMessageListener(this, channelName, new UIChatListener.OnReceiveMessage(OnReceiveOneMsg), true, new UIChatListener.OnReceiveBufferedMessage(OnReceiveMessages));

        // 监听公会频道聊天
        string guildId = PlayerAccountManager.Instance.accountInfo.guildId;
        // The guild listener is only registered when the player has a guild at the moment of
        // opening.
        if (!string.IsNullOrEmpty(guildId))
        {
            Singleton<UIChatManager>.Instance.RegChatMessageListener(this, guildId, new UIChatListener.OnReceiveMessage(OnReceiveGuildOneMsg), true, new UIChatListener.OnReceiveBufferedMessage(OnReceiveGuildMessages));
        }

        UIEventManager.RegEventObject(UIEventType._TYPE_ON_CHATMSG_CLICKED, new UIEventManager.EventOnMessageParamsObj(this.OnMessage), this);

        if (isTown)
        {
            Message_Town();
            // Clearing happens after the tab switch, so only the list being opened is emptied.
            if (clear)
            {
                _townList.Clear();
            }
        }
        else
        {
            Message_Guild();
            if (clear)
            {
                _guildList.Clear();
            }
        }
    }

    public override void OnOpenNode(object[] args)
    {
        bool clear = false;
        // Any args open the guild tab; a second element, when present, must be a bool that decides
        // whether the guild list is cleared.
        if (args.Length > 1)
        {
            clear = (bool)args[1];
        }
        this.DoOpenActions(false, clear);
    }

    public override void OnOpenNode()
    {
        // Without args the town tab opens and nothing is cleared.
        this.DoOpenActions(true, false);
    }

    public override void OnCloseNode()
    {
        if (_townList != null)
        {
            _townList.Clear();
        }

        if (_guildList != null)
        {
            _guildList.Clear();
        }

        Singleton<UIChatManager>.Instance.UnRegListener(this);
        UIEventManager.UnRegObject(this);
        UIManager.Instance.OpenCurrencyBar();
    }

    private void OnMessage(UIEventType msgId, System.Collections.IList msgObj)
    {
        // Only the first element of a chat-message click event is used, and it must be a
        // UIChatMessage.
        if (msgId == UIEventType._TYPE_ON_CHATMSG_CLICKED && msgObj.Count > 0)
        {
            UIChatMessage de = msgObj[0] as UIChatMessage;
            if (de != null)
            {
                this.curChatMsg = de;
                this.tapPop.gameObject.SetActive(true);
                this.RefreshTapPop(de);
            }
        }
    }

    private void RefreshTapPop(UIChatMessage msg)
    {
        tapPopName.text = msg.senderName;

        inviteGuildButton.isEnabled = Singleton<GuildManager>.Instance.CanInvite();
        // The invite button's enabled state and its label color both follow CanInvite.
        inviteGuildLabel.color = Singleton<GuildManager>.Instance.CanInvite() ? UIUtils.normalTextColor : UIUtils.grayTextColor;
    }

    private void Message_PopClose()
    {
        this.tapPop.gameObject.SetActive(false);
    }

    private void Message_PopBg()
    {
        this.Message_PopClose();
    }

    private void Message_About()
    {
        this.Message_PopClose();
        // The chat window stays hidden while the detail view is open. PlayerDetailClosed or a
        // failed fetch shows it again.
        this.chatRoot.SetActive(false);
        if (this.playerDetail == null)
        {
            this.playerDetail = UIPlayerDetail.CreateInstance(base.transform);
        }

        string playerId = this.curChatMsg.playerId;

        if (this.cachedPlayersInfo.ContainsKey(playerId))
        {
            this.playerDetail.OpenNode(playerId, this.cachedPlayersInfo[playerId], new System.Action(this.PlayerDetailClosed));
        }
        else
        {
            // On a cache miss the details are fetched, cached and then shown. A failed reply shows
            // the error, closes the detail view and brings the chat back.
            SydanoClient.Instance().SendBnMessage(CGSGenerator.GetPlayerDetail(playerId), delegate(BnMessage bnMessage)
            {
                System.Collections.Hashtable returnData = bnMessage.GetRecvReturnData();
                if (returnData != null)
                {
                    this.cachedPlayersInfo[playerId] = returnData;
                    this.playerDetail.OpenNode(playerId, returnData, new System.Action(this.PlayerDetailClosed));
                }
                else
                {
                    int code = bnMessage.ErrorCode;
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(code);
                    this.playerDetail.CloseNode();
                    this.chatRoot.SetActive(true);
                }
            });
        }
    }

    private void PlayerDetailClosed()
    {
        this.chatRoot.SetActive(true);
    }

    private void Message_AddFriend()
    {
        Message_PopClose();

        if (Singleton<FriendManager>.Instance.IsFriendCountFull())
        {
            UIMessageBoxManager.Instance.ShowFriendCountFullMessageBox();
        }
        else
        {
            // The callback reads curChatMsg when the reply arrives, so the sender name shown is
            // that of the message tapped last.
            Singleton<FriendManager>.Instance.SendInviteFriendCGS(curChatMsg.playerId, delegate(BnMessage bnMessage)
            {
                System.Collections.Hashtable returnData = bnMessage.GetRecvReturnData();

                if (returnData != null)
                {
                    UIMessageBoxManager.Instance.ShowMessageBox(System.String.Format(Localization.instance.Get("IDS_FRIENDS_MSG_INVITATION_SUCC"), this.curChatMsg.senderName));
                }
                else
                {
                    int code = bnMessage.ErrorCode;
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(code);

                    // 重新拉取好友列表
                    Singleton<FriendManager>.Instance.RefreshMyFriendListFromCGS(bnMessage);
                }
            });
        }
    }

    private void Message_Invite()
    {
        Message_PopClose();

        // Returns without a message when the player lacks invite rights or the guild is full.
        if (!Singleton<GuildManager>.Instance.HasInviteAccess() || Singleton<GuildManager>.Instance.IsFull())
        {
            return;
        }

        Singleton<GuildManager>.Instance.InviteGuild(curChatMsg.playerId, delegate(System.Collections.Hashtable returnData)
        {
            if (returnData != null)
            {
                UIMessageBoxManager.Instance.ShowMessageBox(System.String.Format(Localization.instance.Get("IDS_FRIENDS_MSG_INVITATION_SUCC"), curChatMsg.senderName));
            }
        });
    }
}

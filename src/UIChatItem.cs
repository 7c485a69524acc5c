using UnityEngine;
using System.Collections;

/// <summary>
/// One line of a UIChatList. A player's message shows sender, level, VIP level, text and how long
/// ago it was sent; a message with extra data (guild notices) lets its extra object fill the
/// system layout through RefreshSysTypeMessage. Tapping another player's message sends
/// _TYPE_ON_CHATMSG_CLICKED with the message, which UIChat answers with its player pop-up.
/// </summary>
public class UIChatItem : MonoBehaviour
{
	GameObject _normalRoot;
	UILabel _nameLabel;
	UILabel _levelLabel;
	UILabel _vipLabel;
	UILabel _contentLabel;
	UILabel _timeLabel;

	GameObject _sysRoot;
	UILabel _sysTitleLabel;
	UILabel _sysContentLabel;

	bool _inited;

	public UIChatMessage message { get; private set; }

	void Awake()
	{
		InitComponents();
	}

	/// <summary>
	/// Also called before the first message, because a pooled item may be filled before it ever
	/// becomes active.
	/// </summary>
	void InitComponents()
	{
		if (_inited)
		{
			return;
		}
		_inited = true;

		Transform trans = transform;
		_normalRoot = trans.FindChild("Normal").gameObject;
		_nameLabel = trans.FindChild("Normal/Name").GetComponent<UILabel>();
		_levelLabel = trans.FindChild("Normal/Level").GetComponent<UILabel>();
		_vipLabel = trans.FindChild("Normal/VIP").GetComponent<UILabel>();
		_contentLabel = trans.FindChild("Normal/Content").GetComponent<UILabel>();
		_timeLabel = trans.FindChild("Normal/Time").GetComponent<UILabel>();

		_sysRoot = trans.FindChild("System").gameObject;
		_sysTitleLabel = trans.FindChild("System/Title").GetComponent<UILabel>();
		_sysContentLabel = trans.FindChild("System/Content").GetComponent<UILabel>();
	}

	public void SetMessage(UIChatMessage msg)
	{
		InitComponents();
		message = msg;

		if (msg.extraObject != null)
		{
			msg.extraObject.RefreshChatItem(this);
		}
		else
		{
			RefreshUserTypeMessage(msg);
		}
	}

	void RefreshUserTypeMessage(UIChatMessage msg)
	{
		_normalRoot.SetActive(true);
		_sysRoot.SetActive(false);

		_nameLabel.text = msg.senderName;
		_levelLabel.text = "LV." + msg.level.ToString();
		_vipLabel.text = "VIP " + msg.vipLevel.ToString();
		_contentLabel.text = msg.content;
		RefreshTime();
	}

	/// <summary>
	/// System layout: a title and one line of text, no sender and no time.
	/// </summary>
	public void RefreshSysTypeMessage(string title, string content)
	{
		InitComponents();
		_normalRoot.SetActive(false);
		_sysRoot.SetActive(true);

		_sysTitleLabel.text = title;
		_sysContentLabel.text = content;
	}

	/// <summary>
	/// The time is relative ("5 minutes ago"), so the list calls this again as time passes. A
	/// message without a send time shows none.
	/// </summary>
	public void RefreshTime()
	{
		if (message == null || !_normalRoot.activeSelf)
		{
			return;
		}
		_timeLabel.text = message.sendTimestamp > 0 ? Timer.GetPastTimeString((long)message.sendTimestamp) : string.Empty;
	}

	void OnClick()
	{
		// Only other players' own messages open the pop-up; notices and the player's own lines
		// do not.
		if (message == null || message.extraObject != null || message.IsFromMe() || string.IsNullOrEmpty(message.playerId))
		{
			return;
		}
		UIEventManager.PushEvent(UIEventType._TYPE_ON_CHATMSG_CLICKED, new ArrayList() { message });
	}
}

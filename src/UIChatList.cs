using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scrolling list of one chat room, oldest line at the top. It keeps the last MaxMessageCnt
/// messages and one pooled UIChatItem per message under "Table" (cloned from "Table/Item").
/// While the player stays on the newest line, new lines are read at once and the list follows
/// them; after a drag, new lines count as unread until the tip is tapped (SpringTipOffset) or the
/// tab is shown again (ResetStatus). UIChat drives UpdateTick and RefreshItems every frame.
/// </summary>
public class UIChatList : MonoBehaviour
{
	/// <summary>
	/// Same as the room history UIChatManager keeps.
	/// </summary>
	const int MaxMessageCnt = 50;

	/// <summary>
	/// Seconds between two refreshes of the relative send times.
	/// </summary>
	const float TimeRefreshInterval = 1.0f;

	UIScrollView _scrollView;
	UIPanel _panel;
	UITable _table;
	GameObject _itemTemplate;
	List<UIChatItem> _itemsPool = new List<UIChatItem>();
	bool _inited;

	List<UIChatMessage> _messages = new List<UIChatMessage>();
	/// <summary>
	/// Index in _messages of the first unread line; equal to the count when all are read.
	/// </summary>
	int _firstUnread;
	bool _following = true;
	bool _dirty;
	float _nextTimeRefresh;

	/// <summary>
	/// Lazy, because messages reach a list whose object is still inactive and has had no Awake.
	/// </summary>
	void EnsureInit()
	{
		if (_inited)
		{
			return;
		}
		_inited = true;

		_scrollView = GetComponent<UIScrollView>();
		_panel = GetComponent<UIPanel>();
		_table = transform.FindChild("Table").GetComponent<UITable>();
		_itemTemplate = transform.FindChild("Table/Item").gameObject;
		_itemTemplate.SetActive(false);

		_scrollView.onDragStarted += OnDragStarted;
	}

	void OnDragStarted()
	{
		// The player scrolls away from the newest line; lines from now on wait as unread.
		_following = false;
	}

	public void AddOneMessage(UIChatMessage msg)
	{
		if (msg == null)
		{
			return;
		}
		_messages.Add(msg);
		if (_following)
		{
			_firstUnread = _messages.Count;
		}
		TrimMessages();
		_dirty = true;
	}

	public void AddMessageList(List<UIChatMessage> msgs)
	{
		if (msgs == null)
		{
			return;
		}
		for (int i = 0; i < msgs.Count; i++)
		{
			AddOneMessage(msgs[i]);
		}
	}

	/// <summary>
	/// Drops the oldest lines over the limit; dropped unread lines no longer count.
	/// </summary>
	void TrimMessages()
	{
		int extra = _messages.Count - MaxMessageCnt;
		if (extra > 0)
		{
			_messages.RemoveRange(0, extra);
			_firstUnread = Mathf.Max(0, _firstUnread - extra);
		}
	}

	public int GetUnReadCnt()
	{
		return _messages.Count - _firstUnread;
	}

	/// <summary>
	/// Marks everything read and goes back to following the newest line.
	/// </summary>
	public void ResetStatus()
	{
		_firstUnread = _messages.Count;
		_following = true;
		_dirty = true;
	}

	/// <summary>
	/// Springs the list to the first unread line, then reads everything and follows again.
	/// </summary>
	public void SpringTipOffset()
	{
		EnsureInit();
		int index = _firstUnread;
		_firstUnread = _messages.Count;
		_following = true;

		if (index < _messages.Count && index < _itemsPool.Count)
		{
			UIUtils.SpringTween(_panel, _scrollView, _itemsPool[index].transform);
		}
		else
		{
			_dirty = true;
		}
	}

	public void UpdateTick()
	{
		if (Time.realtimeSinceStartup < _nextTimeRefresh)
		{
			return;
		}
		_nextTimeRefresh = Time.realtimeSinceStartup + TimeRefreshInterval;

		for (int i = 0; i < _messages.Count && i < _itemsPool.Count; i++)
		{
			_itemsPool[i].RefreshTime();
		}
	}

	/// <summary>
	/// Rebuilds the lines after a change: one item per message in order, spare items hidden.
	/// While following, the list then springs to the newest line.
	/// </summary>
	public void RefreshItems()
	{
		if (!_dirty)
		{
			return;
		}
		_dirty = false;
		EnsureInit();

		for (int i = 0; i < _messages.Count; i++)
		{
			UIChatItem item = GetItem(i);
			item.gameObject.SetActive(true);
			item.SetMessage(_messages[i]);
		}
		for (int i = _messages.Count; i < _itemsPool.Count; i++)
		{
			_itemsPool[i].gameObject.SetActive(false);
		}

		_table.Reposition();

		if (_following)
		{
			if (_messages.Count > 0)
			{
				UIUtils.SpringTween(_panel, _scrollView, _itemsPool[_messages.Count - 1].transform);
			}
			else
			{
				_scrollView.ResetPosition();
			}
		}
	}

	UIChatItem GetItem(int index)
	{
		while (_itemsPool.Count <= index)
		{
			GameObject go = NGUITools.AddChild(_table.gameObject, _itemTemplate);
			// Names keep the table order when it sorts by name.
			go.name = "Item" + _itemsPool.Count.ToString("D3");
			UIChatItem item = go.GetComponent<UIChatItem>();
			if (item == null)
			{
				item = go.AddComponent<UIChatItem>();
			}
			_itemsPool.Add(item);
		}
		return _itemsPool[index];
	}

	/// <summary>
	/// Forgets every line; the pooled items stay for reuse, hidden.
	/// </summary>
	public void Clear()
	{
		_messages.Clear();
		_firstUnread = 0;
		_following = true;
		_dirty = false;

		if (!_inited)
		{
			return;
		}
		for (int i = 0; i < _itemsPool.Count; i++)
		{
			_itemsPool[i].gameObject.SetActive(false);
		}
		_table.Reposition();
		_scrollView.ResetPosition();
	}
}

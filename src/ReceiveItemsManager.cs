using System;
using System.Collections.Generic;

/// <summary>
/// Queue of received items shown one at a time in the UIRecieveItems popup. The popup reads
/// curShowItem when it opens and calls OnAnItemDisappear when its item has left the screen; the
/// next item is shown then, and a batch's callback runs after its last item.
/// </summary>
public class ReceiveItemsManager : SingletonPtr<ReceiveItemsManager>
{
	public const string NodeName = "UIRecieveItems";

	public class ReceiveItem
	{
		public string ItemId { get; private set; }
		public int ItemCnt { get; private set; }
		public bool IsCurrency { get; private set; }

		public ReceiveItem(string itemId, int itemCnt, bool isCurrency)
		{
			ItemId = itemId;
			ItemCnt = itemCnt;
			IsCurrency = isCurrency;
		}
	}

	private class Entry
	{
		public ReceiveItem _item;
		public Action _onFinished;
	}

	private Queue<Entry> _queue = new Queue<Entry>();
	private Entry _curEntry = null;

	/// <summary>The item on screen; null while nothing is shown.</summary>
	public ReceiveItem curShowItem
	{
		get { return _curEntry != null ? _curEntry._item : null; }
	}

	public static void PushItem(string itemId, int count, bool isCurrency)
	{
		Instance.Push(new ReceiveItem(itemId, count, isCurrency), null);
	}

	/// <summary>
	/// Queues the items; onFinished runs when the last of them has disappeared.
	/// </summary>
	public static void PushItemsWithCallbak(List<ReceiveItem> items, Action onFinished)
	{
		for (int i = 0; i < items.Count; i++)
		{
			Instance.Push(items[i], i == items.Count - 1 ? onFinished : null);
		}
	}

	public void OnAnItemDisappear()
	{
		Entry finished = _curEntry;
		_curEntry = null;
		UIManager.Instance.CloseTopNode(NodeName);
		if (finished != null && finished._onFinished != null)
		{
			finished._onFinished();
		}
		ShowNext();
	}

	private void Push(ReceiveItem item, Action onFinished)
	{
		Entry entry = new Entry();
		entry._item = item;
		entry._onFinished = onFinished;
		_queue.Enqueue(entry);
		if (_curEntry == null)
		{
			ShowNext();
		}
	}

	private void ShowNext()
	{
		if (_curEntry != null || _queue.Count == 0)
		{
			return;
		}
		_curEntry = _queue.Dequeue();
		UIManager.Instance.OpenNodeOnTop(NodeName);
	}
}

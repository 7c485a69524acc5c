using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Storage of items shown by UIStorageSlot children; each slot reads and writes one index.
/// Indexes outside 0..maxItemCount-1 hold nothing.
/// </summary>
public class UIItemStorage : MonoBehaviour
{
	public int maxItemCount = 8;

	List<InvGameItem> mItems = new List<InvGameItem>();

	public List<InvGameItem> items
	{
		get
		{
			// Grown to the full size with empty entries, so every valid slot has an index.
			while (mItems.Count < maxItemCount) mItems.Add(null);
			return mItems;
		}
	}

	public InvGameItem GetItem (int slot)
	{
		return (slot >= 0 && slot < items.Count) ? mItems[slot] : null;
	}

	/// <summary>
	/// Stores item at slot and returns the item that was there. An invalid slot keeps nothing
	/// and hands the offered item back.
	/// </summary>
	public InvGameItem Replace (int slot, InvGameItem item)
	{
		if (slot >= 0 && slot < items.Count)
		{
			InvGameItem prev = mItems[slot];
			mItems[slot] = item;
			return prev;
		}
		return item;
	}
}

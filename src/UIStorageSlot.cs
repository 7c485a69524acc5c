using UnityEngine;

/// <summary>
/// Script that handles presentation and interaction with a single item slot in the UIItemStorage.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Storage Slot")]
public class UIStorageSlot : UIItemSlot
{
	public UIItemStorage storage;
	public int slot = 0;

	/// <summary>
	/// Returns the item the UIItemSlot is observing.
	/// </summary>

	protected override InvGameItem observedItem
	{
		// slot is the index into storage. With no storage assigned, the slot reads as empty.
		get { return (storage != null) ? storage.GetItem(slot) : null; }
	}

	/// <summary>
	/// Convenience function that retrieves the item from the slot that the UIItemSlot is observing.
	/// </summary>

	protected override InvGameItem Replace (InvGameItem item)
	{
		// Without storage, the offered item is returned unchanged, so the caller keeps it.
		return (storage != null) ? storage.Replace(slot, item) : item;
	}
}

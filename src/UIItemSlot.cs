using UnityEngine;

/// <summary>
/// Base of the item slots (UIEquipmentSlot, UIStorageSlot). A slot shows the item it observes and
/// swaps it with the item held by the pointer: a click or a drop on the slot puts the held item in
/// and picks the slot's old item up. Subclasses say where the item lives.
/// </summary>
public abstract class UIItemSlot : MonoBehaviour
{
	/// <summary>
	/// The item picked up from a slot and not yet put down. One for all slots, like a cursor.
	/// </summary>
	static InvGameItem mHeldItem;

	/// <summary>
	/// The item the slot is observing, or null when the slot is empty.
	/// </summary>
	protected abstract InvGameItem observedItem { get; }

	/// <summary>
	/// Puts item into the slot and returns the item that was there before.
	/// </summary>
	protected abstract InvGameItem Replace (InvGameItem item);

	void OnClick ()
	{
		SwapWithHeld();
	}

	void OnDrop (GameObject go)
	{
		SwapWithHeld();
	}

	/// <summary>
	/// Nothing happens when neither the pointer nor the slot holds an item.
	/// </summary>
	void SwapWithHeld ()
	{
		if (mHeldItem == null && observedItem == null) return;
		mHeldItem = Replace(mHeldItem);
	}
}

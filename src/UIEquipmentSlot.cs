using UnityEngine;

/// <summary>
/// Slot that contains an item that can be removed (right click) and replaced (drag & drop).
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Equipment Slot")]
public class UIEquipmentSlot : UIItemSlot
{
	public InvEquipment equipment;
	public InvBaseItem.Slot slot;

	/// <summary>
	/// Returns the item the UIItemSlot is observing.
	/// </summary>

	protected override InvGameItem observedItem
	{
		// With no equipment assigned, the slot reads as empty.
		get { return (equipment != null) ? equipment.GetItem(slot) : null; }
	}

	/// <summary>
	/// Convenience function that retrieves the item from the slot that the UIItemSlot is observing.
	/// </summary>

	protected override InvGameItem Replace (InvGameItem item)
	{
		// Without equipment, the offered item is returned unchanged, so the caller keeps it.
		return (equipment != null) ? equipment.Replace(slot, item) : item;
	}
}

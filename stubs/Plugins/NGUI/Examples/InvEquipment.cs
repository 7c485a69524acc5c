// Stand-in for NGUI's inventory example InvEquipment (small working replacement): the items worn,
// one per slot. Wearing an item shows its attachment prefab on the InvAttachmentPoint children of
// the same slot (found by name through reflection: that class lives in the game's assembly).
using System.Reflection;
using UnityEngine;

public class InvEquipment : MonoBehaviour
{
	InvGameItem[] mItems = new InvGameItem[(int)InvBaseItem.Slot._LastDoNotUse];

	/// <summary>
	/// Wears the item in its own slot; returns the item taken off, or the item itself if it has no slot.
	/// </summary>
	public InvGameItem Equip(InvGameItem item)
	{
		if (item == null) return null;
		InvBaseItem bi = item.baseItem;
		if (bi == null) return item;
		return Replace(bi.slot, item);
	}

	/// <summary>
	/// Puts item in slot and returns what was there; an item made for another slot is handed back.
	/// </summary>
	public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
	{
		InvBaseItem bi = item != null ? item.baseItem : null;
		if (slot == InvBaseItem.Slot.None || slot >= InvBaseItem.Slot._LastDoNotUse)
		{
			if (item != null) Debug.LogWarning("Can't equip \"" + item.name + "\": it has no item slot");
			return item;
		}
		if (bi != null && bi.slot != slot) return item;

		int index = (int)slot;
		InvGameItem prev = mItems[index];
		mItems[index] = item;
		Attach(slot, bi != null ? bi.attachment : null);
		return prev;
	}

	public InvGameItem GetItem(InvBaseItem.Slot slot)
	{
		int index = (int)slot;
		return (index > 0 && index < mItems.Length) ? mItems[index] : null;
	}

	void Attach(InvBaseItem.Slot slot, GameObject prefab)
	{
		foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>())
		{
			System.Type t = mb.GetType();
			if (t.Name != "InvAttachmentPoint") continue;
			FieldInfo f = t.GetField("slot");
			MethodInfo m = t.GetMethod("Attach", new System.Type[] { typeof(GameObject) });
			if (f == null || m == null || !slot.Equals(f.GetValue(mb))) continue;
			m.Invoke(mb, new object[] { prefab });
		}
	}
}

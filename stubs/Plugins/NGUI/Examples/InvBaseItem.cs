// Stand-in for NGUI's inventory example InvBaseItem (small working replacement): the template of
// an item kind: where it is worn, its level range, and the prefab shown when worn.
using UnityEngine;

[System.Serializable]
public class InvBaseItem
{
	public enum Slot
	{
		None,
		Weapon,
		Shield,
		Body,
		Boots,
		Trinket,
		_LastDoNotUse,
	}

	/// <summary>
	/// Id within its database (the low 16 bits of a full item id).
	/// </summary>
	public int id16;
	public string name;
	public Slot slot = Slot.None;
	public int minItemLevel = 1;
	public int maxItemLevel = 50;
	public GameObject attachment;
}

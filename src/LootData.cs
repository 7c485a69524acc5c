using UnityEngine;

/// <summary>
/// One item an enemy drops: what and how many, the chest it comes in and the object that shows it.
/// </summary>
public class LootData
{
	public enum LootChestTypes
	{
		Small,
		Normal,
		Large,
	}

	public string ItemID = string.Empty;
	public int ItemCount;
	public LootChestTypes chestType = LootChestTypes.Small;
	/// <summary>
	/// Made by LootManager.PrepareLootItemPrefabSingle.
	/// </summary>
	public GameObject ItemObj;

	/// <summary>
	/// An entry with no item or a count below one drops nothing.
	/// </summary>
	public bool Valid
	{
		get { return !string.IsNullOrEmpty(ItemID) && ItemCount > 0; }
	}
}

/*
 * Static text helpers for the gacha screens. One builds the free-draw status line that cards show
 * and the cover page timer refreshes every second. The other builds a gear-score comparison for a
 * reward by checking the gear equipped in the reward's part against the storage item at the
 * reward's slot.
 */
using UnityEngine;
using System;

public class GachaUtils
{
	/// <summary>
	/// Returns empty for special items or when every free draw is used. During a cooldown it shows
	/// the next-free countdown; otherwise it shows the remaining count, for example max 3 with 1
	/// used gives the free-count text followed by 2/3.
	/// </summary>
	public static string GetFreeIndicatorString(GachaItem item)
	{
		if (item._isSpecial || item._alreadyFreeDrawCount >= item._freeDrawMax)
		{
			return string.Empty;
		}

		if (item.GetRemainingSecToNextFree().TotalSeconds > 0)
		{
			DateTime nextFreeTime = item.GetNextFreeDateTime();
			string remainStr = Timer.GetRemainingTimeString(nextFreeTime);
			return string.Format("{0} {1}", Localization.instance.Get("IDS_NEXT_FREE"), remainStr);
		}

		int freeDrawCount = item._freeDrawMax - item._alreadyFreeDrawCount;
		return string.Format("{0} {1}", Localization.instance.Get("IDS_FREE_COUNT"), string.Format(" {0}/{1}", freeDrawCount, item._freeDrawMax));
	}

	public static string GetGearScoreCompareString(InventoryStorage myStorage, ItemReward item)
	{
		// get the item content first
		ItemDisplayDataList itemList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>(
			"JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
		
		ItemDisplayData itemDisplayData = itemList.GetItemDisplayData(item._itemID);
		
		if (itemDisplayData.itemType == RoleInfo.ItemTypes.Gear)
		{
			InventoryItemGear itemCurEquiped = myStorage.GetEqiupedItem(itemDisplayData.itemPart);
			// Empty slots count as a score of 0.
			int itemCurEquipedScore = itemCurEquiped == null ? 0 : itemCurEquiped.PowerScore;
			
			InventoryItemGear itemInMyStorage = myStorage.GetItemWithSlot(item._itemSlotIndex) as InventoryItemGear;
			int itemInMyStorageScore = itemInMyStorage == null ? 0 : itemInMyStorage.PowerScore;

			// Returns a comparison only when the storage item outscores the equipped one. For
			// example, equipped 120 against 150 gives a string, while 150 against 120 gives empty.
			return itemCurEquipedScore < itemInMyStorageScore ? UIUtils.GetCompareString(itemCurEquipedScore, itemInMyStorageScore) : string.Empty;
		}
		else
		{
			return string.Empty;
		}
	}
}

/*
 * Detail screen for the gear set held in GearSetDataManager.curClickGearSetItem. It shows a title
 * with an owned/total count, the shard balance, and one row per item of the set for the current
 * role. Opening pushes the SHOW event that hides the gear set list's frame, and closing pushes
 * HIDDEN, so the two screens coordinate only through UIEventManager. While open it listens for
 * gear-info updates, which refresh the title, the shards and each active row's buttons in place.
 * It also listens for a shards-short event, which leads to the gacha page.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class UIGearSetDetail: UINodeDelegate
{
	UIListContainer itemList;
	UIGrid listGrid;
	UILabel setName;
	UISprite shardBgLabel;
	UITexture shardIconTex;
	UILabel shardCntLabel;
	UIPanel scPanel;
	UIScrollView scView;
	
	void Awake()
	{
		Transform rt = this.transform;
		
		itemList = rt.FindChild("Frame/ListPanel").GetComponent<UIListContainer>();
		listGrid = rt.FindChild("Frame/ListPanel/grid").GetComponent<UIGrid>();
		setName = rt.FindChild("Frame/Title/name").GetComponent<UILabel>();
		shardBgLabel = rt.FindChild("Frame/Shards").GetComponent<UISprite>();
		shardIconTex = rt.FindChild("Frame/Shards/icon").GetComponent<UITexture>();
		shardCntLabel = rt.FindChild("Frame/Shards/cnt").GetComponent<UILabel>();
		scView = rt.FindChild("Frame/ListPanel").GetComponent<UIScrollView>();
		scPanel = rt.FindChild("Frame/ListPanel").GetComponent<UIPanel>();
	}

	BuyInfoGearSetData curData = null;
	int curTypedSetCnt = 0;
	/// <summary>
	/// Owned items of the current set keyed by item id. It is filled by RefreshSetName, which must
	/// run before Refresh and OnMessage read it.
	/// </summary>
	Dictionary<string, InventoryItemGear> ownItems;

	/// <summary>
	/// When no set is selected the list keeps its previous rows, but the focus coroutine still
	/// runs. Each row combines the set data, its display data, ownership with slot, the shard id
	/// and that item's entry in AllGearSetPrices.
	/// </summary>
	void Refresh()
	{
		curData = null;
		curData = Singleton<GearSetDataManager>.Instance.curClickGearSetItem;
		if (null != curData)
		{
			List<string> curTypedSets = curData.GearShopData.GetCurRoleTypedGearSets();
			curTypedSetCnt = curTypedSets.Count;
			RefreshSetName();
			RefreshShards();
			string shardId = curData.GearShopData.ShardTypeId;
			List<BuyInfoGearSetItemData> list = new List<BuyInfoGearSetItemData>();
			ItemDisplayDataList itemDataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
			foreach (string itemId in curTypedSets)
			{
				BuyInfoGearSetItemData itemInfo = new BuyInfoGearSetItemData();
				itemInfo.gearSetData = curData.GearShopData;
				itemInfo.ItemId = itemId;
				itemInfo.itemDisplayData = itemDataList.GetItemDisplayData(itemId);
				if (ownItems.ContainsKey(itemId))
				{
					InventoryItemGear itemGear = ownItems[itemId];
					itemInfo.IsOwnItem = true;
					itemInfo.itemSlot = itemGear.slot;
				}
				else
				{
					itemInfo.IsOwnItem = false;
				}
				itemInfo.shardId = shardId;
				itemInfo.shardPrice = curData.GearShopData.AllGearSetPrices[itemId];
				
				list.Add(itemInfo);
				list.Sort(CompareGear);
			}

			// Rows end up in ascending order of equipment part.
			ArrayList items = new ArrayList();
			items.AddRange(list);
			
			itemList.ClearList();
			itemList.InitList(items, true);
		}
		
		StartCoroutine(SetFocusItem());
	}

	/// <summary>
	/// Title is the localized set name followed by owned/total, e.g. 2 owned of 5 for the current
	/// role gives "(2/5)" after the name.
	/// </summary>
	void RefreshSetName()
	{
		ownItems = Singleton<GearSetDataManager>.Instance.GetOwnGearSetItems(curData.GearShopData);
		int ownCnt = ownItems.Count;
		int totalCnt = curTypedSetCnt;
		string localName = Localization.instance.Get(curData.GearShopData.nameId);
		setName.text = string.Format("{0}({1}/{2})",  localName, ownCnt,  totalCnt);
	}
	
	/// <summary>
	/// A shard material missing from the inventory counts as 0. Without display data for the shard
	/// id, the shard widgets keep their previous contents.
	/// </summary>
	void RefreshShards()
	{
		InventoryStorage ins = Singleton<GearSetDataManager>.Instance.CurInventory;
		string shardId = curData.GearShopData.ShardTypeId;
		InventoryItemMaterial shardItem = ins.GetMat(shardId);
		int count = 0;
		if (null != shardItem)
			count = shardItem.count;
		ItemDisplayDataList itemDataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
		ItemDisplayData displayData = itemDataList.GetItemDisplayData(shardId);
		if (null != displayData)
		{
			shardBgLabel.spriteName = UIUtils.GetItemBgSpriteName(displayData.itemRareLevel);
			shardIconTex.mainTexture = EWDataManager.Instance.LoadData(displayData.GetIconPath()) as Texture2D;
			string ownCntText = Localization.instance.Get("IDS_OWNED_COUNT");
			shardCntLabel.text = string.Format(ownCntText, count);
		}
	}

	/// <summary>
	/// Always focuses the first row after three end-of-frame waits.
	/// </summary>
	IEnumerator SetFocusItem()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Transform target = this.listGrid.GetChild(0);
		UIUtils.SpringTween(scPanel, scView, target);
	}

	private void Message_MoreShards()
	{
		this.Message_Close();
		Close();
		UIManager.Instance.OpenUINode("UIGachaCoverPage");
	}	
	
	/// <summary>
	/// Updates rows in place rather than rebuilding the list: each active grid child with an item
	/// template gets the refreshed ownItems, and inactive children are skipped.
	/// </summary>
	void OnMessage(UIEventType msgId)
	{
		if (msgId == UIEventType._TYPE_ON_UPDATE_GEARSETINFO)
		{
			RefreshSetName();
			RefreshShards();
			BetterList<Transform> tList = this.listGrid.GetChildList();
			for (int i = 0; i < tList.size; i++)
			{
				Transform go = tList[i];
				if (go.gameObject.activeSelf)
				{
					UIGearSetItemDetailTemplate template = go.GetComponent<UIGearSetItemDetailTemplate>();
					if (null != template)
					{
						template.RefreshButtonStat(ownItems);
					}
				}
			}
		}
		else if (msgId == UIEventType._TYPE_ON_SHARDS_NOT_ENOUGH)
		{
			Message_MoreShards();
		}
	}
	
	void Message_Close()
	{
		UIManager.Instance.CloseTopNode("UIGearSetDetail");
	}
	
	/// <summary>
	/// SHOW is pushed before this screen registers, so only the list screen reacts to it, hiding
	/// its frame before Refresh runs.
	/// </summary>
	public override void OnOpenNode()
	{
		UIEventManager.PushEvent(UIEventType._TYPE_ON_UIGEARSETDETAIL_SHOW);

		UIEventManager.RegEventObject(UIEventType._TYPE_ON_SHARDS_NOT_ENOUGH, OnMessage, this);
		UIEventManager.RegEventObject(UIEventType._TYPE_ON_UPDATE_GEARSETINFO, OnMessage, this);		
		Refresh();
	}
	
	/// <summary>
	/// HIDDEN is pushed while the subscriptions still exist, though none of them is for HIDDEN; all
	/// of this screen's subscriptions are then dropped.
	/// </summary>
	public override void OnCloseNode()
	{
		UIEventManager.PushEvent(UIEventType._TYPE_ON_UIGEARSETDETAIL_HIDDEN);
		UIEventManager.UnRegObject(this);
	}


	/// <summary>
	/// Orders by the numeric value of the equipment part enum; items of the same part compare
	/// equal.
	/// </summary>
	private static int CompareGear(BuyInfoGearSetItemData x, BuyInfoGearSetItemData y)
	{
		RoleInfo.EquipmentPartTypes partX = x.itemDisplayData.itemPart;
		RoleInfo.EquipmentPartTypes partY = y.itemDisplayData.itemPart;
		int int1X = (int)partX;
		int int2Y = (int)partY;
		return int1X.CompareTo(int2Y);
	}
}

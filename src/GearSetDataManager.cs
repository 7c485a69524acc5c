/*
 * Builds and caches the set-gear shop entries for the current role, marking whether each one is
 * buyable and visible, and reports which pieces of a set the player owns. The inventory and the
 * cached list are shared state. GetGearShopDataList fills the list once and returns the same
 * instance until an inventory-update event reloads the inventory and clears it. Init, run from
 * Start, registers for that event, and OnDestroy unregisters. GetOwnGearSetItems reads the
 * inventory, so it must run after GetGearShopDataList or an update event has created it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyInfoGearSetData{
    public bool IsBuyable = false;
    public SetGearShopData GearShopData = null;
    public string MinNeedGearId = string.Empty;
    public bool IsVisible = true;
}

public class BuyInfoGearSetItemData {
    public string ItemId;
    public ItemDisplayData itemDisplayData;
    public SetGearShopData gearSetData;
    public bool IsOwnItem;
    public string shardId;
    public int shardPrice;
    public bool isFocus;
    public int itemSlot = -1;
}

public class GearSetDataManager : Singleton<GearSetDataManager>
{
	/// <summary>
	/// Set by UI code. ResetStatusVar clears this and curShouldCenterData but not
	/// curClickGearSetItem.
	/// </summary>
	public Transform curShouldCenterItem = null;
	public BuyInfoGearSetData curShouldCenterData = null;
	public BuyInfoGearSetData curClickGearSetItem = null;

    /// <summary>
    /// An empty list counts as not built, so if every shop entry is hidden the list is rebuilt on
    /// every call.
    /// </summary>
    List<BuyInfoGearSetData> curGearSetBuyList = new List<BuyInfoGearSetData>();
	
	bool isInit = false;
	private InventoryStorage _inventory;
	
	protected void Init()
	{

		// The flag stops a second Init from registering the handler twice.
		if(isInit == false)
		{
			isInit = true;
			
			UIEventManager.RegEventObject(UIEventType._TYPE_ON_UPDATE_GEARSET_INVENTORY, new UIEventManager.EventOnMessageParaInt(OnMessage), this);
		}
	}

	protected override void OnDestroy() 
	{
		base.OnDestroy();
		UIEventManager.UnRegObject(this, UIEventType._TYPE_UNKOWN_);
    }

	private void OnMessage(UIEventType msgId, int p)
	{
		if(msgId == UIEventType._TYPE_ON_UPDATE_GEARSET_INVENTORY)
		{
			RefreshGearSetInventory();
			// p == 1 also tells listeners that gear set info changed. Other values only refresh.
			if(p == 1)
				UIEventManager.PushEvent(UIEventType._TYPE_ON_UPDATE_GEARSETINFO, true);
		}
	}

	public void ResetStatusVar()
	{
		curShouldCenterData = null;
		curShouldCenterItem = null;
	}

	public InventoryStorage CurInventory
	{
		get{ return _inventory; }
	}

	/// <summary>
	/// The first call only creates the storage. Later calls reload it and drop the cached list, so
	/// the next GetGearShopDataList recomputes buyability from current counts.
	/// </summary>
	private void RefreshGearSetInventory()
	{
		if(_inventory == null)
		{
			_inventory = new InventoryStorage(RoleInfo.ItemTypes.All);
		}
		else
		{
			_inventory.Load(RoleInfo.ItemTypes.All, true);
            this.curGearSetBuyList.Clear();
        }
    }

    /// <summary>
    /// Returns a new list filtered from the shared cache, keeping entries that are buyable and at
    /// or above their VisibleLevel.
    /// </summary>
    public List<BuyInfoGearSetData> GetBuyableGearShopDataList()
    {
        List<BuyInfoGearSetData> allyGearSetBuyList = this.GetGearShopDataList();
        List<BuyInfoGearSetData> realBuyableGearSetBuyList = new List<BuyInfoGearSetData>();
        foreach (var data in allyGearSetBuyList)
        {
            if (data.IsBuyable && data.IsVisible)
            {
                realBuyableGearSetBuyList.Add(data);
            }
        }
        return realBuyableGearSetBuyList;
    }

    public List<BuyInfoGearSetData> GetGearShopDataList()
    {
        // Returns the cached instance itself, so every caller shares it.
        if (this.curGearSetBuyList.Count > 0)
        {
            return this.curGearSetBuyList;
        }
        if (_inventory == null)
        {
            RefreshGearSetInventory();
        }
        SetGearShopDataList gearSetShopDataList = EWDataManager.Instance.GetDataFromCache<SetGearShopDataList>("JsonData/SetGearShopData");
        Dictionary<string, SetGearShopData> allGearShopDataDict = gearSetShopDataList.shopDataList;
        RoleInfo currRole = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
        foreach (SetGearShopData setGearShopData in allGearShopDataDict.Values)
        {
            EventSetGearShopData eventData = LiveOpsManager.Instance.GetCurEventSetGearShopDataByShopId(setGearShopData.SetGearShopId);
            // An active event overrides the table's IsVisible for this build only; the cached
            // SetGearShopData entry is left as the table has it.
            int isVisible = setGearShopData.IsVisible;
            if (eventData != null)
            {
                ///if has event
                isVisible = eventData._isVisible ? 1 : 0;
            }
            if(isVisible == 0){
                continue;
            }
            BuyInfoGearSetData resultData = new BuyInfoGearSetData();

            string needShardTypeId = setGearShopData.ShardTypeId;
            InventoryItemMaterial shardItemInfo = _inventory.GetMat(needShardTypeId);

            List<string> gearsetIdsForRoleType = setGearShopData.GetCurRoleTypedGearSets();
            // Takes the first gear, in GetCurRoleTypedGearSets order, whose price the shard count
            // covers and that this role has not bought. For example, with 30 shards and prices 40
            // then 25, the first is skipped and the second becomes MinNeedGearId. Without the
            // shard item, nothing is buyable.
            for (int i = 0; i < gearsetIdsForRoleType.Count; i++)
            {
                string itemId = gearsetIdsForRoleType[i];
                //test shard enough
                if (shardItemInfo != null && shardItemInfo.count >= setGearShopData.AllGearSetPrices[itemId])
                {
                    RoleInfo.GearSetBuyCntInfo gearSetBuyCnt = currRole.GetGearSetBuyCntInfo(setGearShopData.SetGearShopId);
                    if(gearSetBuyCnt == null || !gearSetBuyCnt.setItemCnt.ContainsKey(itemId)){
                        //still hasn't buy this gear
                        resultData.IsBuyable = true;
                        resultData.MinNeedGearId = itemId;
                        break;
                    }
                }
            }

            // Entries hidden by the table or an event were already skipped, so this level check
            // decides IsVisible.
            if (currRole.level >= setGearShopData.VisibleLevel)
            {
                resultData.IsVisible = true;
            }
            else
            {
                resultData.IsVisible = false;
            }
            resultData.GearShopData = setGearShopData;
            this.curGearSetBuyList.Add(resultData);
        }

        return this.curGearSetBuyList;
    }

    /// <summary>
    /// Counts distinct owned pieces of the set that belong to the current role.
    /// </summary>
    public int GetGearSetPartCnt(SetGearShopData data)
    {
        return GetOwnGearSetItems(data).Values.Count;
    }

    /// <summary>
    /// Keeps set gear whose setGearId matches and whose item id is in the current role's list. Keys
    /// are item ids, so duplicate copies of one piece count once.
    /// </summary>
    public Dictionary<string, InventoryItemGear> GetOwnGearSetItems(SetGearShopData data)
    {
        string setGearId = data.SetGearShopId;
        List<string> currRoleGearItemIds = data.GetCurRoleTypedGearSets();

        List<InventoryItem> itemList = this._inventory.GetAllItemsByType(RoleInfo.ItemTypes.Gear);
        Dictionary<string, InventoryItemGear> ownItemsMap = new Dictionary<string, InventoryItemGear>();
        for (int i = 0; i < itemList.Count; i++)
        {
            InventoryItemGear gearItem = itemList[i] as InventoryItemGear;
            if (gearItem == null)
            {
                continue;
            }
            //Check setGearId
            if (gearItem.IsSetGear && setGearId == gearItem.setGearId
                && currRoleGearItemIds.IndexOf(gearItem.itemID) >= 0)
            {
                ownItemsMap[gearItem.itemID] = gearItem;
            }
        }
        return ownItemsMap;
    }

    // Use this for initialization
    void Start ()
	{
		Init();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}

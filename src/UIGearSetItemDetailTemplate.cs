/*
 * Fills one row of a gear-set shop list: the gear's name, icon, rarity background and stat lines,
 * its shard price, and whether the player owns it. ApplyData binds a BuyInfoGearSetItemData and
 * calls RefreshButtonStat, which also caches the player's shard count that OnBuyClick compares
 * with the price. Buying either opens a shards-not-enough prompt or sends a purchase request whose
 * response updates account data, marks the row owned and refreshes it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIGearSetItemDetailTemplate : UIListItemBase
{
    private UILabel gearSetItemName;
    private UITexture gearSetItemIcon;
    private UISprite gearSetItemBg;
    private UILabel gearSetItemPrice;
    private UITexture gearSetItemShard;
    private UISprite gearCheck;
    private UIButton buyRedButton;
    private UIButton buyBlueButton;
    private UIListContainer listGrid;
    private BuyInfoGearSetItemData curData;
    /// <summary>
    /// Set by each RefreshButtonStat and read by OnBuyClick, so it is only as current as the last
    /// refresh.
    /// </summary>
    int shardOwnCnt = 0;


    void OnDestroy()
    {
        // Drops touch callbacks registered with this row as owner.
        UIUtils.RemoveIconTouchCallbacks(this);
    }

    public override void OnCreateItem()
    {
        UnityEngine.Transform transform = this.transform;
        gearSetItemName = transform.FindChild("Frame/Title").GetComponent<UILabel>();
        gearSetItemIcon = transform.FindChild("Frame/Gear").GetComponent<UITexture>();
        gearSetItemBg = transform.FindChild("Frame/Gear/Bg").GetComponent<UISprite>();
        gearCheck = transform.FindChild("Frame/Gear/Check").GetComponent<UISprite>();
        listGrid = transform.FindChild("Frame/Desc").GetComponent<UIListContainer>();

        gearSetItemPrice = transform.FindChild("Frame/Buy/Text").GetComponent<UILabel>();
        gearSetItemShard = transform.FindChild("Frame/Buy/Text/Mat").GetComponent<UITexture>();
        buyRedButton = transform.FindChild("Frame/Buy/BuyRed").GetComponent<UIButton>();
        buyBlueButton = transform.FindChild("Frame/Buy/BuyBlue").GetComponent<UIButton>();
    }

    public override void ApplyData(object dataObject)
    {
        // Display data for both the gear and its shard currency comes from the combined gear,
        // material and crystal table.
        curData = dataObject as BuyInfoGearSetItemData;
        ItemDisplayDataList displayList
              = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        ItemDisplayData colorNameData = displayList.GetItemDisplayData(curData.ItemId);
        ItemDisplayData shardDisplayData = displayList.GetItemDisplayData(curData.shardId);

        if (curData != null)
        {
            string colorNamePrefix = string.Format("{0}", Localization.instance.Get(colorNameData.nameId));
            gearSetItemName.text = colorNamePrefix;
            gearSetItemBg.spriteName = UIUtils.GetItemBgSpriteName(colorNameData.itemRareLevel);
            gearSetItemIcon.mainTexture = EWDataManager.Instance.LoadData(colorNameData.GetIconPath()) as Texture2D;

            // Uses the current itemSlot; RefreshButtonStat rebinds this callback when the gear
            // becomes owned.
            UIUtils.AddItemIconTouchCallbak(gearSetItemBg.gameObject, colorNameData.itemId, this, curData.itemSlot);

            gearSetItemShard.mainTexture = EWDataManager.Instance.LoadData(shardDisplayData.GetIconPath()) as Texture2D;
            gearSetItemPrice.text = string.Format("{0}", curData.shardPrice);
            RefreshButtonStat();
            RefreshCheckStat();
            SetPropList(colorNameData);
        }
    }

    public void RefreshCheckStat()
    {
    }


    /// <summary>
    /// When ownItems is given and the row is not yet owned, finding the gear there marks it owned,
    /// takes that gear's slot and rebinds the touch callback to it; an owned row is never switched
    /// back.
    /// </summary>
    public void RefreshButtonStat(Dictionary<string, InventoryItemGear> ownItems = null)
    {
        InventoryStorage myStorage = Singleton<GearSetDataManager>.Instance.CurInventory;
        if (ownItems != null && curData.IsOwnItem == false)
        {
            if (ownItems.ContainsKey(curData.ItemId) == true)
            {
                InventoryItemGear gear = ownItems[curData.ItemId];
                curData.IsOwnItem = true;
                curData.itemSlot = gear.slot;

                UIUtils.RemoveIconTouchCallback(gearSetItemBg.gameObject);
                UIUtils.AddItemIconTouchCallbak(gearSetItemBg.gameObject, curData.ItemId, this, curData.itemSlot);
            }
        }

        // No material entry counts as zero shards.
        InventoryItemMaterial Mat = myStorage.GetMat(curData.shardId);
        shardOwnCnt = 0;
        if (Mat != null)
        {
            shardOwnCnt = Mat.count;
        }
        // The price turns green once owned shards reach the price, e.g. 5 shards against a price
        // of 5.
        if (shardOwnCnt < curData.shardPrice)
        {
            gearSetItemPrice.color = Color.white;
        }
        else
        {
            gearSetItemPrice.color = Color.green;
        }
        RoleInfo roleInfo = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
        RoleInfo.GearSetBuyCntInfo gearSetBuyCnt = roleInfo.GetGearSetBuyCntInfo(curData.gearSetData.SetGearShopId);
        // Red button when this set shop has no buy record or none for this item, blue once the
        // item appears in the set's buy counts.
        if (gearSetBuyCnt == null || gearSetBuyCnt.setItemCnt.ContainsKey(curData.ItemId) == false)
        {

            buyBlueButton.gameObject.SetActive(false);
            buyRedButton.gameObject.SetActive(true);
        }
        else
        {
            buyBlueButton.gameObject.SetActive(true);
            buyRedButton.gameObject.SetActive(false);
        }

        if (curData.IsOwnItem)
        {
            gearCheck.gameObject.SetActive(true);
        }
        else
        {
            gearCheck.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// One line per positive stat among defence, HP, attack and extra attribute count; a gear with
    /// all of them zero gets an empty list.
    /// </summary>
    void SetPropList(ItemDisplayData displayData)
    {
        ArrayList list = new ArrayList();
        if (displayData.maxDefense > 0)
        {
            string propName = "IDS_MAX_DEFENCE";
            float propValue = displayData.maxDefense;
            InventoryItem.InventoryItemPropertyCompare compareProperty1 
                = UIGeneralTips.NewItemDisplayProperty(propName, propValue, true);
            list.Add(compareProperty1);
        }

        if (displayData.maxHp > 0)
        {
            string propName = "IDS_MAX_HP";
            float propValue = displayData.maxHp;
            InventoryItem.InventoryItemPropertyCompare compareProperty1 = UIGeneralTips.NewItemDisplayProperty(
                propName, propValue, true);
            list.Add(compareProperty1);
        }

        if (displayData.maxAttack > 0)
        {
            string propName = "IDS_MAX_ATTACK";
            float propValue = displayData.maxAttack;
            InventoryItem.InventoryItemPropertyCompare compareProperty1 
                = UIGeneralTips.NewItemDisplayProperty(propName, propValue, true);
            list.Add(compareProperty1);
        }

        if (displayData.additionalAttributesNumber > 0)
        {
            float propValue = displayData.additionalAttributesNumber;
            InventoryItem.InventoryItemPropertyCompare compareProperty1 
                = UIGeneralTips.NewItemDisplayProperty("IDS_ADDITIONAL_PROP_TIPS", propValue, true);
            // Unlike the plain stat lines, this one is a custom property whose text contains a
            // format.
            compareProperty1.targetItemProperty.containsFormat = true;
            compareProperty1.targetItemProperty.type = InventoryItem.ItemPropertyType.ItemPropertyTypeCustom;
            
            list.Add(compareProperty1);
        }

        // Reversing puts the lines in the order extra attributes, attack, HP, defence.
        list.Reverse();
        listGrid.InitList(list);
    }

    public void OnBuyClick()
    {
        // Relies on the shard count cached by the last RefreshButtonStat.
        if (shardOwnCnt < curData.shardPrice)
        {
            string sdFooo = Localization.instance.Get("IDS_SHARDS_NOT_ENOUGH");
            UIMessageBoxManager.Instance.ShowMessageBox
                (sdFooo, null, MB_TYPE.MB_OKCANCEL, OnBuyShardsMessageBoxCallback);
        }
        else
        {
            string gearSetId = curData.gearSetData.SetGearShopId;
            string gearItemId = curData.ItemId;
            SydanoClient.Instance().SendBnMessage(CGSGenerator.BuyGearSet(gearSetId, gearItemId),
                OnBuyGearSetCGSResponse);
        }
    }

    /// <summary>
    /// Only OK raises the shards-not-enough event; cancel does nothing.
    /// </summary>
    private void OnBuyShardsMessageBoxCallback(ID_BUTTON buttonID)
    {
        if (buttonID == ID_BUTTON.ID_OK)
        {
            UIEventManager.PushEvent(UIEventType._TYPE_ON_SHARDS_NOT_ENOUGH, true);
        }
    }

    void OnBuyGearSetCGSResponse(BnMessage message)
    {
        // A null payload means failure, and the error code is shown instead. On success account,
        // item and role data are parsed from it before analytics and the reward and inventory
        // events, then the row is marked owned and refreshed so the check mark and price colour
        // follow the new shard count.
        Hashtable recvData = message.GetRecvReturnData();
        if (recvData != null)
        {
            PlayerAccountManager.Instance.accountInfo.ParseCgsResultForAccount(recvData);
            List<int> cards = new List<int>();
            PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(recvData, ref cards);
            PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(recvData);

            PluginManager.Instance.TraceItemSourceEvents(curData.ItemId, "GEARSET", 1);
            PluginManager.Instance.TraceThirdCurrencySinkEvents(curData.shardId, "GEARSET",
                curData.shardPrice, curData.ItemId);

            ReceiveItemsManager.PushItem(curData.ItemId, 1, false);
            UIEventManager.PushEvent(UIEventType._TYPE_ON_UPDATE_GEARSET_INVENTORY, 1);
            curData.IsOwnItem = true;
            RefreshButtonStat();
            RefreshCheckStat();
        }
        else
        {
            int nErrorID = message.ErrorCode;
            UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(nErrorID);
        }
    }
}

/*
 * Runs the inventory screen: it lists the role's items through an InventoryStorage and shows item
 * detail, the action buttons, a filter panel and a preview of the dressed character. Sales and
 * equips are applied locally first and recorded in soldList and equipChangeDict. They reach the
 * server as one batch, either when the screen closes through CloseInventoryUI or inside a
 * breakdown request. OnOpenNode rebuilds storage, caches and preview through Init, and OnCloseNode
 * resets the filter and removes the VIP refresh handler. LockButtons disables and later restores
 * button colliders using the states captured by InitButtonCollidersStates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class UIInventory : UINodeDelegate {
    // Fields
    protected GameObject subTypePanel;
    protected UILabel inventoryCountLabel;
    protected UIProgressBar inventoryProgressBar;

    private UILabel _tabFilterLabel;
    private UIButton equipButton;
    private UIButton sellButton;
    private UILabel priceLabel;
    private UIButton breakdownButton;
    private UIButton reforgeButton;
    private UILabel characterPsLabel;
    private UIInventoryItemsPanel itemsPanel;
    private UIInventoryCharacterDetailPanel characterDetailPanel;
    private UIInventoryItemDetailPanel itemDetailPanel;
    private UIGearBreakDownPanel gearBreakdownPanel;
    private UICheckVIPPanel checkVIPPanel;

    /// <summary>
    /// Filter used when listing items; OnCloseNode sets it back to All.
    /// </summary>
    private RoleInfo.ItemFilters curSelectFilter = RoleInfo.ItemFilters.All;

    private UIButton vipButton;

    private UIPreview _playerPreview;

    /// <summary>
    /// Filter buttons under SubTypePanel/Container, keyed by GameObject name, so a clicked object
    /// can be mapped back to its button; a later child with the same name replaces an earlier one.
    /// </summary>
    private Dictionary<string, Transform> subTypesList = new Dictionary<string, Transform>();
    /// <summary>
    /// Highlight object that is moved onto the chosen filter button.
    /// </summary>
    private Transform subTypeSelect;
    private Transform subTypeLastSelect;
    /// <summary>
    /// Only its color is used, as the text color of the highlighted filter.
    /// </summary>
    private UILabel subTypeSelectLabelTemplate;

    /// <summary>
    /// Item id shown for each equipment part in the preview; it starts from the equipped items and
    /// is overwritten on every selection, so the preview shows selected gear before it is equipped.
    /// </summary>
    private Dictionary<RoleInfo.EquipmentPartTypes, string> dressingCache = new Dictionary<RoleInfo.EquipmentPartTypes, string>();
    /// <summary>
    /// Items sold locally since the last server sync; their per-slot counts are sent on close or
    /// with a breakdown.
    /// </summary>
    private List<InventoryItem> soldList = new List<InventoryItem>();
    /// <summary>
    /// Latest item equipped for each part since the last sync; equipping the same part again
    /// replaces the entry, so only the final choice is sent.
    /// </summary>
    private Dictionary<RoleInfo.EquipmentPartTypes, InventoryItem> equipChangeDict = new Dictionary<RoleInfo.EquipmentPartTypes, InventoryItem>();

    /// <summary>
    /// Forces a server request on close even with no sales or equips; set when storage holds new
    /// items or after a breakdown.
    /// </summary>
    private bool hadNewItems = false;

    public BoxCollider[] _allButtons;
    /// <summary>
    /// Saved enabled state of each collider in _allButtons, at the same index; LockButtons(false)
    /// restores from it.
    /// </summary>
    private bool[] _lastButtonCollidersStates;

    private InventoryStorage myStorage;

    #region override functions
    /// <summary>
    /// Lookups happen in Awake so every reference exists before OnOpenNode runs Init.
    /// </summary>
    private void Awake() {
        GetUINode();
    }

    // Start()方法不能重写，只能在OnOpenNode里实现了(_ _!!
    private void GetUINode() {
        // Paths are fixed relative to this node; a missing child makes the lookup fail here.
        Transform trans = transform;

        subTypePanel = trans.FindChild("SubTypePanel").gameObject;
        inventoryCountLabel = trans.FindChild("Package/InventoryCountLabel").GetComponent<UILabel>();
        inventoryProgressBar = trans.FindChild("Package/InventoryProgress").GetComponent<UIProgressBar>();
        itemsPanel = trans.FindChild("Package/ItemsPanel").GetComponent<UIInventoryItemsPanel>();

        _tabFilterLabel = trans.FindChild("Package/AllType/Label").GetComponent<UILabel>();
        equipButton = trans.FindChild("BottomButtons/Equip").GetComponent<UIButton>();
        sellButton = trans.FindChild("BottomButtons/Sell").GetComponent<UIButton>();
        priceLabel = trans.FindChild("BottomButtons/Sell/PriceLabel").GetComponent<UILabel>();
        breakdownButton = trans.FindChild("BottomButtons/BreakDown").GetComponent<UIButton>();
        reforgeButton = trans.FindChild("BottomButtons/Reforge").GetComponent<UIButton>();

        characterPsLabel = trans.FindChild("BottomButtons/CharacterPS/Label").GetComponent<UILabel>();

        characterDetailPanel = trans.FindChild("CharacterDetailPanel").GetComponent<UIInventoryCharacterDetailPanel>();
        itemDetailPanel = trans.FindChild("ItemDetailPanel").GetComponent<UIInventoryItemDetailPanel>();
        checkVIPPanel = trans.FindChild("CheckVIPPanel").GetComponent<UICheckVIPPanel>();
        gearBreakdownPanel = trans.FindChild("GearBreakDownPanel").GetComponent<UIGearBreakDownPanel>();

        vipButton = trans.FindChild("Package/VIPButton").GetComponent<UIButton>();
        _playerPreview = trans.FindChild("PreviewAnchor/PlayerPerviewCtrl").GetComponent<UIPreview>();

        Transform subTypeList = trans.FindChild("SubTypePanel/Container");
        
        subTypeSelect = trans.FindChild("SubTypePanel/Container/Select");

        subTypeSelectLabelTemplate = trans.FindChild("SubTypePanel/Container/Select/LabelTemplate").GetComponent<UILabel>();
        int cLen = subTypeList.childCount;
        for (int i = 0; i < cLen; i++) {
            Transform t = subTypeList.GetChild(i);
            if (t != null) {
                subTypesList[t.name] = t;
            }
        }

        Transform allTypeButton = trans.FindChild("SubTypePanel/Container/All");
        // Highlights the All button at start, matching the initial All filter.
        SetTypeSelectLight(allTypeButton.gameObject);
    }

    public override void OnOpenNode() {
        GameManager.Instance.CurPlayerModeStatus = GameManager.PlayerModStatus.PMS_INVENTORY;

        Init();

        // OnCloseNode removes this handler, so each open adds exactly one.
        IAPManager.RefreshForVip += UpdateVIPButton;

        // Captures the current collider states so the array's length matches _allButtons before
        // LockButtons uses it.
        InitButtonCollidersStates();

        Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnOpenInventory);
    }

    public override void OnCloseNode() {
        curSelectFilter = RoleInfo.ItemFilters.All;
        _tabFilterLabel.text = Localization.instance.Get("IDS_FILTER_ALL");
        SetTypeSelectLight(transform.FindChild("SubTypePanel/Container/All").gameObject);

        _playerPreview.ResetPlayerOffset();
        itemsPanel.CloseNode();

        ClearPlayerPreview();
        UITips.Instance.Reset();
        // Items are flagged as old so they no longer count as new on the next open.
        PlayerAccountManager.Instance.accountInfo.curRoleInfo.FlagAllItemsToOld();
        IAPManager.RefreshForVip -= UpdateVIPButton;

		PluginManager.Instance.MoPubRequest("InventoryClose");
    }

    /// <summary>
    /// Order matters: storage is refreshed before the power score, list and count read it, and
    /// dressingCache is filled before InitPlayerPreview reads it.
    /// </summary>
    private void Init() {
        gearBreakdownPanel.Close();
        checkVIPPanel.Close();
        characterDetailPanel.Hide();
        HideSubTypePanel();
        RefreshInventoryStorage();
        RefreshCharacterPowerScore();
        InitDressingCache();
        RefreshItemsList(null, true);
        InitPlayerPreview();
        UpdateVIPButton();
    }

    private void InitDressingCache() {
        RoleInfo role = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
        Dictionary<int, RoleInfo.InventoryItemConfig> invDict = role.inventoryDict;
        foreach (var oneEquipInfo in role.equipmentDict) {
            // equipmentDict maps a part to an inventory key; a part whose key is not in
            // inventoryDict is skipped and keeps any cache entry it already had.
            if (invDict.ContainsKey(oneEquipInfo.Value)) {
                dressingCache[oneEquipInfo.Key] = invDict[oneEquipInfo.Value].ItemID;
            }
        }
    }

    private void UpdateVIPButton() {
        int nextBagSizeLevel = Singleton<VIPManager>.Instance.GetNextBagSizeIncreaseLevel();
        // Shown only while the next bag-enlarging VIP level is above the player's level; e.g. next
        // level 3 with VIP 1 shows it, VIP 3 hides it.
        vipButton.gameObject.SetActive(nextBagSizeLevel > PlayerAccountManager.Instance.accountInfo.vip);
    }

    private void RefreshCharacterPowerScore() {
        RoleInfo role = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
        // The total is written into RoleInfo as well as the label, so local equips change the
        // role's score before any sync.
        role.TotalPowerScore = myStorage.GetCurTotalPowerScore();
        characterPsLabel.text = role.TotalPowerScore.ToString();
    }

    /// <summary>
    /// The first open builds the storage; later opens clear and reload it, and a close response
    /// sets it to null so it is rebuilt.
    /// </summary>
    private void RefreshInventoryStorage() {
        if (myStorage == null) {
            myStorage = new InventoryStorage(RoleInfo.ItemTypes.All);
        } else {
            myStorage.ClearAllItem();
            myStorage.Load(RoleInfo.ItemTypes.All, true);
        }

        hadNewItems = myStorage.HasNewItem();
    }

    /// <summary>
    /// selectItem, when not null, overrides the panel's own choice of selection; resetPosition is
    /// passed on to the panel.
    /// </summary>
    private void RefreshItemsList(InventoryItem selectItem, bool resetPosition) {
        InventoryItem curSelectedItem = itemsPanel.UpdateItemsList(myStorage, curSelectFilter, resetPosition);
        OnSelectItem(selectItem == null ? curSelectedItem : selectItem);

        UpdateInventoryCountUI();
    }

    private void UpdateInventoryCountUI() {
        int itemCount = myStorage.GetItemCount();
        int bagCapacity = PlayerAccountManager.Instance.accountInfo.bagSize;
        // E.g. 45 items in a bag of 50 gives 0.9 and "45/50"; the label turns red once the count
        // reaches capacity.
        inventoryProgressBar.value = (float)itemCount / bagCapacity;
        inventoryCountLabel.text = string.Format("{0}/{1}", itemCount, bagCapacity);
        inventoryCountLabel.color = (itemCount >= bagCapacity) ? Color.red : UIUtils.normalTextColor;
        UpdateVIPButton();
    }

    /// <summary>
    /// Clicks on empty cells carry no item data and are ignored, and the tutorial check runs only
    /// for real items.
    /// </summary>
    public void OnSelectItemCallback(UIInventoryItem uiInventoryItem) {
        if (uiInventoryItem == null) {
            return;
        }
        InventoryItem selectData = uiInventoryItem.curItemData;
        if (selectData != null) {
            OnSelectItem(selectData);
            Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnClickInventoryItem);
        }
    }

    private void OnSelectItem(InventoryItem item) {
        // With no item or a slot of zero or below, every action button is disabled.
        if (item == null || item.slot <= 0) {
            UpdateButtonsState(null);
            return;
        }

        // Selecting the current slot again does nothing, so detail and preview are not rebuilt.
        if (item.slot == itemsPanel.curSelectedSlot) {
            return;
        }

        itemsPanel.UpdateSelectedSlot(item.slot);

        // The part's previous preview id is compared before being overwritten, so the preview is
        // rebuilt only when the part's item changes and the item is gear the class can use.
        bool isSameItemSelected = false;
        if (dressingCache.ContainsKey(item.itemPart)) {
            string prevSelectItemId = dressingCache[item.itemPart];
            isSameItemSelected = prevSelectItemId == item.itemID;
        }
        dressingCache[item.itemPart] = item.itemID;

        UpdateButtonsState(item);

        itemDetailPanel.UpdateItemDetail(myStorage, item);

        // 类职业不一样，不刷预览
        if (!isSameItemSelected && item.IsGear() && item.IsClassOK()) {
            RefreshPlayerPreview();
        }
    }

    private void UpdateButtonsState(InventoryItem selectedItem) {
        if (selectedItem == null) {
            equipButton.isEnabled = false;
            sellButton.isEnabled = false;
            reforgeButton.isEnabled = false;
            breakdownButton.isEnabled = false;
            return;
        }

        // Equip needs CanEquip and an unequipped item, sell and breakdown need an unequipped item,
        // and breakdown and reforge also need gear with the matching flag; reforge allows equipped
        // gear.
        bool isItemEquipped = myStorage.IsEquipped(selectedItem);
        bool canEquip = selectedItem.CanEquip();
        equipButton.isEnabled = canEquip && !isItemEquipped;
        sellButton.isEnabled = !isItemEquipped;
        // Unit price times stack size, e.g. 20 x 5 shows 100.
        priceLabel.text = (selectedItem.sellPrice * selectedItem.count).ToString();

        InventoryItemGear gearItem = selectedItem as InventoryItemGear;
        breakdownButton.isEnabled = !isItemEquipped && gearItem != null && gearItem.canBreakDown;

        reforgeButton.isEnabled = gearItem != null && gearItem.canReforge;
    }

    private void ShowSubTypePanel() {
        subTypePanel.SetActive(true);
    }

    private void HideSubTypePanel() {
        subTypePanel.SetActive(false);
    }

    #endregion

    #region Player Preview

    /// <summary>
    /// Copies the ids in dictionary enumeration order; the part keys are dropped.
    /// </summary>
    private string[] GetCurrentDressedGearIDs(Dictionary<RoleInfo.EquipmentPartTypes, string> idsMap) {
        string[] idsList = new string[idsMap.Count];
        int c = 0;

        foreach (string gearId in idsMap.Values) {
            idsList[c++] = gearId;
        }

        return idsList;
    }

    private void InitPlayerPreview() {
        _playerPreview.InitializePreview(PlayerAccountManager.Instance.accountInfo.curRoleInfo.roleType,
                                                             GetCurrentDressedGearIDs(dressingCache), UIPreview.MenuTypes.Inventory);
        _playerPreview.FaceToCamera();
    }

    private void RefreshPlayerPreview() {
        _playerPreview.UpdatePreview(GetCurrentDressedGearIDs(dressingCache));
    }

    private void ClearPlayerPreview() {
        _playerPreview.CleanAll();
    }

    #endregion

    #region SubType

    /// <summary>
    /// The list is rebuilt from the top and the panel picks the selection.
    /// </summary>
    private void SelectSubType(RoleInfo.ItemFilters selectedFilter) {
        HideSubTypePanel();

        curSelectFilter = selectedFilter;
        RefreshItemsList(null, true);
    }

    /// <summary>
    /// Objects not registered as filter buttons are ignored.
    /// </summary>
    private void SetTypeSelectLight(GameObject go) {
        if (subTypesList.ContainsKey(go.name)) {
            Transform t = subTypesList[go.name];
            subTypeSelect.localPosition = t.localPosition;
            SetTypeSelectText(t);
            subTypeLastSelect = t;
        }
    }

    /// <summary>
    /// The previous button's label takes the new button's current color before the new one takes
    /// the template color, so the highlight color moves from the old label to the new one.
    /// </summary>
    private void SetTypeSelectText(Transform t) {
        UILabel label = t.FindChild("Label").GetComponent<UILabel>();
        if (subTypeLastSelect != null) {
            UILabel lastLabel = subTypeLastSelect.FindChild("Label").GetComponent<UILabel>();
            lastLabel.color = label.color;
        }

        label.color = subTypeSelectLabelTemplate.color;
    }

    #endregion

    #region message functions
    private void Message_VIPButton() {
        int vipLevel = Singleton<VIPManager>.Instance.GetNextBagSizeIncreaseLevel();
        // The VIP table is indexed by the next bag-enlarging level to show that level's inventory
        // limit.
        int inventoryCap = Singleton<VIPManager>.Instance.GetVIPItems()[vipLevel]._maxInventory;
        checkVIPPanel.Open(vipLevel, inventoryCap);
    }

    private void Message_Close() {
        SoundManager.Instance.PlaySoundEffect("sfx_menu_back");
        // The town HUD opens only after the close completes, which may wait for a server response.
        CloseInventoryUI(() => {
            UIManager.Instance.OpenTownhudUINode("Inventory");
        });
    }

    private void Message_CloseSubType() {
        HideSubTypePanel();
    }

    private void Message_Filter() {
        ShowSubTypePanel();
    }

    //All Weapons Jewelry Belt Boots Chest Gloves Helm ......
    private void Message_All(GameObject go) {
        // Each filter handler sets the tab text, applies its filter and moves the highlight onto
        // go, the clicked button.
        _tabFilterLabel.text = Localization.instance.Get("IDS_FILTER_ALL");
        SelectSubType(RoleInfo.ItemFilters.All);
        SetTypeSelectLight(go);
    }

    private void Message_Weapons(GameObject go) {
        _tabFilterLabel.text = Localization.instance.Get("IDS_FILTER_WEAPON");
        SelectSubType(RoleInfo.ItemFilters.Weapons);
        SetTypeSelectLight(go);
    }

    private void Message_Jewelry(GameObject go) {
        _tabFilterLabel.text = Localization.instance.Get("IDS_FILTER_JEWELRY");
        SelectSubType(RoleInfo.ItemFilters.Jewelry);
        SetTypeSelectLight(go);
    }

    private void Message_Belt(GameObject go) {
        _tabFilterLabel.text = Localization.instance.Get("IDS_FILTER_BELTS");
        SelectSubType(RoleInfo.ItemFilters.Belt);
        SetTypeSelectLight(go);
    }

    private void Message_Boots(GameObject go) {
        _tabFilterLabel.text = Localization.instance.Get("IDS_FILTER_BOOTS");
        SelectSubType(RoleInfo.ItemFilters.Boots);
        SetTypeSelectLight(go);
    }

    private void Message_Chest(GameObject go) {
        _tabFilterLabel.text = Localization.instance.Get("IDS_FILTER_CHEST");
        SelectSubType(RoleInfo.ItemFilters.Chest);
        SetTypeSelectLight(go);
    }

    private void Message_Gloves(GameObject go) {
        _tabFilterLabel.text = Localization.instance.Get("IDS_FILTER_GLOVES");
        SelectSubType(RoleInfo.ItemFilters.Gloves);
        SetTypeSelectLight(go);
    }

    private void Message_Helm(GameObject go) {
        _tabFilterLabel.text = Localization.instance.Get("IDS_FILTER_HELM");
        SelectSubType(RoleInfo.ItemFilters.Helm);
        SetTypeSelectLight(go);
    }

    private void Message_Crystal(GameObject go) {
        _tabFilterLabel.text = Localization.instance.Get("IDS_FILTER_CRYSTAL");
        SelectSubType(RoleInfo.ItemFilters.Crystal);
        SetTypeSelectLight(go);
    }

    private void Message_Wing(GameObject go) {
        _tabFilterLabel.text = Localization.instance.Get("IDS_FILTER_WING");
        SelectSubType(RoleInfo.ItemFilters.Wing);
        SetTypeSelectLight(go);
    }

    private void Message_Other(GameObject go) {
        _tabFilterLabel.text = Localization.instance.Get("IDS_FILTER_OTHER");
        SelectSubType(RoleInfo.ItemFilters.Other);
        SetTypeSelectLight(go);
    }

    private void Message_Sell() {
        InventoryItem item = myStorage.GetItemWithSlot(itemsPanel.curSelectedSlot);

        if (item == null) {
            return;
        }
        
        // Rarity 2 or lower sells at once; higher rarity asks for confirmation, and if a box is
        // already open only an error is logged.
        if (item.rareLevel <= 2) {
            DoSell();
        } else if (!UIMessageBoxManager.Instance.hasBoxOpening()) {
            string tipMsg = Localization.instance.Get("IDS_SELL_CONFIRM_TIP");
            UIMessageBoxManager.Instance.ShowMessageBox(tipMsg, string.Empty, MB_TYPE.MB_OKCANCEL, delegate(ID_BUTTON buttonID) {
                if (buttonID == ID_BUTTON.ID_OK) {
                    DoSell();
                }
            }, true);
        } else {
            LoggerSingleton<AppLogger>.Error("MessageBox already opened!");
        }
    }

    private void Message_Equip() {
        InventoryItem item = myStorage.GetItemWithSlot(itemsPanel.curSelectedSlot);

        if (item == null) {
            return;
        }

        RoleInfo.EquipmentPartTypes partType = item.itemPart;
        // The pending equip is recorded per part for the next server sync.
        equipChangeDict[partType] = item;

        // 在storage里替换装备
        InventoryItem oldEquip = myStorage.EquipItem(item);

        // EquipItem returns the item that held this part before, and both are passed so the panel
        // can update both slots.
        itemsPanel.UpdateEquippedItems(oldEquip, item);
        UpdateButtonsState(item);
        itemDetailPanel.UpdateItemDetail(myStorage, item);

        // Recomputed from storage after the swap.
        RefreshCharacterPowerScore();

        Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnClickInventoryEquipButton);
    }

    private void Message_BreakDown() {
        // Sales are not yet synced, so locally sold items are subtracted; e.g. 100 entries with 3
        // sold against a maximum of 97 is blocked.
        int itemCount = PlayerAccountManager.Instance.accountInfo.curRoleInfo.inventoryDict.Count;
        itemCount -= soldList.Count;

        if (itemCount >= PlayerAccountManager.Instance.accountInfo.maxBagSize) {
            UIMessageBoxManager.Instance.ShowInventoryOverflowMessageBox(null, MB_TYPE.MB_OK);
            return;
        }
        
        InventoryItemGear selectedItem = myStorage.GetItemWithSlot(itemsPanel.curSelectedSlot) as InventoryItemGear;

        if (selectedItem == null) {
            return;
        }

        // Gear with no matching rule does nothing.
        GearBreakDownRule gearRule = EWDataManager.Instance.GetDataFromCache<GearBreakDownRuleList>("JsonData/BreakDownRuleData").GetBreakDownRule(selectedItem.breakDownRule);
        if (gearRule == null) {
            return;
        }
        // Only the guaranteed item and its minimum count are shown in the confirmation.
        GearBreakDownRule.Item targetItem = gearRule.GetGuaranteedItem();
        ItemDisplayData displayData = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData").GetItemDisplayData(targetItem.itemId);
        string title = Localization.instance.Get("IDS_BREAK_DOWN_ITEM_TITLE");
        string msg = string.Format(Localization.instance.Get("IDS_BREAK_DOWN_ITEM_MSG"), Localization.instance.Get(displayData.nameId));

        UIMessageBoxManager.Instance.ShowItemMessageBox(targetItem.itemId, targetItem.minCount, msg, title, (buttonID) => {
            if(buttonID == ID_BUTTON.ID_OK) {
                DoBreakdownGear(selectedItem);
            }
        });
    }

    private void Message_Reforge() {
        int itemCount = PlayerAccountManager.Instance.accountInfo.curRoleInfo.inventoryDict.Count;
        itemCount -= soldList.Count;

        if (itemCount >= PlayerAccountManager.Instance.accountInfo.maxBagSize) {
            UIMessageBoxManager.Instance.ShowInventoryOverflowMessageBox(null, MB_TYPE.MB_OK);
            return;
        }

        // The slot is read before the inventory closes, because reforge opens only after the
        // close, which may wait for a server response.
        int slot = itemsPanel.curSelectedSlot;
        CloseInventoryUI(() => {
            UIReforge.OpenNode(slot);
        });

    }

    private void Message_CharacterInfo() {
        characterDetailPanel.ShowWithContent(this.myStorage);
    }

    private void Message_CloseCharacterInfo() {
        characterDetailPanel.Hide();
    }

    #endregion

    /// <summary>
    /// Sells the item in the selected slot locally; the server learns of the sale later through
    /// soldList.
    /// </summary>
    private void DoSell() {
        // If the item is equipped, only the buttons are refreshed and nothing is sold.
        InventoryItem curSelectedItem = myStorage.GetItemWithSlot(itemsPanel.curSelectedSlot);

        // 已经被装备
        if (myStorage.IsEquipped(curSelectedItem)) {
            UpdateButtonsState(curSelectedItem);
            return;
        }

        // The soft currency is credited locally right away.
        PlayerAccountManager.Instance.accountInfo.curRoleInfo.sc += curSelectedItem.sellPrice * curSelectedItem.count;
		UICurrencyBar.NeedRefresh = true;
        soldList.Add(curSelectedItem);

        // 选择下一个物品
        int nextItemIndex = myStorage.GetNextAvailableItemSlot(curSelectedItem, curSelectFilter);

        // The next slot was taken before removal, so it is found relative to the sold item.
        myStorage.RemoveItem(curSelectedItem);

        // resetPosition false keeps the list's scroll position.
        RefreshItemsList(myStorage.GetItemWithSlot(nextItemIndex), false);
    }

    private void DoBreakdownGear(InventoryItemGear gear) {
        // Pending sales and equips travel in the same request as the gear's slot.
        Hashtable cgs = CGSGenerator.BreakDownGear(GetSoldItemParams(), GetNewEquippedParams(), gear.slot);

        SydanoClient.Instance().SendBnMessage(cgs, (BnMessage message) => {
            if (message.IsMessageSuccess()) {
                // The next slot is taken before storage reloads changed items.
                int nextItemIndex = myStorage.GetNextAvailableItemSlot(gear, curSelectFilter);

                Hashtable recvReturn = message.GetRecvReturnData();

                PluginManager.Instance.TraceCurrencyEvents(recvReturn, "sell", "GAME", string.Empty, string.Empty, string.Empty);
                PluginManager.Instance.TraceItemSinkEvents(gear.itemID, "BREAKDOWN", gear.count);

                //更新到 RoleInfo.Instance
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(recvReturn);

                // Only slots reported as changed by the response are reloaded into storage.
                List<int> changedSlots = new List<int>();
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(recvReturn, ref changedSlots);

                myStorage.ReloadChangedItems(changedSlots, false);
                OverwriteChangedEquipToRoleInfo();

                // The request already carried the pending changes, so they are cleared;
                // hadNewItems makes the next close still send a request.
                equipChangeDict.Clear();
                soldList.Clear();
                hadNewItems = true;

                RefreshItemsList(myStorage.GetItemWithSlot(nextItemIndex), false);
                // A missing new_item list opens the panel with no rows.
                ArrayList breakDownResultList = recvReturn["new_item"] as ArrayList;
                gearBreakdownPanel.Open(breakDownResultList);
            } else {
                // On failure nothing local changes and pending sales and equips stay queued.
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(message.ErrorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null);
            }
        }, true);
    }

    #region transaction

    // (bool)
    private bool NeedSendCGS() {
        // True when anything is pending that the server has not seen.
        return (soldList.Count > 0 || equipChangeDict.Count > 0 || hadNewItems);
    }

    // (Hashtable<int, int>)
    private Hashtable GetSoldItemParams() {
        // Sums sold counts per slot; e.g. sales of 2 and 3 from slot 7 give 7 mapped to 5.
        Hashtable slotCountMap = new Hashtable();
        for (int i = 0, len = soldList.Count; i < len; ++i) {
            InventoryItem item = soldList[i];
            if (slotCountMap.ContainsKey(item.slot)) {
                // Values come back as boxed objects, so they are parsed through their string form.
                int count = Int32.Parse(slotCountMap[item.slot].ToString());
                count += item.count;
                slotCountMap[item.slot] = count;
            } else {
                slotCountMap[item.slot] = item.count;
            }
        }
        return slotCountMap;
    }

    // (ArrayList<string>)
    private ArrayList GetNewEquippedParams() {
        // One slot string per part, since the dictionary holds only the latest equip for each
        // part.
        ArrayList newEquippedSlot = new ArrayList();
        foreach (var equipInfo in equipChangeDict.Values) {
            newEquippedSlot.Add(equipInfo.slot.ToString());
        }
        return newEquippedSlot;
    }

    private void OverwriteChangedEquipToRoleInfo() {
        // 更新装备信息
        if (equipChangeDict.Count > 0) {
            // Applies each pending equip to RoleInfo, then refreshes the town gear once.
            foreach (var equipInfo in equipChangeDict.Values) {
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.EquipItem(equipInfo);
            }
            TownManager.Inst.UpdateGears();
        }
    }

    // 关闭界面的时候需要调用，向服务器确认是否变动过inventory//
    public void CloseInventoryUI(Action callback = null) {
		// Clears any callback left from an earlier call so it cannot run on this close.
		_closeSuccessCallbak = null;

        // With nothing pending the node closes at once and the callback runs immediately.
        if (!NeedSendCGS()) {
            Close();

            if (callback != null) {
                callback();
            }

            return;
        }
		// Stored for OnCloseCGSReponse, which runs once the server answers.
		_closeSuccessCallbak = callback;

        Hashtable cgs = CGSGenerator.InventoryChange(GetSoldItemParams(), GetNewEquippedParams());

        SydanoClient.Instance().SendBnMessage(cgs, OnCloseCGSReponse, true);
    }

	private Action _closeSuccessCallbak;
    /// <summary>
    /// Whether or not the request succeeds, storage is dropped, pending lists are cleared, the node
    /// closes and the stored callback runs; only success applies the server result.
    /// </summary>
    private void OnCloseCGSReponse(BnMessage message) {
        if (message.IsMessageSuccess()) {
            Hashtable recvReturn = message.GetRecvReturnData();
            foreach (InventoryItem item in soldList) {
                PluginManager.Instance.TraceItemSinkEvents(item.itemID, "SELL", item.count);
            }

            PluginManager.Instance.TraceCurrencyEvents(recvReturn, "sell", "GAME", string.Empty, string.Empty, string.Empty);
            PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(recvReturn);
            // Passed by ref as null; the slots it returns are not used here.
            List<int> addedItemSlots = null;
            PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(recvReturn, ref addedItemSlots);

            OverwriteChangedEquipToRoleInfo();
        } else {
            LoggerSingleton<AppLogger>.Error("[UIInventory] Error: " + message.RecvPayload);
        }
        myStorage = null;
        soldList.Clear();
        equipChangeDict.Clear();

        Close();
		if (_closeSuccessCallbak != null) {
			_closeSuccessCallbak ();
		}
    }
    #endregion

    /// <summary>
    /// With bLockAll true, saves each collider state and disables every button except one named
    /// exceptButtonName, and disables item colliders except exceptItemIndex. With false, restores
    /// the saved states and re-enables the items. It returns the exempted button, or the item
    /// transform when an index is given.
    /// </summary>
    public Transform LockButtons(bool bLockAll, int exceptItemIndex=-1, string exceptButtonName=""){
		Transform rltNguiTransform = null;// NGUI结构
        if (bLockAll) {
            for (int i = 0; i < _allButtons.Length; ++i){
                _lastButtonCollidersStates[i] = _allButtons[i].enabled;
				// The name exception applies only with a negative index; e.g. exceptItemIndex 2
				// disables every button.
				bool bEnable = (exceptItemIndex < 0 && _allButtons[i].transform.name == exceptButtonName);
                _allButtons[i].enabled = bEnable;

                UIButton btn = _allButtons[i].transform.GetComponent<UIButton>();
                if (btn){
                    btn.SetState(bEnable?UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
                }
                if(bEnable)rltNguiTransform = _allButtons[i].transform;
            }
            Transform t = itemsPanel.SetItemCollidersEnableState(false, exceptItemIndex);
            // Only an explicit item index replaces the result; the default -1 keeps the button's
            // transform.
            if(exceptItemIndex!=-1)rltNguiTransform = t;
		} else {
            // Restores the states saved by the last lock call or by InitButtonCollidersStates.
            for (int i = 0; i < _allButtons.Length; ++i){
                bool enable = _lastButtonCollidersStates[i];
                _allButtons[i].enabled = enable;

                UIButton btn = _allButtons[i].transform.GetComponent<UIButton>();
                if (btn){
                    btn.SetState(enable ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
                }
            }
            itemsPanel.SetItemCollidersEnableState(true);
        }
        return rltNguiTransform;
    }

    private void InitButtonCollidersStates(){
        // Sized to _allButtons so LockButtons can index both arrays together.
        _lastButtonCollidersStates = new bool[_allButtons.Length];
        for (int i = 0; i < _allButtons.Length; ++i){
		    _lastButtonCollidersStates[i] = _allButtons[i].enabled;
        }
	}

}

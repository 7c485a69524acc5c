/*
 * Builds and keeps a local view of the current role's inventory. Load turns each slot entry of the
 * role's inventory dictionary into a gear, material or crystal object, filling shared fields first
 * and then type fields from the cached item display data. It records equipped gear by part, and
 * materials and crystals by item id. ReloadChangedItems patches the same collections for given
 * slots instead of rebuilding them. Queries, equipping and the sort comparer find worn gear
 * through slot numbers, and the stat totals combine role properties, worn gear and set-bonus
 * tiers.
 */
using System.Collections.Generic;
using ItemTypes = RoleInfo.ItemTypes;
using ItemFilters = RoleInfo.ItemFilters;
using EquipmentPartTypes = RoleInfo.EquipmentPartTypes;
using InventoryItemConfig = RoleInfo.InventoryItemConfig;
using RoleDisplayProperty = RoleInfo.RoleDisplayProperty;

public class InventoryStorage {

    /// <summary>
    /// Display order changes on every sort, so the other collections refer to items by slot number,
    /// never by list position.
    /// </summary>
    private List<InventoryItem> mItems = new List<InventoryItem>();
    /// <summary>
    /// Holds one material object per item id; Load uses Add, so two inventory entries with the same
    /// material id would throw there, while ReloadChangedItems overwrites.
    /// </summary>
    private Dictionary<string, InventoryItemMaterial> _matsDic = new Dictionary<string, InventoryItemMaterial>(); //[materialid,materialinstance]
    private Dictionary<string, InventoryItemCrystal> _crystalDic = new Dictionary<string, InventoryItemCrystal>(); //[crystalid,crystalinstance]
    /// <summary>
    /// Readers turn the stored slot back into an item with GetItemWithSlot, which is a linear scan
    /// of mItems.
    /// </summary>
    private Dictionary<EquipmentPartTypes, int> mEquipedItems = new Dictionary<EquipmentPartTypes, int>();   // <equip part,inventory slot>

    /// <summary>
    /// Fills the collections at once; with the default flag every item type is loaded and the list
    /// is sorted.
    /// </summary>
    public InventoryStorage(ItemTypes itemFlag = ItemTypes.All) {
        Load(itemFlag);
    }

    /// <summary>
    /// Returns null for an id with no material object, where the dictionary indexer would throw.
    /// </summary>
    public InventoryItemMaterial GetMat(string matId) {
        if (_matsDic.ContainsKey(matId)) return _matsDic[matId];
        return null;
    }

    public InventoryItemCrystal GetCrystal(string crystalId) {        
        if (_crystalDic.ContainsKey(crystalId)) return _crystalDic[crystalId];
        return null;
    }

    /// <summary>
    /// Sums stack counts, not entries: two crystal ids of the given socket type with counts 3 and 2
    /// give 5.
    /// </summary>
    public int GetCrystalCountOfType(int socketType) {
        int totalCount = 0;
        foreach (KeyValuePair<string, InventoryItemCrystal> kv in _crystalDic) {
            if (kv.Value._socketType == socketType) totalCount += kv.Value.count;            
        }
        return totalCount;
    }

    /// <summary>
    /// Builds a new list on each call, in dictionary enumeration order, holding the same crystal
    /// objects the storage keeps.
    /// </summary>
    public List<InventoryItemCrystal> GetCrystalsOfType(int socketType) {
        List<InventoryItemCrystal> l = new List<InventoryItemCrystal>();
        foreach (KeyValuePair<string, InventoryItemCrystal> kv in _crystalDic) {
            if (kv.Value._socketType == socketType) l.Add(kv.Value);
        }
        return l;
    }

    /// <summary>
    /// Refreshes only the listed slots against the role's current inventory dictionary. A slot
    /// still present is updated in place or created. A slot that is gone is dropped from the list
    /// and from both id maps. A null or empty list returns before any data is fetched, and no sort
    /// happens.
    /// </summary>
    public void ReloadChangedItems(List<int> slots, bool needSort = true) {
        if (slots == null || slots.Count == 0) {
            return;
        }

        Dictionary<int, InventoryItemConfig> dic = PlayerAccountManager.Instance.accountInfo.curRoleInfo.inventoryDict;
        ItemDisplayDataList itemdataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        for (int i = 0; i < slots.Count; i++) {
            int slot = slots[i];
            // Looked up first so that an existing object is updated in place instead of being
            // replaced by a new one.
            InventoryItem inventoryItem = GetItemWithSlot(slot);
            if (dic.ContainsKey(slot)) {
                ItemDisplayData itemdata = itemdataList.GetItemDisplayData(dic[slot].ItemID);
                InventoryItemConfig itemInfo = dic[slot];
                if (inventoryItem == null) {
                    // A new object is made only for the three handled types and appended before
                    // its fields are filled; the sort at the end moves it into place.
                    if (itemdata.itemType == ItemTypes.Gear) {
                        inventoryItem = new InventoryItemGear();
                    } else if (itemdata.itemType == ItemTypes.ItemMaterial) {
                        inventoryItem = new InventoryItemMaterial();
                    } else if (itemdata.itemType == ItemTypes.Crystal) {
                        inventoryItem = new InventoryItemCrystal();
                    }
                    AddItem(inventoryItem);
                }



                ProcessPublicItemData(inventoryItem, new KeyValuePair<int, InventoryItemConfig>(slot, itemInfo));
                if (itemdata.itemType == ItemTypes.Gear) {
                    ProcessGearItemData(inventoryItem as InventoryItemGear, new KeyValuePair<int, InventoryItemConfig>(slot, itemInfo));
                    // Keeps the equip map in step with the refreshed flag. Worn gear claims its
                    // part, replacing any slot stored there. Gear that now reports not worn, but
                    // still owns its part in the map, releases it.
                    if ((inventoryItem as InventoryItemGear).isEquiped) {
                        EquipmentPartTypes equipType = inventoryItem.itemPart;
                        mEquipedItems[equipType] = inventoryItem.slot;
                    } else if (IsEquipped(inventoryItem)) {
                        mEquipedItems.Remove(inventoryItem.itemPart);
                    }
                } else if (itemdata.itemType == ItemTypes.ItemMaterial) {
                    ProcessMaterialItemData(inventoryItem as InventoryItemMaterial, new KeyValuePair<int, InventoryItemConfig>(slot, itemInfo));
                    // The indexer overwrites, so a refreshed stack replaces any entry with the
                    // same id instead of throwing as Add does in Load.
                    _matsDic[inventoryItem.itemID] = inventoryItem as InventoryItemMaterial;
                } else if (itemdata.itemType == ItemTypes.Crystal) {
                    ProcessCrystalItemData(inventoryItem as InventoryItemCrystal, new KeyValuePair<int, InventoryItemConfig>(slot, itemInfo));
                    _crystalDic[inventoryItem.itemID] = inventoryItem as InventoryItemCrystal;
                }


            }else{
                // Dictionary.Remove on a missing key just returns false, so the id is removed from
                // both maps without checking the item's type.
                if (inventoryItem != null) {
                    _crystalDic.Remove(inventoryItem.itemID);
                    _matsDic.Remove(inventoryItem.itemID);
                    mItems.Remove(inventoryItem);
                }
            }
        }

        // With needSort false, newly created items stay at the end of the list.
        if (needSort) {
            mItems.Sort(SortInventoryCompare);
        }

    }

    /// <summary>
    /// Rebuilds from scratch: all four collections are replaced with new empty objects, so a map
    /// obtained earlier through AllEquipedItems keeps pointing at the old one.
    /// </summary>
    public void Load(ItemTypes itemFlag = ItemTypes.All, bool needSort = true)  //if itemFlag=all means return all item else only return the corresponding item
    {
        _crystalDic = new Dictionary<string, InventoryItemCrystal>();
        _matsDic = new Dictionary<string, InventoryItemMaterial>();
        mItems = new List<InventoryItem>();
        mEquipedItems = new Dictionary<EquipmentPartTypes, int>();
        ItemDisplayDataList itemdataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        Dictionary<int, InventoryItemConfig> dic = PlayerAccountManager.Instance.accountInfo.curRoleInfo.inventoryDict;

        //reserve the space only when loading all types
        if (itemFlag == ItemTypes.All) {
            // The reserved size equals the number of inventory entries, which matches the item
            // count only when no type is filtered out.
            mItems.Capacity = dic.Count;
        }


        foreach (KeyValuePair<int, InventoryItemConfig> kv in dic) {
            ItemDisplayData itemdata = itemdataList.GetItemDisplayData(kv.Value.ItemID);
            // With a specific flag, entries of other types are skipped entirely and reach neither
            // the list nor any map.
            if (itemFlag == ItemTypes.All || itemdata.itemType == itemFlag) {
                InventoryItem inventoryItem = null;
                if (itemdata.itemType == ItemTypes.Gear) {
                    //create new item gear
                    inventoryItem = new InventoryItemGear();
                    // The shared step runs first because it sets itemPart and slot, which are read
                    // just below to record the worn part.
                    ProcessPublicItemData(inventoryItem, kv);
                    ProcessGearItemData(inventoryItem as InventoryItemGear, kv);
                    if ((inventoryItem as InventoryItemGear).isEquiped) {
                        EquipmentPartTypes equipType = inventoryItem.itemPart;
                        // Add throws on a duplicate key, so this expects at most one worn gear per
                        // part in the role's inventory.
                        mEquipedItems.Add(equipType, inventoryItem.slot);
                    }
                } else if (itemdata.itemType == ItemTypes.ItemMaterial) {
                    //create new item mat
                    inventoryItem = new InventoryItemMaterial();
                    ProcessPublicItemData(inventoryItem, kv);
                    ProcessMaterialItemData(inventoryItem as InventoryItemMaterial, kv);
                    _matsDic.Add(inventoryItem.itemID, inventoryItem as InventoryItemMaterial);

                } else if (itemdata.itemType == ItemTypes.Crystal) {
                    inventoryItem = new InventoryItemCrystal();
                    ProcessPublicItemData(inventoryItem, kv);
                    ProcessCrystalItemData(inventoryItem as InventoryItemCrystal, kv);
                    _crystalDic.Add(inventoryItem.itemID, inventoryItem as InventoryItemCrystal);
                } else {
                    // Entries of any other item type produce no object and are not added to the
                    // list.
                    continue;
                }
                AddItem(inventoryItem);
            }
        }

        if (needSort) {
            mItems.Sort(SortInventoryCompare);
        }

    }

    /// <summary>
    /// Copies rules from the gear template and stats from this inventory entry; the worn flag comes
    /// from the role info, not from mEquipedItems.
    /// </summary>
    private void ProcessGearItemData(InventoryItemGear item, KeyValuePair<int, InventoryItemConfig> obj) {
        ItemDisplayDataList itemdataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        ItemDisplayData itemdata = itemdataList.GetItemDisplayData(obj.Value.ItemID);
        item.setGearId = itemdata.setGearId;
        item.maxPs = itemdata.maxPs;
        item.breakDownRule = itemdata.breakDownRule;
        item.canReforge = itemdata.canReforge;
        item.reforgeCostItemId = itemdata.reforgeCostItemId;
        item.reforgeCostItemCount = itemdata.reforgeCostItemCount;
        item.reforgeCostSc = itemdata.reforgeCostSc;

        item.isEquiped = PlayerAccountManager.Instance.accountInfo.curRoleInfo.IsEquipped(item);
        item._baseHp = obj.Value.ItemBaseHp;
        item._baseAttack = obj.Value.ItemBaseAttack;
        item._baseDefence = obj.Value.ItemBaseDefence;
        item.InitPropertyList(obj.Value._extraAtt); // create extra property list
        item._tier = itemdata.itemTier;
        item.PowerScore = obj.Value.powerScore;
    }

    private void ProcessMaterialItemData(InventoryItemMaterial item, KeyValuePair<int, InventoryItemConfig> obj) {
        ItemDisplayDataList itemdataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        ItemDisplayData itemdata = itemdataList.GetItemDisplayData(obj.Value.ItemID);
        item._hcBuyPrice = itemdata.itemHcBuyPrice;
    }

    private void ProcessCrystalItemData(InventoryItemCrystal item, KeyValuePair<int, InventoryItemConfig> obj) {
        ItemDisplayDataList itemdataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        ItemDisplayData itemdata = itemdataList.GetItemDisplayData(obj.Value.ItemID);
        item._level = itemdata.level;
        item._socketType = itemdata.socketType;
        item._compoundNum = itemdata.compoundNum;
        item._compoundResult = itemdata.compoundResult;
        item._attributeId = itemdata.attributeId;
        item._attributeNum = itemdata.attributeNum;
    }

    /// <summary>
    /// Fills the fields every item type shares. The id, count, part, slot and new flag come from
    /// the inventory entry; the rest comes from the display template. A missing description id
    /// becomes an empty string, so descID is never null.
    /// </summary>
    private void ProcessPublicItemData(InventoryItem item, KeyValuePair<int, InventoryItemConfig> obj) {
        ItemDisplayDataList itemdataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        ItemDisplayData itemdata = itemdataList.GetItemDisplayData(obj.Value.ItemID);
        item.itemID = obj.Value.ItemID;
        item.descID = itemdata.descriptionId != null ? itemdata.descriptionId : string.Empty;
        item.itemType = itemdata.itemType;
        item.itemFilter = itemdata.itemFilter;
        item.count = obj.Value.ItemCount;
        item.itemPart = obj.Value.part;
        item.iconName = itemdata.GetIconPath();
        item.grooveIconName = itemdata.grooveIcon;
        item.name = itemdata.nameId;
        item.slot = obj.Value.slotIndex;
        item.isNew = obj.Value.IsNew;
        item.sellPrice = itemdata.itemScSellPrice;
        item.itemClass = itemdata.itemClass;
        item.rareLevel = itemdata.itemRareLevel;
        item.requireLevel = itemdata.itemRequireLevel;
    }

    /// <summary>
    /// Appends without sorting and without touching the id maps or the equip map; callers that need
    /// those must update them.
    /// </summary>
    public void AddItem(InventoryItem item) {
        mItems.Add(item);
    }

    /// <summary>
    /// Positional access into the current sort order; an out-of-range index returns null.
    /// </summary>
    public InventoryItem GetItem(int index) {
        if (index >= 0 && index < mItems.Count)
            return mItems[index];
        return null;
    }


    /// <summary>
    /// Linear search by slot number. index is set to the list position of the first match, or stays
    /// -1 with a null result when no item has that slot. Null entries are skipped.
    /// </summary>
    public InventoryItem GetItemWithSlot(int slot, out int index) {//get item with index and slot
        index = -1;

        for (int i = 0; i < mItems.Count; i++) {
            if (mItems[i] != null && mItems[i].slot == slot) {
                index = i;
                break;
            }
        }

        if (index >= 0 && index < mItems.Count) {
            return mItems[index];
        }

        return null;
    }

    /// <summary>
    /// Returns the first item whose slot matches, or null, without reporting its position.
    /// </summary>
    public InventoryItem GetItemWithSlot(int slot) { //get item with slot
        for (int i = 0; i < mItems.Count; i++) {
            if (mItems[i].slot == slot) {
                return mItems[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Goes through the part-to-slot map, so the result is whatever item now occupies that slot,
    /// cast to gear.
    /// </summary>
    public InventoryItemGear GetEqiupedItem(EquipmentPartTypes part) {
        if (mEquipedItems.ContainsKey(part)) {
            return (InventoryItemGear)GetItemWithSlot(mEquipedItems[part]);
        }
        return null;
    }

    /// <summary>
    /// Exposes the live map itself, so changes made through it change this storage's equip state
    /// until Load replaces it.
    /// </summary>
    public Dictionary<EquipmentPartTypes, int> AllEquipedItems {
        get { return mEquipedItems; }
    }

    public int GetEquippedSetGearTypeCount(string setGearId) {
        return GetEquippedSetGearTypeCount(setGearId, mEquipedItems);
    }

    /// <summary>
    /// Counts parts in the given map whose slot resolves to gear of the requested set; empty slots
    /// and non-gear items are not counted.
    /// </summary>
    public int GetEquippedSetGearTypeCount(string setGearId, Dictionary<EquipmentPartTypes, int> equippedGears) {
        int total = 0;
        foreach (KeyValuePair<EquipmentPartTypes, int> kv in equippedGears) {
            InventoryItemGear itemGear = GetItemWithSlot(kv.Value) as InventoryItemGear;
            if (itemGear != null && itemGear.setGearId == setGearId)
                total++;
        }
        return total;
    }

    /// <summary>
    /// Returns a new list in the current list order; ItemFilters.All copies every item.
    /// </summary>
    public List<InventoryItem> GetAllItemsByFilter(ItemFilters filter) {
        List<InventoryItem> list = new List<InventoryItem>();
        for (int i = 0; i < mItems.Count; i++) {
            if (filter == ItemFilters.All || filter == mItems[i].itemFilter) {
                list.Add(mItems[i]);
            }
        }
        return list;
    }

    public List<InventoryItem> GetAllItemsByType(ItemTypes itemType = ItemTypes.All) {
        List<InventoryItem> list = new List<InventoryItem>();
        for (int i = 0; i < mItems.Count; i++) {
            if (itemType == ItemTypes.All || mItems[i].itemType == itemType) {
                list.Add(mItems[i]);
            }
        }
        return list;
    }

    /// <summary>
    /// Empties only the list; the material, crystal and equip maps keep their entries.
    /// </summary>
    public void ClearAllItem() {
        mItems.Clear();
    }

    public int GetItemCount() {
        return mItems.Count;
    }

    public bool HasNewItem() {
        for (int i = 0; i < mItems.Count; i++) {
            if (mItems[i].isNew) return true; 
        }

        return false;
    }

    /// <summary>
    /// Marks the new gear as worn and clears the flag on the gear that held the same part. It then
    /// points the part at the new slot and returns the replaced gear, or null if the part was
    /// empty. A null item or slot -1 is refused with null.
    /// </summary>
    public InventoryItem EquipItem(InventoryItem newItem) {
        if (newItem != null && newItem.slot != -1) {
            InventoryItemGear newItemGear = newItem as InventoryItemGear;
            newItemGear.isEquiped = true;
            InventoryItemGear curItemGear = GetEqiupedItem(newItem.itemPart);

            if (curItemGear != null) {
                curItemGear.isEquiped = false;
            }
            mEquipedItems[newItem.itemPart] = newItemGear.slot;
            return curItemGear;
        }
        return null;
    }

    /// <summary>
    /// Returns the slot of the item after curSelected in the list, or in the filtered list. When
    /// curSelected is last, it returns the item before; when it is the only item, -1. Example: in
    /// three items, index 2 gives the slot at index 1. An item missing from a non-empty list gets
    /// IndexOf -1, so the first item's slot is returned.
    /// </summary>
    public int GetNextAvailableItemSlot(InventoryItem curSelected, ItemFilters itemFilter) {
        if (itemFilter == ItemFilters.All) {
            int index = mItems.IndexOf(curSelected);
            if (index == mItems.Count - 1) {
                if (index - 1 >= 0) {
                    return mItems[index - 1].slot;
                } else {
                    return -1;//if no item left then return -1
                }
            } else {
                return mItems[index + 1].slot;
            }
        } else {
            List<InventoryItem> filteredItemList = GetAllItemsByFilter(itemFilter);
            int index = filteredItemList.IndexOf(curSelected);
            if (index == filteredItemList.Count - 1) {
                if (index - 1 >= 0) {
                    return filteredItemList[index - 1].slot;
                } else {
                    return -1;//if no item left then return -1
                }
            } else {
                return filteredItemList[index + 1].slot;
            }
        }

    }

    /// <summary>
    /// Counts matches without building a list; All returns the full list size.
    /// </summary>
    public int GetItemCountByFilter(ItemFilters itemFilter) {
        if (itemFilter == ItemFilters.All) {
            return mItems.Count;
        } else {
            int count = 0;
            for (int i = 0; i < mItems.Count; i++) {
                if (itemFilter == mItems[i].itemFilter) {
                    count++;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// Removes from the list only; the id maps and the equip map are left as they were.
    /// </summary>
    public void RemoveItem(InventoryItem item) {
        if (mItems.Contains(item)) {
            mItems.Remove(item);
        }
    }

    /// <summary>
    /// Compares slot numbers, not object identity, so any item whose part maps to its slot counts
    /// as worn.
    /// </summary>
    public bool IsEquipped(InventoryItem itemInventory) {
        if (mEquipedItems.ContainsKey(itemInventory.itemPart)) {
            return mEquipedItems[itemInventory.itemPart] == itemInventory.slot;
        }
        return false;
    }

    /// <summary>
    /// Comparator for List.Sort, where a negative result puts item1 first. The worn, new and
    /// equippable checks become 1/0 flags compared in reverse; type and part then sort by ascending
    /// enum value.
    /// </summary>
    private int SortInventoryCompare(InventoryItem item1, InventoryItem item2) {
        ///1.已装备的排在最前面
        ///2.其次，排列
        ///a.new
        ///b.可以装备的
        ///d、武器>防具>配件>水晶>材料
        ///e.意识分值
        ///f.稀有度
        int item1Equipped = IsEquipped(item1) ? 1 : 0, item2Equipped = IsEquipped(item2) ? 1 : 0;
        if (item1Equipped != item2Equipped) {
            // Reversed operands put the side whose flag is 1 first: item1 worn and item2 not gives
            // 0.CompareTo(1) = -1.
            return item2Equipped.CompareTo(item1Equipped);
        }
        int item1New = item1.isNew ? 1 : 0, item2New = item2.isNew ? 1 : 0;
        if (item1New != item2New) {
            return item2New.CompareTo(item1New);
        }
        int item1CanEquip = item1.CanEquip() ? 1 : 0, item2CanEquip = item2.CanEquip() ? 1 : 0;
        if (item1CanEquip != item2CanEquip) {
            return item2CanEquip.CompareTo(item1CanEquip);
        }
        int item1itemType = (int)(item1.itemType), item2itemType = (int)(item2.itemType);
        if (item1itemType != item2itemType) {
            return item1itemType.CompareTo(item2itemType);
        }
        int item1itemPart = (int)(item1.itemPart), item2itemPart = (int)(item2.itemPart);
        if (item1itemPart != item2itemPart) {
            return item1itemPart.CompareTo(item2itemPart);
        }

        // Non-gear items count as power score 0, and higher scores sort earlier, so among equal
        // type and part any gear with a positive score comes first.
        int item1PS = 0;
        int item2PS = 0;
        if (item1.IsGear()) {
            InventoryItemGear item1Gear = (InventoryItemGear)item1;
            item1PS = item1Gear.PowerScore;
        }

        if (item2.IsGear()) {
            InventoryItemGear item2Gear = (InventoryItemGear)item2;
            item2PS = item2Gear.PowerScore;
        }

        if (item1PS != item2PS) {
            return item2PS.CompareTo(item1PS);
        }

        // Non-crystals get socket type and level 0; socket type sorts ascending, then crystal
        // level descending.
        int item1SocketType = 0, item2SocketType = 0;
        int item1CrystalLevel = 0, item2CrystalLevel = 0;

        if (item1.IsCrystal()) {
            InventoryItemCrystal item1InventoryItemCrystal = item1 as InventoryItemCrystal;
            item1SocketType = item1InventoryItemCrystal._socketType;
            item1CrystalLevel = item1InventoryItemCrystal._level;
        }

        if (item2.IsCrystal()) {
            InventoryItemCrystal item2InventoryItemCrystal = item2 as InventoryItemCrystal;
            item2SocketType = item2InventoryItemCrystal._socketType;
            item2CrystalLevel = item2InventoryItemCrystal._level;
        }


        if (item1SocketType != item2SocketType) {
            return item1SocketType.CompareTo(item2SocketType);
        }

        if (item1CrystalLevel != item2CrystalLevel) {
            return item2CrystalLevel.CompareTo(item1CrystalLevel);
        }
        

        // Reduces rarity to a flag for whichever side is strictly higher, so that side sorts
        // first. Rare levels 3 and 2 give flags 1 and 0 and a result of -1. Equal rarity gives 0
        // and sets no further order.
        int item1rareLevel = item1.rareLevel > item2.rareLevel ? 1 : 0;
        int item2rareLevel = item2.rareLevel > item1.rareLevel ? 1 : 0;
        if (item1rareLevel != item2rareLevel) {
            return item2rareLevel.CompareTo(item1rareLevel);
        }


        return 0;
    }

    /// <summary>
    /// 获取当前创建套装装备的额外属性
    /// </summary>
    /// <returns></returns>
    public Dictionary<string,float> GetCurActivatedSetGearAttrs() {
        // Counts worn pieces per set id, then adds every bonus tier whose required count is met,
        // summing values per attribute name across tiers and sets. Example: tiers at 2 and 4
        // pieces with 3 worn apply only the 2-piece bonus; with 4 worn, both are added.
        Dictionary<string, int> curSetGearTypeCountDic = new Dictionary<string, int>();
        foreach (int itemIndex in mEquipedItems.Values) {
            InventoryItemGear itemGear = GetItemWithSlot(itemIndex) as InventoryItemGear;
            if (itemGear != null && itemGear.IsSetGear) {
                if (curSetGearTypeCountDic.ContainsKey(itemGear.setGearId)) {
                    curSetGearTypeCountDic[itemGear.setGearId]++;
                } else {
                    curSetGearTypeCountDic[itemGear.setGearId] = 1;
                }
            }
        }

        Dictionary<string, float> curActivatedSetGearAttrs = new Dictionary<string, float>();
        SetGearDataList setGearDataList = EWDataManager.Instance.GetDataFromCache<SetGearDataList>("JsonData/SetGearData");
        foreach (KeyValuePair<string, int> setKV in curSetGearTypeCountDic) {
            var count = setKV.Value;
            List<SetGearData.SetGearProp> gears = setGearDataList.GetSetGearData(setKV.Key).gears;
            for (int i = 0; i < gears.Count; i++) {
                if (gears[i].count <= count) {
                    if (curActivatedSetGearAttrs.ContainsKey(gears[i].attrName)) {
                        curActivatedSetGearAttrs[gears[i].attrName] += gears[i].attrValue;
                    } else {
                        curActivatedSetGearAttrs[gears[i].attrName] = gears[i].attrValue;
                    }
                }
            }

        }

        return curActivatedSetGearAttrs;
    }

    /// <summary>
    /// 计算当前总的意识分
    /// </summary>
    /// <returns></returns>
    public int GetCurTotalPowerScore() {

        // Sums in float and truncates only the final total, so fractional weighted parts still add
        // up; three parts of 0.4 give 1, not 0.
        float totalPowerScore = 0;
        //[角色固定属性意识分析+装备产生的额外属性意识分+装备产生的基础属性]
        //[角色固定属性意识分]
        List<RoleDisplayProperty> roleDPList = PlayerAccountManager.Instance.accountInfo.curRoleInfo.RoleDisplayPropertyList;
        for (int i = 0; i < roleDPList.Count; i++) {
            if (string.IsNullOrEmpty(roleDPList[i].propertyName) == false && roleDPList[i].propertyValue > 0) {
                totalPowerScore += GetPowerScoreOfAttr(roleDPList[i].propertyName, roleDPList[i].propertyValue);
            }
        }

        //[装备额外属性意识分]
        //[装备基础属性]
        foreach (int iItemIndex in mEquipedItems.Values) {
            InventoryItemGear itemGear = GetItemWithSlot(iItemIndex) as InventoryItemGear;
            if (itemGear != null) {
                totalPowerScore += GetPowerScoreOfAttr("Defence", itemGear._baseDefence);
                totalPowerScore += GetPowerScoreOfAttr("Attack", itemGear._baseAttack);
                totalPowerScore += GetPowerScoreOfAttr("Hp", itemGear._baseHp);
                foreach (InventoryItem.InventoryItemProperty item in itemGear._propertyList) {
                    totalPowerScore += GetPowerScoreOfAttr(item.propertyName, item.propertyValue);
                }
            }
        }

        //[装备套装额外属性]
        Dictionary<string, float> curActivatedSetGearAttrs = GetCurActivatedSetGearAttrs();
        foreach (var att in curActivatedSetGearAttrs) {
            totalPowerScore += GetPowerScoreOfAttr(att.Key,att.Value);
        }

        return (int)totalPowerScore;
    }

    /// <summary>
    /// Converts an attribute amount to score through its weight in the attribute value data; an
    /// unknown name scores 0. Example: Attack 100 with weight 0.5 adds 50.
    /// </summary>
    private float GetPowerScoreOfAttr(string attrName,float attrValue) {
        ItemGearAttributesDataList attributesDataList = EWDataManager.Instance.GetDataFromCache<ItemGearAttributesDataList>("JsonData/AttributesValueData");
        ItemGearAttribute attrTemplate = attributesDataList.getGearAttr(attrName);
        if (attrTemplate != null) {
            return attrValue * attrTemplate.attrValue;
        }
        return 0;
    }

    /// <summary>
    /// Whole-number attack, defence and hp totals returned by GetCurTotalBaseAttr.
    /// </summary>
    public struct BaseAttr {
        public int attack;
        public int defence;
        public int hp;
    }

    /// <summary>
    /// Starts from the role's own attack, defence and hp, adds each worn gear's current totals,
    /// then any set bonus under the same three names. Role values and set bonuses are each
    /// truncated separately before being added, so their fractions are dropped.
    /// </summary>
    public BaseAttr GetCurTotalBaseAttr() {

        string roleAttackName = "Attack";
        string roleDefenceName = "Defence";
        string roleHpName = "Hp";

        BaseAttr attr;
        attr = new BaseAttr();
        RoleInfo curRoleInfo = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
        attr.attack = (int)curRoleInfo.GetRoleDisplayProperty(roleAttackName).propertyValue;
        attr.defence = (int)curRoleInfo.GetRoleDisplayProperty(roleDefenceName).propertyValue;
        attr.hp = (int)curRoleInfo.GetRoleDisplayProperty(roleHpName).propertyValue;

        foreach (int iItemIndex in mEquipedItems.Values) {
            InventoryItemGear itemGear = GetItemWithSlot(iItemIndex) as InventoryItemGear;
            if (itemGear == null) continue;
            attr.attack += itemGear.CurTotalAttack;
            attr.defence += itemGear.CurTotalDefence;
            attr.hp += itemGear.CurTotalHP;
        }

        Dictionary<string, float> curActivatedSetGearAttrs = GetCurActivatedSetGearAttrs();
        if (curActivatedSetGearAttrs.ContainsKey(roleAttackName)) {
            attr.attack += (int)curActivatedSetGearAttrs[roleAttackName];
        }
        if (curActivatedSetGearAttrs.ContainsKey(roleDefenceName)) {
            attr.defence += (int)curActivatedSetGearAttrs[roleDefenceName];
        }
        if (curActivatedSetGearAttrs.ContainsKey(roleHpName)) {
            attr.hp += (int)curActivatedSetGearAttrs[roleHpName];
        }



        return attr;
    }

    /// <summary>
    /// Suggests, per part, the unworn equippable gear with the highest power score, but only when
    /// it beats the gear worn on that part or the part is empty. Replacing needs a strictly higher
    /// score, so ties keep the first candidate found. The result order comes from the dictionary
    /// values, not from a ranking.
    /// </summary>
    public List<InventoryItemGear> GetBestGears() {
        Dictionary<EquipmentPartTypes, InventoryItemGear> resDict = new Dictionary<EquipmentPartTypes, InventoryItemGear>();

        List<InventoryItem> gears = GetAllItemsByType(ItemTypes.Gear);
        InventoryItemGear gear = null;
        foreach (InventoryItem item in gears) {
            if (item.CanEquip() && IsEquipped(item) == false) {
                gear = item as InventoryItemGear;
                InventoryItemGear equippedGear = GetEqiupedItem(gear.itemPart);
                if (equippedGear == null || equippedGear.PowerScore < gear.PowerScore) {
                    if (resDict.ContainsKey(gear.itemPart)) {
                        if (gear.PowerScore > resDict[gear.itemPart].PowerScore) {
                            resDict[gear.itemPart] = gear;
                        }
                    } else {
                        resDict.Add(gear.itemPart, gear);
                    }
                }
            }
        }
        List<InventoryItemGear> resList = new List<InventoryItemGear>(resDict.Values);
        return resList;
    }
}

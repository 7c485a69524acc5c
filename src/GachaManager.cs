/*
 * Loads gacha definitions and their guarantee rules from local JSON data, merges them with the
 * current role's saved draw progress, and turns server draw results into reward records for
 * display. Awake builds two static tables that map object field names to JSON keys; Reload passes
 * them to SerializableHashtable.LoadFromHashtable to build GachaGuarantee and GachaItem objects.
 * Reload also fills the currency and item display lists, so it has to run before
 * ReloadPlayerGachaInfo, GetGachaItemsListByLevel or RewritefromCgs are useful;
 * WriteDataFromRecord runs Reload and then the progress refresh in that order. Start replaces the
 * item list with an empty one, so a Reload that runs before this component's Start is discarded.
 */
#define LOGGING_LEVEL_ERROR
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GachaManager : MonoBehaviour
{
    /// <summary>
    /// Maps GachaItem field names to JSON keys; it is static, so every instance's Awake rebuilds
    /// the same shared table.
    /// </summary>
    protected static Hashtable _gachaItemTable;
    /// <summary>
    /// Maps GachaGuarantee field names to JSON keys for Reload.
    /// </summary>
    protected static Hashtable _gachaGaranteeTable;
    protected static GachaManager _instance;
    protected List<GachaItem> _gachaItems;
    protected Dictionary<string, List<GachaGuarantee>> _gachaGuaranteeDic;
    protected CurrencyDisplayDataList _currencyDisplayData;
    protected ItemDisplayDataList _itemDisplayDataList;
    public static GachaManager Instance
    {
        get
        {
            return _instance;
        }
    }
    private void Awake()
    {
        // A second instance only logs an error and still replaces the stored instance and both
        // static tables.
        if (_instance != null)
        {
            Debug.LogError("a instance already exist!");
        }
        _instance = this;
        _gachaItemTable = new Hashtable();
        _gachaItemTable.Add("_id", "Id");
        _gachaItemTable.Add("_nameID", "NameIDS");
        _gachaItemTable.Add("_descriptionID", "DescriptionIDS");
        _gachaItemTable.Add("_iconPath", "IconPath");
        _gachaItemTable.Add("_order", "Order");
        _gachaItemTable.Add("_isEnable", "IsEnable");
        _gachaItemTable.Add("_isSpecial", "IsSpecial");
        _gachaItemTable.Add("_visibleLevelMin", "VisibleLevelMin");
        _gachaItemTable.Add("_visibleLevelMax", "VisibleLevelMax");
        _gachaItemTable.Add("_hcPriceX1", "HCPrice1");
        _gachaItemTable.Add("_hcPriceX10", "HCPrice10");
        _gachaItemTable.Add("_tokenId", "TokenId");
        _gachaItemTable.Add("_tokenPriceX1", "TokenPrice1");
        _gachaItemTable.Add("_tokenPriceX10", "TokenPrice10");
        _gachaItemTable.Add("_freeDrawMax", "FreeDrawMax");
        _gachaItemTable.Add("_freeDrawInterval", "FreeDrawInterval");
        _gachaItemTable.Add("_scPriceX1", "SCPrice1");
        _gachaItemTable.Add("_scPriceX10", "SCPrice10");
        // _groupsList maps to a nested table rather than to a key string; that nested table is the
        // mapping used for each element of the group list.
        Hashtable groupHashtable = new Hashtable();
        groupHashtable.Add("class", "chaseitem_list");
        groupHashtable.Add("_itemID", "item");
        groupHashtable.Add("_charactor", "class");
        _gachaItemTable.Add("_groupsList", groupHashtable);

        _gachaGaranteeTable = new Hashtable();
        _gachaGaranteeTable.Add("_id", "Id");
        _gachaGaranteeTable.Add("_gachaItemID", "GachaId");
        _gachaGaranteeTable.Add("_round", "Round");
        _gachaGaranteeTable.Add("_interval", "Interval");
        _gachaGaranteeTable.Add("_rewardOnce", "RewardOnce");
        _gachaGaranteeTable.Add("_hitGroupID", "HitGroup");
        _gachaGaranteeTable.Add("_hitItemID", "HitItem");
        _gachaGaranteeTable.Add("_hitItems", "items");
    }

    private void Start()
    {
        _gachaItems = new List<GachaItem>();
    }

    /// <summary>
    /// Keeps enabled items whose visible range includes the level at both ends, then sorts them by
    /// _order ascending. For example, an item with min 5 and max 10 is shown at level 10 but not at
    /// 11. List.Sort is not stable, so items with equal _order may come back in either order.
    /// </summary>
    public List<GachaItem> GetGachaItemsListByLevel(int playerLevel)
    {
        List<GachaItem> gList = new List<GachaItem>();
        foreach (GachaItem gItem in _gachaItems)
        {
            if (gItem._visibleLevelMin <= playerLevel && gItem._visibleLevelMax >= playerLevel && gItem._isEnable)
            {
                gList.Add(gItem);
            }
        }
        gList.Sort(delegate(GachaItem x, GachaItem y) { return x._order.CompareTo(y._order); });
        return gList;
    }

    public void WriteDataFromRecord()
    {
        Reload();
        ReloadPlayerGachaInfo();
    }

    /// <summary>
    /// Copies per-item progress from the current role's gacha info, keyed by item id; items with no
    /// entry keep their current values, and a null dictionary leaves every item unchanged.
    /// </summary>
    public void ReloadPlayerGachaInfo()
    {
        Dictionary<string, RoleInfo.CDAndCount> gacha = PlayerAccountManager.Instance.accountInfo.curRoleInfo._gachaInfo;
        if (gacha == null)
        {
            return;
        }
        foreach (GachaItem item in _gachaItems)
        {
            if (gacha.ContainsKey(item._id))
            {
                item._alreadyFreeDrawCount = gacha[item._id]._countsCanPlay;
                item._lastDrawTime = gacha[item._id]._lastDoTime;
                // The played count is reduced to a position inside the guarantee cycle; for
                // example, 23 plays with a cycle of 10 gives round 3.
                item._curRound = gacha[item._id]._countsAlreadyPlay % item.GetMaxRoundCycle();
                var newTotal = gacha[item._id]._totalCount;
                item._totalCount = newTotal;
            }
        }
    }

    /// <summary>
    /// Rewritefroms the cgs.
    /// </summary>
    /// <param name="payload">Payload.</param>
    public List<ItemReward> RewritefromCgs(string payload)
    {
        // Builds one ItemReward per entry of the payload's "gacha_items" array, filling display
        // data from the lists loaded by Reload, then applies the same result to the role and
        // refreshes local progress so counts include this draw.
        List<ItemReward> itemRewards = new List<ItemReward>();
        Hashtable cgsResult = SydanoUtils.GetReturnData(payload);
        ArrayList arr = cgsResult["gacha_items"] as ArrayList;
        foreach (Hashtable table in arr)
        {
            ItemReward rw = new ItemReward();
            rw._itemID = table["item_id"] as string;
            rw._itemCount = int.Parse(table["count"].ToString());
            // "item_pos" is optional; without it the slot index keeps ItemReward's default.
            if (table["item_pos"] != null)
            {
                rw._itemSlotIndex = int.Parse(table["item_pos"].ToString());
            }
            // Only the presence of the "currency" key matters here, not its value. Currency
            // rewards take icon and type from currency data and get an empty name id; other
            // rewards also take name and rarity from item data.
            if (table["currency"] != null)
            {
                CurrencyData cData = _currencyDisplayData.GetCurrencyData(rw._itemID);
                rw._iconPath = cData._icon;
                rw._nameID = string.Empty;
                rw._itemType = cData._type;
            }
            else
            {
                ItemDisplayData itemDisplayData = _itemDisplayDataList.GetItemDisplayData(rw._itemID);
                rw._iconPath = itemDisplayData.GetIconPath();
                rw._nameID = itemDisplayData.nameId;
                rw._rareLvl = itemDisplayData.itemRareLevel;
                rw._itemType = itemDisplayData.itemType;
            }
            // As with "currency", the flag is set whenever the key exists, whatever its value.
            rw._isReward = (table["is_reward"] != null);
            itemRewards.Add(rw);
        }

        // The role is updated first and the progress refresh comes last, so ReloadPlayerGachaInfo
        // reads role data after both parses have applied this result.
        PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(cgsResult);
        PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForGacha(cgsResult);
        ReloadPlayerGachaInfo();
        return itemRewards;
    }

    public void Reload()
    {
        _currencyDisplayData = EWDataManager.Instance.GetDataFromCache<CurrencyDisplayDataList>("JsonData/CurrencyData");
        _itemDisplayDataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        // The guarantee dictionary is rebuilt on every call, so guarantees from an earlier Reload
        // do not pile up.
        _gachaGuaranteeDic = new Dictionary<string, List<GachaGuarantee>>();
        Hashtable gachaTable = SydanoJson.jsonDecode((EWDataManager.Instance.LoadDataFromLocal("JsonData/GachaGuaranteeData") as TextAsset).text) as Hashtable;
        Hashtable gachaGroupTable = SydanoJson.jsonDecode((EWDataManager.Instance.LoadDataFromLocal("JsonData/GachaGroupData") as TextAsset).text) as Hashtable;
        foreach (DictionaryEntry item in gachaTable)
        {
            GachaGuarantee newGachaGuarantee = SerializableHashtable.LoadFromHashtable(item.Value as Hashtable, _gachaGaranteeTable, typeof(GachaGuarantee)) as GachaGuarantee;
            // Group quality is copied only when the guarantee names a group, that group exists and
            // it has "GroupQuality". The value is parsed as a double and truncated, so both 3 and
            // 3.0 give 3.
            if (!string.IsNullOrEmpty(newGachaGuarantee._hitGroupID) && gachaGroupTable.ContainsKey(newGachaGuarantee._hitGroupID))
            {
                Hashtable gachaGroup = gachaGroupTable[newGachaGuarantee._hitGroupID] as Hashtable;
                if (gachaGroup != null && gachaGroup.ContainsKey("GroupQuality"))
                {
                    newGachaGuarantee._hitGroupQuality = (int)double.Parse(gachaGroup["GroupQuality"].ToString());
                }
            }
            // The first listed hit item whose class matches the current role type overrides the
            // HitItem value; if none matches, the loaded HitItem stays. The result therefore
            // depends on the role active when Reload runs.
            if (newGachaGuarantee._hitItems != null && newGachaGuarantee._hitItems.Length > 0)
            {
                foreach (string hitItemId in newGachaGuarantee._hitItems)
                {
                    ItemDisplayData itemData = _itemDisplayDataList.GetItemDisplayData(hitItemId);
                    if (RoleInfo.DoesClassMatch(itemData.itemClass, PlayerAccountManager.Instance.accountInfo.curRoleType))
                    {
                        newGachaGuarantee._hitItemID = hitItemId;
                        break;
                    }
                }
            }

            // Guarantees are grouped by the gacha item they belong to, creating the list on first
            // use.
            if (!_gachaGuaranteeDic.ContainsKey(newGachaGuarantee._gachaItemID))
            {
                _gachaGuaranteeDic.Add(newGachaGuarantee._gachaItemID, new List<GachaGuarantee>());
            }
            _gachaGuaranteeDic[newGachaGuarantee._gachaItemID].Add(newGachaGuarantee);
        }
        //then sort it
        foreach (KeyValuePair<string, List<GachaGuarantee>> kp in _gachaGuaranteeDic)
        {
            // Each list is sorted by round ascending; the comparer subtracts, so rounds 10 and 3
            // give a positive result and 3 comes first.
            kp.Value.Sort(delegate(GachaGuarantee si1, GachaGuarantee si2) { return si1._round - si2._round; });
        }


        _gachaItems = new List<GachaItem>();
        gachaTable = SydanoJson.jsonDecode((EWDataManager.Instance.LoadDataFromLocal("JsonData/GachaItemData") as TextAsset).text) as Hashtable;
        foreach (DictionaryEntry item in gachaTable)
        {
            GachaItem gItem = SerializableHashtable.LoadFromHashtable(item.Value as Hashtable, _gachaItemTable, typeof(GachaItem)) as GachaItem;
            // The item id comes from the JSON object key, overwriting any value the "Id" mapping
            // loaded.
            gItem._id = item.Key as string;
            foreach (ItemReward reward in gItem._groupsList)
            {
                reward.UpdateInfo();
            }
            _gachaItems.Add(gItem);

            // Items without guarantee rules still get UpdateGuarantees, called with null.
            if (_gachaGuaranteeDic.ContainsKey(gItem._id))
            {
                List<GachaGuarantee> gList = _gachaGuaranteeDic[gItem._id];
                gItem.UpdateGuarantees(gList);
            }
            else
            {
                gItem.UpdateGuarantees(null);
            }
        }
    }
}

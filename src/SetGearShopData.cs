/*
 * Describes shop entries for gear sets, each with visibility and rarity settings, per-item prices
 * and per-role cover images, and loads them from JSON into a dictionary keyed by the entry's JSON
 * key. ParseOne walks every key of an entry and fills only the fields it recognises. At runtime
 * GetCurCoverPage and GetCurRoleTypedGearSets read the current role from the player account. The
 * first picks a cover image; the second filters the priced items to those whose item class is All
 * or matches that role. Both loaders replace entries with the same key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SetGearShopData
{
    public string SetGearShopId;      //对应策划表格ShopId
    public string AttribSetGearId;    //对应策划表格SetAttribId
    public int IsVisible; //对应策划表格IsVisible，
    public int VisibleLevel;   //对应策划表格VisibleLevel，可见角色等级
    public int RareLevel;   //对应策划表格RareLevel
    public string ShardTypeId; //对应策划表格ShardType
    
    public string nameId;
    public string descNameId;
    public bool isEvent;
    #region 不同职业不同的价格和封面图片
    /// <summary>
    /// Maps gear set item ids to prices; its keys are the candidates GetCurRoleTypedGearSets
    /// filters.
    /// </summary>
    public Dictionary<string, int> AllGearSetPrices = new Dictionary<string, int>();
    /// <summary>
    /// Filled only from the four CoverImage keys; a role with no such key has no entry.
    /// </summary>
    public Dictionary<EW_CONST.ROLETYPE, string> CoverPages = new Dictionary<EW_CONST.ROLETYPE, string>();
    #endregion
    /// <summary>
    /// Fixed fallback covers used while the current role is below VisibleLevel; only assassin, mage
    /// and warrior have one.
    /// </summary>
    private static string Assian0Cover = "Assets/UI/Simple/SetGearCover/Assassin_set0.png";
    private static string Mage0Cover = "Assets/UI/Simple/SetGearCover/Mage_set0.png";
    private static string WarriorCover = "Assets/UI/Simple/SetGearCover/Warrior_set0.png";
    public string GetCurCoverPage() {
        RoleInfo ri = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
        // At or above VisibleLevel the role's cover from the JSON is used if present; below it a
        // fixed set-0 image is chosen by role. For example, with VisibleLevel 10 a level-5 warrior
        // gets WarriorCover, while a level-12 warrior gets the CoverImageWarrior value.
        if(ri.level >= this.VisibleLevel) {
            if(CoverPages.ContainsKey(ri.roleType)) {
                return CoverPages[ri.roleType];
            }
        } else {
            if(ri.roleType == EW_CONST.ROLETYPE.ASSASSIN) {
                return SetGearShopData.Assian0Cover;
            } else if(ri.roleType == EW_CONST.ROLETYPE.WARRIOR) {
                return SetGearShopData.WarriorCover;
            } else if(ri.roleType == EW_CONST.ROLETYPE.MAGE) {
                return SetGearShopData.Mage0Cover;
            }
        }
        
        // Reached when the role has no configured cover at or above VisibleLevel, or is below it
        // with a role other than the three handled.
        return string.Empty;
    }
    
    public List<string> GetCurRoleTypedGearSets() {
        RoleInfo ri = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
        // The role goes from enum to string here and from string to item class below, so the match
        // depends on both conversions agreeing.
        string typeStr = RoleInfo.ConvertRoleTypeFromEnumToStr(ri.roleType);
        // The cache key combines the three item JSON sources; every priced id must exist in that
        // list, because gd is dereferenced directly.
        ItemDisplayDataList idList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        List<string> _onSale = new List<string>();
        foreach (string gearSetId in AllGearSetPrices.Keys)
        {
            ItemDisplayData gd = idList.GetItemDisplayData(gearSetId);
            // Items of class All are always offered, others only when their class matches the
            // current role; the result follows the price dictionary's enumeration order.
            if(gd.itemClass == RoleInfo.ItemClass.All) {
                _onSale.Add(gearSetId);
            } else if(gd.itemClass == RoleInfo.GetItemClassFromString(typeStr)) {
                _onSale.Add(gearSetId);
            }
        }
        return _onSale;
    }
}

public class SetGearShopDataList : DataObject
{
    /// <summary>
    /// Keyed by the top-level JSON key, not by the ShopId field inside the entry.
    /// </summary>
    public Dictionary<string, SetGearShopData> shopDataList = new Dictionary<string, SetGearShopData>();

    public SetGearShopDataList()
    {        
    }
    
    public SetGearShopData GetGearShopData(string sid) {
        if(shopDataList.ContainsKey(sid)) {
            return shopDataList[sid];
        }
        
        return null;
    }
    
    #region from file
    public override void LoadBasicData(object normalData)
    {
        TextAsset t = normalData as TextAsset;
        Hashtable hash = SydanoJson.jsonDecode(t.text) as Hashtable;
        foreach(DictionaryEntry de in hash) {
            string key = de.Key.ToString();
            // A later load with the same key replaces the earlier entry whole.
            shopDataList[key] = ParseOne(de);
        }
    }
    #endregion
    
    #region from mod
    public override void AppendData(object normalData)
    {
        LoadBasicData(normalData);
    }
    
    public override void LoadModData()
    {
        Hashtable normalHash = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
        string jsonName = "SetGearShopData";
        
        if (normalHash == null || !normalHash.ContainsKey(jsonName))
            return;
        
        Hashtable dataList = normalHash[jsonName] as Hashtable;
        
        // A section that is present but isn't an object is skipped as well.
        if(dataList == null)
            return;
        
        foreach(DictionaryEntry de in dataList) {
            string key = de.Key.ToString();
            shopDataList[key] = ParseOne(de);
        }
    }
    #endregion
    
    private SetGearShopData ParseOne(DictionaryEntry de) {
        SetGearShopData sdata = new SetGearShopData();
        
        Hashtable hash = de.Value as Hashtable;
        foreach(string key in hash.Keys) {
            // Key names are matched case-sensitively, and unrecognised keys are ignored.
            if(key == "ShopId") {
                sdata.SetGearShopId = hash[key].ToString();
            } else if(key == "SetAttribId") {
                sdata.AttribSetGearId = hash[key].ToString();
            } else if(key == "RareLevel") {
                // Numeric fields go through ToString and double.Parse and are then truncated, so
                // 2.9 becomes 2 and numbers written as strings are accepted.
                sdata.RareLevel = (int)(double.Parse(hash[key].ToString()));
            } else if(key == "VisibleLevel") {
                sdata.VisibleLevel = (int)(double.Parse(hash[key].ToString()));
            } else if(key == "IsVisible") {
                sdata.IsVisible = (int)(double.Parse(hash[key].ToString()));
            } else if(key == "ShardType") {
                sdata.ShardTypeId = hash[key].ToString();
            }
            
            else if(key == "CoverImageAssassin") {
                sdata.CoverPages[EW_CONST.ROLETYPE.ASSASSIN] = hash[key].ToString();
            } else if(key == "CoverImagePaladin") {
                sdata.CoverPages[EW_CONST.ROLETYPE.PALADIN] = hash[key].ToString();
            } else if(key == "CoverImageMage") {
                sdata.CoverPages[EW_CONST.ROLETYPE.MAGE] = hash[key].ToString();
            } else if(key == "CoverImageWarrior") {
                sdata.CoverPages[EW_CONST.ROLETYPE.WARRIOR] = hash[key].ToString();
            }
            
            else if(key == "gearsets") {
                Hashtable gearSets = hash[key] as Hashtable;
                Dictionary<string, int> prices = sdata.AllGearSetPrices;
                // Each gearsets entry maps an item id to its price; an empty or non-object value
                // leaves the prices empty.
                if(gearSets != null && gearSets.Keys.Count > 0) {
                    foreach(string gsKey in gearSets.Keys) {
                        prices[gsKey] = (int)(double.Parse(gearSets[gsKey].ToString()));
                    }
                }
            }
            else if(key == "NameId") {
                sdata.nameId = hash[key].ToString();
            }
            else if(key == "DescriptIDS") {
                sdata.descNameId = hash[key].ToString();
            }
            else if(key == "IsEvent") {
                // The value is truncated before the comparison with 1, so 1 and 1.9 both give true
                // while 0 and 2 give false.
                sdata.isEvent = (int)(double.Parse(hash[key].ToString())) == 1;
            }
        }
        return sdata;
    }
}

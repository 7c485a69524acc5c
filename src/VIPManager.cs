/*
 * Builds and serves VIP level data from the cached JsonData/VIPData table. LoadItems splits off
 * level 0 as the base item. For each higher level it lists the benefits that differ from the level
 * below, reading VIPItem fields by name through reflection. The getters combine the loaded levels
 * with the player's vip and totalIAP values from PlayerAccountManager. Each GetVIPItems call
 * checks the dirty flag and reloads when it is set.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public class VIPManager : Singleton<VIPManager>
{
    private struct BenefitConfig
    {
        public string iconPath;
        public string descIds;
        public BenefitConfig(string iconPath, string descIds)
        {
            this.iconPath = iconPath;
            this.descIds = descIds;
        }
    }

    private VIPItem initItem;

    private SortedDictionary<int, VIPItem> vipItems;

    /// <summary>
    /// Only these fields, in this order, are checked when benefit lists are built.
    /// </summary>
    static string[] benefitAttributes;
    static Dictionary<string, BenefitConfig> attrToConfigMap;

    static Comparison<VIPItem.Benefit> vx = null;

    public VIPManager()
    {
    }

    static VIPManager()
    {
        benefitAttributes = new string[]{ 
			"_maxInventory","_maxFriends","_maxBuyEnergy",
			"_maxBuySC", 
			"_dailyExp", "_dailySC", "_dailyMaterial", 
			"_starStone", 
			"_unlockAutoCombat", 
			"_unlockRandomRefresh",
        };
        // The map also has entries for _maxBuyBP, _dailyScroll and _dailyRune; these are absent
        // from benefitAttributes, so they never produce a benefit.
        Dictionary<string, VIPManager.BenefitConfig> dictionary = new Dictionary<string, VIPManager.BenefitConfig>();
        dictionary.Add("_maxInventory", new VIPManager.BenefitConfig(string.Empty, "IDS_VIP_MAX_INVENTORY"));
        dictionary.Add("_maxFriends", new VIPManager.BenefitConfig(string.Empty, "IDS_VIP_MAX_FRIEND"));
        dictionary.Add("_maxBuyEnergy", new VIPManager.BenefitConfig(string.Empty, "IDS_VIP_MAX_ENERGY"));
        dictionary.Add("_maxBuySC", new VIPManager.BenefitConfig(string.Empty, "IDS_VIP_MAX_SC"));
        dictionary.Add("_maxBuyBP", new VIPManager.BenefitConfig(string.Empty, "IDS_VIP_MAX_BP"));
        dictionary.Add("_dailyExp", new VIPManager.BenefitConfig(string.Empty, "IDS_VIP_DAILY_EXP"));
        dictionary.Add("_dailySC", new VIPManager.BenefitConfig(string.Empty, "IDS_VIP_DAILY_SC"));
        dictionary.Add("_dailyMaterial", new VIPManager.BenefitConfig(string.Empty, "IDS_VIP_DAILY_MATERIAL"));
        dictionary.Add("_dailyScroll", new VIPManager.BenefitConfig(string.Empty, "IDS_VIP_DAILY_SCROLL"));
        dictionary.Add("_dailyRune", new VIPManager.BenefitConfig(string.Empty, "IDS_VIP_DAILY_RUNE"));
        dictionary.Add("_starStone", new VIPManager.BenefitConfig(string.Empty, "IDS_VIP_STARSTONE"));
        dictionary.Add("_unlockAutoCombat", new VIPManager.BenefitConfig(string.Empty, "IDS_VIP_AUTOCOMBAT"));
        dictionary.Add("_unlockRandomRefresh", new VIPManager.BenefitConfig(string.Empty, "IDS_VIP_REFRESHRANDOM"));
        attrToConfigMap = dictionary;
    }

    public SortedDictionary<int, VIPItem> GetVIPItems(){
        LoadItems ();
        return vipItems;
    }

    /// <summary>
    /// The level 0 row becomes initItem and is removed, so vipItems holds only levels above 0 and
    /// its Count is the number of such rows.
    /// </summary>
    void LoadItems ()
    {
        if (vipItems == null || vipItems.Count == 0 || VIPDataList.isDataDirty) {
            vipItems = EWDataManager.Instance.GetDataFromCache<VIPDataList>("JsonData/VIPData").GetItems();
            if (vipItems.ContainsKey(0)) {
                initItem = vipItems[0];
                vipItems.Remove(0);
            }

            foreach (var item in vipItems)
            {
                AddBenefits(item.Value);
            }

            VIPDataList.isDataDirty = false;
        }
    }

    /// <summary>
    /// Lists only benefits whose value differs from the level below; hasUnchangedBenefit records
    /// whether any nonzero or true benefit carried over unchanged. The sort puts newly unlocked
    /// benefits first, then orders each group by VIPItem.GetAttrOrder.
    /// </summary>
    void AddBenefits (VIPItem item)
    {

		System.Comparison<VIPItem.Benefit> tmpcom = delegate(VIPItem.Benefit x, VIPItem.Benefit y) {
            if (x.isNew != y.isNew) {
                return x.isNew ? -1 : 1;
            }
            else if (x.isNew && y.isNew) {
                return x.order.CompareTo(y.order);
            }
            
            return x.order.CompareTo(y.order);
        };

        List<VIPItem.Benefit> list = new List<VIPItem.Benefit>();
        bool hasUnchangedBenefit = false;

        string[] array = benefitAttributes;
        for (int index = 0; index != array.Length; ++index)
        {
            string str = array[index];
            VIPItem.Benefit benefit = GetBenefit(item, str);
            if (benefit != null)
            {
                if (benefit.changed)
                {
                    list.Add(benefit);
                }
                else
                {
                    hasUnchangedBenefit = true;
                }
            }
        }

		list.Sort(tmpcom);

        item._benefits = list;
        item.hasUnchangedBenefit = hasUnchangedBenefit;
    }

    /// <summary>
    /// Zero ints and false bools count as no benefit and return null. An int fills its value into
    /// the localized description as {0}. A bool uses the description as is and is highlighted.
    /// </summary>
    VIPItem.Benefit GetBenefit(VIPItem item, string attrName)
    {
        if (!attrToConfigMap.ContainsKey(attrName))
            return null;

        FieldInfo fieldInfo = typeof(VIPItem).GetField(attrName);
        if(fieldInfo.FieldType == typeof(int))
        {
            int value = (int)(fieldInfo.GetValue(item));
            if (value == 0)
                return null;

            VIPItem.Benefit benefit = new VIPItem.Benefit();
            benefit.name = attrName;
            benefit.changed = Changed(item, attrName);
            benefit.isNew = IsNew(item, attrName);
            benefit.iconPath = attrToConfigMap[attrName].iconPath;
            benefit.order = VIPItem.GetAttrOrder(attrName);
            benefit.desc = string.Format(Localization.instance.Get(attrToConfigMap[attrName].descIds), value);
            benefit.highlight = false;
            return benefit;
        }
        else if(fieldInfo.FieldType == typeof(bool))
        {
            bool b = (bool)fieldInfo.GetValue(item);
            if(!b)
                return null;

            VIPItem.Benefit benefit = new VIPItem.Benefit();
            benefit.name = attrName;
            benefit.changed = Changed(item, attrName);
            benefit.isNew = IsNew(item, attrName);
            benefit.iconPath = attrToConfigMap[attrName].iconPath;
            benefit.order = VIPItem.GetAttrOrder(attrName);
            benefit.desc = Localization.instance.Get(attrToConfigMap[attrName].descIds);
            benefit.highlight = true;
            return benefit;
        }

        return null;
    }

    /// <summary>
    /// Compares against the level one below, or against initItem when that level is missing (e.g.
    /// for level 1, since level 0 was moved out). Boxed values are compared with Equals, so 5
    /// against 5 is unchanged.
    /// </summary>
    bool Changed(VIPItem item, string attrName)
    {
        bool noLevelBelow = !vipItems.ContainsKey(item._level - 1);
        VIPItem vipItem = noLevelBelow ? initItem : vipItems[item._level - 1];
        if (vipItem == null)
            return false;

        FieldInfo fieldInfo = typeof(VIPItem).GetField(attrName);
        return !fieldInfo.GetValue(vipItem).Equals(fieldInfo.GetValue(item));
    }

    /// <summary>
    /// A benefit is new when the level below had none: an int going from 0 to above 0, or a bool
    /// going from false to true. E.g. _maxFriends at 0 on level 2 and 10 on level 3 is new at level
    /// 3.
    /// </summary>
    bool IsNew(VIPItem item, string attrName)
    {
        bool isNew = true;
        bool noLevelBelow = !vipItems.ContainsKey(item._level - 1);
        VIPItem vipItem = noLevelBelow ? initItem : vipItems[item._level - 1];
        if (vipItem == null)
            return false;

        FieldInfo fieldInfo = typeof(VIPItem).GetField(attrName);
        if(fieldInfo.FieldType == typeof(int))
        {
            return (int)fieldInfo.GetValue(vipItem) == 0 && (int)fieldInfo.GetValue(item) > 0;
        }
        else if (fieldInfo.FieldType == typeof(bool))
        {
            return !((bool)fieldInfo.GetValue(vipItem)) && (bool)fieldInfo.GetValue(item) == isNew;
        }
        else
        {
            return !fieldInfo.GetValue(vipItem).Equals(fieldInfo.GetValue(item));
        }
    }

    public int GetVipLevel(){
        return PlayerAccountManager.Instance.accountInfo.vip;
    }

    /// <summary>
    /// Clamped to the level count: with 10 levels, VIP 4 gives 5 and VIP 10 gives 10.
    /// </summary>
    public int GetNextVipLevel ()
    {
        int maxLevel = GetMaxLevel ();
        int level = PlayerAccountManager.Instance.accountInfo.vip + 1;
        return level > maxLevel ? maxLevel : level;
    }

    public int GetMaxLevel ()
    {
        return GetVIPItems ().Count;
    }
     
    /// <summary>
    /// The next level's _hcCost minus totalIAP, e.g. cost 500 and totalIAP 320 give 180. At the top
    /// level the next level is the current one.
    /// </summary>
    public int GetCurrentVipSurplus ()
    {
        VIPItem item = GetVIPItems ()[GetNextVipLevel ()];
        return item._hcCost - PlayerAccountManager.Instance.accountInfo.totalIAP;
    }

	/// <summary>
	/// 返回一个0～1的值
	/// </summary>
	/// <returns>The current vip percentage.</returns>
    public float GetCurrentVipPercentage ()
    {
        VIPItem item = GetVIPItems ()[GetNextVipLevel()];

		// 320 of 500 gives 0.64; nothing here clamps the ratio.
		return (float)PlayerAccountManager.Instance.accountInfo.totalIAP / (float)item._hcCost;
    }

    /// <summary>
    /// VIP 0 maps to initItem, since level 0 is no longer a key in vipItems.
    /// </summary>
    public VIPItem GetCurrentItem ()
    {
        int level = GetVipLevel ();
        return level == 0 ? initItem : GetVIPItems () [level];
    }

    /// <summary>
    /// Returns 0 when the base item already unlocks it, else the lowest level that does, scanning
    /// keys in ascending order; 999 means no level unlocks it.
    /// </summary>
    public int GetAutoCombatUnlockLevel ()
    {
        LoadItems ();
        if (initItem._unlockAutoCombat)
            return 0;

        SortedDictionary<int, VIPItem> dict = GetVIPItems ();
        foreach (int k in dict.Keys) {
            if (dict[k]._unlockAutoCombat)
                return k;
        }

        return 999;
    }

    /// <summary>
    /// 返回下个可以提升背包格数的VIP等级
    /// 若当前等级已经为提升背包格数的最大等级，返回-1
    /// </summary>
    /// <returns>The level.</returns>
    public int GetNextBagSizeIncreaseLevel ()
    {
        // Reloads only when nothing is loaded; the dirty flag alone does not trigger a reload
        // here.
        if (vipItems == null || vipItems.Count == 0) {
            LoadItems();
        }

        int nowLevel = PlayerAccountManager.Instance.accountInfo.vip;
        int nowMaxInventory = nowLevel == 0 || !vipItems.ContainsKey(nowLevel) ? initItem._maxInventory : vipItems[nowLevel]._maxInventory;

        int lv = nowLevel;
        int result = -1;
        // Walks up from the current level until a level raises _maxInventory above the current
        // value or a level number is missing. E.g. at VIP 2 with 100 slots, levels 3 (100) and 4
        // (120) give 4.
        while(true)
        {
            ++lv;
            if(! vipItems.ContainsKey(lv))
                break;

            if(vipItems[lv]._maxInventory > nowMaxInventory)
            {
                result = lv;
                break;
            }
        }

        return result;
    }
}

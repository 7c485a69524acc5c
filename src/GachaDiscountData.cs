/*
 * Describes discounted gacha prices tied to a live op and loads them from JSON into a table keyed
 * by entry id. LoadBasicData parses a text asset. AppendData reparses, and any entry whose key
 * already exists is replaced. LoadModData reads the GachaDiscountData section of the current mod
 * JSON and overwrites by key in the same way. GetGachaDiscountDataByLiveOpId then collects every
 * entry for one live op.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GachaDiscountData
{
    /// <summary>
    /// DiscountType text must spell a member exactly, so only "daily" parses; any other text makes
    /// Enum.Parse throw.
    /// </summary>
    public enum DiscountTypes
    {
        daily,
    }
	
	public string _id;
    public string _liveOpId;
	public string _gachaId;
    public DiscountTypes _discountType;
    
    /// <summary>
    /// Price fields not present in the JSON stay 0.
    /// </summary>
    public int _discountHCPrice1;
    public int _discountHCPrice10;
    
    public int _discountTokenPrice1;
    public int _discountTokenPrice10;
    
    public int _discountSCPrice1;
    public int _discountSCPrice10;

    public string _promtionTextKey;
}

public class GachaDiscountDataObject : DataObject
{
    private Hashtable _dataList = new Hashtable();
	
	public GachaDiscountDataObject()
	{
		
	}
    
    #region DataObject
	public override void LoadBasicData(object normalData)
	{
        TextAsset textAsset = normalData as TextAsset;
        Hashtable table = SydanoJson.jsonDecode(textAsset.text) as Hashtable;
        foreach (string key in table.Keys)
        {
            Hashtable rewardTable = table[key] as Hashtable;
            GachaDiscountData newData = new GachaDiscountData();
            // The id comes from the JSON key, not from a field inside the entry.
            newData._id = key;
            newData._liveOpId = rewardTable["LiveOpId"].ToString();
            newData._gachaId = rewardTable["GachaId"].ToString();
            // Parsing is case-sensitive, so "Daily" would throw.
            newData._discountType = (GachaDiscountData.DiscountTypes)Enum.Parse(typeof(GachaDiscountData.DiscountTypes), rewardTable["DiscountType"].ToString());
            if (rewardTable.ContainsKey("DiscountHCPrice1"))
            {
                // The double is truncated toward zero, so 99.9 becomes 99.
                newData._discountHCPrice1 = (int)((double)rewardTable["DiscountHCPrice1"]);
            }
            if (rewardTable.ContainsKey("DiscountHCPrice10"))
            {
                newData._discountHCPrice10 = (int)((double)rewardTable["DiscountHCPrice10"]);
            }
            if (rewardTable.ContainsKey("DiscountTokenPrice1"))
            {
                newData._discountTokenPrice1 = (int)((double)rewardTable["DiscountTokenPrice1"]);
            }
            if (rewardTable.ContainsKey("DiscountTokenPrice10"))
            {
                newData._discountTokenPrice10 = (int)((double)rewardTable["DiscountTokenPrice10"]);
            }
            if (rewardTable.ContainsKey("DiscountSCPrice1"))
            {
                newData._discountSCPrice1 = (int)((double)rewardTable["DiscountSCPrice1"]);
            }
            if (rewardTable.ContainsKey("DiscountSCPrice10"))
            {
                newData._discountSCPrice10 = (int)((double)rewardTable["DiscountSCPrice10"]);
            }
            // PromtionText is required; if it is missing, ToString on the null value throws.
            newData._promtionTextKey = rewardTable["PromtionText"].ToString();
            _dataList[key] = newData;
        }
	}
	
	public override void AppendData(object normalData)
	{
        LoadBasicData(normalData);
	}

    public override void LoadModData()
    {
        Hashtable root = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
        // A missing mod JSON or a missing section leaves the loaded data untouched.
        if (root == null || !root.ContainsKey("GachaDiscountData"))
        {
            return;
        }
        Hashtable table = root["GachaDiscountData"] as Hashtable;
        foreach (string key in table.Keys)
        {
            Hashtable rewardTable = table[key] as Hashtable;
            GachaDiscountData newData = new GachaDiscountData();
            newData._id = key;
            newData._liveOpId = rewardTable["LiveOpId"].ToString();
            newData._gachaId = rewardTable["GachaId"].ToString();
            newData._discountType = (GachaDiscountData.DiscountTypes)Enum.Parse(typeof(GachaDiscountData.DiscountTypes), rewardTable["DiscountType"].ToString());
            if (rewardTable.ContainsKey("DiscountHCPrice1"))
            {
                newData._discountHCPrice1 = (int)((double)rewardTable["DiscountHCPrice1"]);
            }
            if (rewardTable.ContainsKey("DiscountHCPrice10"))
            {
                newData._discountHCPrice10 = (int)((double)rewardTable["DiscountHCPrice10"]);
            }
            if (rewardTable.ContainsKey("DiscountTokenPrice1"))
            {
                newData._discountTokenPrice1 = (int)((double)rewardTable["DiscountTokenPrice1"]);
            }
            if (rewardTable.ContainsKey("DiscountTokenPrice10"))
            {
                newData._discountTokenPrice10 = (int)((double)rewardTable["DiscountTokenPrice10"]);
            }
            if (rewardTable.ContainsKey("DiscountSCPrice1"))
            {
                newData._discountSCPrice1 = (int)((double)rewardTable["DiscountSCPrice1"]);
            }
            if (rewardTable.ContainsKey("DiscountSCPrice10"))
            {
                newData._discountSCPrice10 = (int)((double)rewardTable["DiscountSCPrice10"]);
            }
            newData._promtionTextKey = rewardTable["PromtionText"].ToString();
            // A mod entry whose key already exists in the table replaces the base entry.
            _dataList[key] = newData;
        }
    }
    #endregion

    public List<GachaDiscountData> GetGachaDiscountDataByLiveOpId(string liveOpId)
    {
        List<GachaDiscountData> result = new List<GachaDiscountData>();
        // Iterates the whole table; returns an empty list when the live op has no discounts.
        foreach(DictionaryEntry de in _dataList)
        {
            GachaDiscountData data = de.Value as GachaDiscountData;
            if(data._liveOpId.Equals(liveOpId))
            {
                result.Add(data);
            }
        }
        return result;
    }
}

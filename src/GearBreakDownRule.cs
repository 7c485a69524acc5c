/*
 * Loads breakdown rules into rulesMap by rule id; each rule is a list of possible item drops with
 * a rate and a count range. Callers can fetch a rule and its guaranteed drop. Base data, appended
 * data and the BreakDownRuleData section of the mod JSON all go through Parse, and each parsed
 * rule replaces any rule with the same id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GearBreakDownRule
{
    public string id;
    public List<Item> items;

	/// <summary>
	/// Scans in list order, so with rates 0.5, 1.0 and 1.2 it returns the second item. Returns null
	/// when no rate reaches 1.
	/// </summary>
	public Item GetGuaranteedItem(){
        ///rate is >= 1f -> is a guaranteed reward
        for (int i = 0; i < items.Count; i++){
            if(items[i].rate >= 1.0f){
                return items[i];
            }
        }
        return null;
    }

    public class Item
    {
        public string itemId;
        public float rate;
        public int minCount;
        public int maxCount;
    }
}

public class GearBreakDownRuleList: DataObject
{
    Dictionary<string, GearBreakDownRule> rulesMap = new Dictionary<string, GearBreakDownRule>();
    /// <summary>
    /// Returns null for an unknown id. A null ruleId throws from the Dictionary lookup.
    /// </summary>
    public GearBreakDownRule GetBreakDownRule(string ruleId){
        if(rulesMap.ContainsKey(ruleId))
            return rulesMap[ruleId];

        return null;
    }

    /// <summary>
    /// Rules are added to rulesMap by id, so AppendData, which calls this, keeps the earlier rules
    /// and replaces only those with the same id.
    /// </summary>
    public override void LoadBasicData(object normalData){
        
        TextAsset jsonFile = normalData as TextAsset;
        Hashtable root = SydanoJson.jsonDecode(jsonFile.text) as Hashtable;
        foreach (DictionaryEntry de in root)
        {
            GearBreakDownRule ruleData = Parse(de);
            if(ruleData != null)
			    rulesMap[ruleData.id] = ruleData;
        }
    }

    public override void AppendData(object normalData)
    {
        LoadBasicData(normalData);
    }

    public override void LoadModData()
    {
        Hashtable modJson = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
        string dataName = "BreakDownRuleData";
        if (modJson == null || !modJson.ContainsKey(dataName))
            return;

        Hashtable root = modJson[dataName] as Hashtable;
        // A section that is present but not an object is ignored instead of throwing.
        if (root == null)
            return;

        foreach (DictionaryEntry de in root)
        {
            GearBreakDownRule ruleData = Parse(de);
            if(ruleData != null)
                rulesMap[ruleData.id] = ruleData;
        }
    }

    /// <summary>
    /// Returns null, so the caller skips the entry, when the value is not an object or has no item
    /// key. An item value that is not an array gives a rule with no items.
    /// </summary>
    private GearBreakDownRule Parse(DictionaryEntry de){
        Hashtable item = de.Value as Hashtable;
        if (item == null || !item.ContainsKey("item"))
            return null;

        GearBreakDownRule ruleData = new GearBreakDownRule();
        ruleData.id = de.Key.ToString();

        ruleData.items = new List<GearBreakDownRule.Item>();
        ArrayList itemList = item["item"] as ArrayList;
        if(itemList == null)
            itemList = new ArrayList();
        foreach (Hashtable giftItem in itemList)
        {
            GearBreakDownRule.Item newItem = new GearBreakDownRule.Item();
            // Drop fields use capitalised keys (Item, Rate, CountMax, CountMin), unlike the list
            // key item. A non-string Item becomes null, while a missing Rate or count throws.
            newItem.itemId = giftItem["Item"] as string;
            newItem.rate = (float)((double)giftItem["Rate"]);
            newItem.maxCount = (int)((double)giftItem["CountMax"]);
            newItem.minCount = (int)((double)giftItem["CountMin"]);
            ruleData.items.Add(newItem);
        }
        return ruleData;
    }
}

/*
 * Loads VIP level data from a JSON text asset and from the "VIPData" section of the current mod
 * JSON. It turns each entry into a VIPItem through a field-to-key map and stores it in a sorted
 * dictionary keyed by level. Both loaders overwrite items with the same level, so mod data loaded
 * later replaces base data for those levels. After each load, the static dirty flag is set for
 * readers to notice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VIPDataList : DataObject
{
    /// <summary>
    /// Sorted by level, so enumeration runs from the lowest level to the highest.
    /// </summary>
    protected SortedDictionary<int, VIPItem> itemsMap = new SortedDictionary<int, VIPItem>();
	
	/// <summary>
	/// Static, so it is shared by every instance. It is set to true after each load, and nothing
	/// here clears it.
	/// </summary>
	public static bool isDataDirty = true;

    public VIPDataList()
    {
    }

    public override void LoadBasicData(object normalData)
    {
        Hashtable map = GetDataMapTable();
        // Expects normalData to be a TextAsset whose JSON root is an object keyed by level.
        TextAsset jsonFile = normalData as TextAsset;
        Hashtable data = SydanoJson.jsonDecode(jsonFile.text) as Hashtable;
        foreach (DictionaryEntry entry in data)
        {
            VIPItem item = SerializableHashtable.LoadFromHashtable(entry.Value as Hashtable, map, typeof(VIPItem)) as VIPItem;
            // The key is parsed as a double and then truncated, so "3" and "3.0" both give level
            // 3.
            item._level = (int)(double.Parse(entry.Key.ToString()));
            itemsMap[item._level] = item;
        }
		isDataDirty = true;
    }

    public override void AppendData(object normalData)
    {

    }

    public override void LoadModData()
    {
        Hashtable map = GetDataMapTable();
        Hashtable data = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
        string dataTypeName = "VIPData";
        // Returns without changes if the mod JSON does not decode or has no "VIPData" section.
        if (data == null || !data.ContainsKey(dataTypeName)) return;
        Hashtable items = data[dataTypeName] as Hashtable;
        foreach (DictionaryEntry entry in items)
        {
            VIPItem item = SerializableHashtable.LoadFromHashtable(entry.Value as Hashtable, map, typeof(VIPItem)) as VIPItem;
            item._level = (int)(double.Parse(entry.Key.ToString()));
            itemsMap[item._level] = item;
        }
		isDataDirty = true;
    }

    private Hashtable GetDataMapTable()
    {
        // Maps each VIPItem field name to the JSON key it is read from. Hashtable.Add throws on a
        // duplicate field name.
        Hashtable map = new Hashtable();

        //_iconPath
        map.Add("_iconPath", "IconPath");
        //_effectPath
        map.Add("_effectPath", "EffectPath");
        //_hcCost
        map.Add("_hcCost", "HCCost");
        //_maxInventory
        map.Add("_maxInventory", "MaxInventory");
        //_maxFriends
        map.Add("_maxFriends", "MaxFriends");
        //_maxBuyEnergy
        map.Add("_maxBuyEnergy", "MaxBuyEnergy");
        //_maxBuySC
        map.Add("_maxBuySC", "MaxBuySC");
        //_maxBuyBP
        map.Add("_maxBuyBP", "MaxBuyBP");
        //_dailyExp
        map.Add("_dailyExp", "Exp");
        //_dailySC
        map.Add("_dailySC", "SC");
        //_dailyMaterial
        map.Add("_dailyMaterial", "EquipmentMaterial");
        //_dailyScroll
        map.Add("_dailyScroll", "SkillScroll");
        //_dailyRune
        map.Add("_dailyRune", "Gem");
        //_starStone
        map.Add("_starStone", "StarStoneRight");
        //_unlockAutoCombat
        map.Add("_unlockAutoCombat", "UnlockAutoCombat");
        //_unlockRandomRefresh
        map.Add("_unlockRandomRefresh", "UnlockRandomRefresh");
        return map;
    }

    public SortedDictionary<int, VIPItem> GetItems()
    {
        // Returns the live dictionary, so changes made by callers also change this list.
        return itemsMap;
    }
}

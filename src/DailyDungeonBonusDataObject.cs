/*
 * Loads daily-dungeon bonus entries from JSON into a table keyed by entry id, then filters them by
 * live-op id. LoadBasicData parses a text asset. AppendData reruns the same parse, so entries with
 * an existing key replace the old ones. LoadModData reads the DailyDungeonBonusData section of the
 * current mod JSON the same way and also overwrites by key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyDungeonBonusDataObject : DataObject
{
	private Hashtable _dataList = new Hashtable();
	
	public DailyDungeonBonusDataObject()
	{
		
	}
    
    #region DataObject
	public override void LoadBasicData(object normalData)
	{
        TextAsset textAsset = normalData as TextAsset;
        // The casts below assume the decoder returns JSON numbers as double.
        Hashtable table = SydanoJson.jsonDecode(textAsset.text) as Hashtable;
        foreach (string key in table.Keys)
        {
            Hashtable rewardTable = table[key] as Hashtable;
            DailyDungeonBonusData newData = new DailyDungeonBonusData();
            newData._id = key;
            newData._liveOpId = rewardTable["LiveOpId"].ToString();
            // Enum.Parse is case-sensitive and throws if the DungeonType text does not name a
            // member.
            newData._dungeonType = (PlayerDailyDungeon.DungeonTypes)Enum.Parse(typeof(PlayerDailyDungeon.DungeonTypes), rewardTable["DungeonType"].ToString());
            // Each multiplier is optional; when it is absent the float keeps its default of 0.
            if (rewardTable.ContainsKey("SCMultiplier"))
            {
                newData._scMultiplier = (float)((double)rewardTable["SCMultiplier"]);
            }
            if (rewardTable.ContainsKey("ExpMultiplier"))
            {
                newData._expMultiplier = (float)((double)rewardTable["ExpMultiplier"]);
            }
            if (rewardTable.ContainsKey("LootRateMultiplier"))
            {
                newData._lootRateMultiplier = (float)((double)rewardTable["LootRateMultiplier"]);
            }
            // Required key: a missing PromtionText makes the Hashtable indexer return null, and
            // ToString then throws.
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
        // Without mod JSON or this section, nothing changes.
        if (root == null || !root.ContainsKey("DailyDungeonBonusData"))
        {
            return;
        }
        Hashtable table = root["DailyDungeonBonusData"] as Hashtable;
        foreach (string key in table.Keys)
        {
            Hashtable rewardTable = table[key] as Hashtable;
            DailyDungeonBonusData newData = new DailyDungeonBonusData();
            newData._id = key;
            newData._liveOpId = rewardTable["LiveOpId"].ToString();
            newData._dungeonType = (PlayerDailyDungeon.DungeonTypes)Enum.Parse(typeof(PlayerDailyDungeon.DungeonTypes), rewardTable["DungeonType"].ToString());
            if (rewardTable.ContainsKey("SCMultiplier"))
            {
                newData._scMultiplier = (float)((double)rewardTable["SCMultiplier"]);
            }
            if (rewardTable.ContainsKey("ExpMultiplier"))
            {
                newData._expMultiplier = (float)((double)rewardTable["ExpMultiplier"]);
            }
            if (rewardTable.ContainsKey("LootRateMultiplier"))
            {
                newData._lootRateMultiplier = (float)((double)rewardTable["LootRateMultiplier"]);
            }
            newData._promtionTextKey = rewardTable["PromtionText"].ToString();
            _dataList[key] = newData;
        }
    }
    #endregion

    public List<DailyDungeonBonusData> GetDailyDungeonBonusDataByLiveOpId(string liveOpId)
    {
        List<DailyDungeonBonusData> result = new List<DailyDungeonBonusData>();
        // Scans every entry; returns an empty list when no entry matches, and the order follows
        // the Hashtable, not the ids.
        foreach(DictionaryEntry de in _dataList)
        {
            DailyDungeonBonusData data = de.Value as DailyDungeonBonusData;
            if(data._liveOpId.Equals(liveOpId))
            {
                result.Add(data);
            }
        }
        return result;
    }
}

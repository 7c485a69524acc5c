/*
 * Achievement definitions parsed from JSON. The shared parser fills id, type, order, required
 * score, predecessor and reward items, and marks currency rewards using cached currency data. The
 * event list runs that parser, adds the event id and entry key, and stores entries by achievement
 * id, with mod data overriding base entries. GetAchievementList writes the caller's current scores
 * into the shared stored entries before returning them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static EW_CONST;

public class AchievementData
{
    public class Item
    {
        public string itemId;
        public string itemClass;
        public int count;
		public bool isCurrency;
    }

	public int order;
    public string achievementId;
    public string previousAchievement;
    public string achievementType;
	public int curScore;
    public int scoreRequired;
    public List<Item> rewards;

	public Item GetRewardItem()
	{
		// A single reward is returned whatever its class. With several, the first whose class
		// matches the current account role is chosen, or null if none does. Throws if rewards is
		// null.
		if (rewards.Count == 1) {
			return rewards[0];
		}

		for (int i = 0; i < rewards.Count; ++i) {
			string itemClass = rewards[i].itemClass;
			RoleInfo.ItemClass cls = RoleInfo.GetItemClassFromString(itemClass);
			if (RoleInfo.DoesClassMatch(cls, PlayerAccountManager.Instance.accountInfo.curRoleType)) {
				return rewards[i];
			}
		}

		return null;
	}
}

public class AchievementDataList : DataObject
{
    /// <summary>
    /// The load hooks are empty here. The event subclass overrides loading of base and mod data but
    /// not AppendData, so appending does nothing.
    /// </summary>
    public override void LoadBasicData(object normalData)
    {
    }

    public override void AppendData(object normalData)
    {
    }

    public override void LoadModData()
    {
    }

    protected void ParseData(DictionaryEntry de, AchievementData data)
    {
        Hashtable attributes = de.Value as Hashtable;
        if (attributes == null)
        {
            return;
        }

        data.achievementId = attributes["AchievementId"] as String;
        data.achievementType = attributes["AchievementType"] as String;
        // Order and ScoreRequired must be present and parse as integers. A missing key throws when
        // ToString is called.
        data.order = int.Parse(attributes["Order"].ToString());
        data.scoreRequired = int.Parse(attributes["ScoreRequired"].ToString());
        data.previousAchievement = attributes["PreviousAchievement"] as string;
        // Set before the reward check, so an entry without "reward_list" still gets an empty,
        // non-null list.
        data.rewards = new List<AchievementData.Item>();

        ArrayList rewards = attributes["reward_list"] as ArrayList;
        if (rewards == null) {
            return;
        }
		// The currency table is fetched from the cache once per achievement, before the reward
		// loop.
		CurrencyDisplayDataList currencies = EWDataManager.Instance.GetDataFromCache<CurrencyDisplayDataList>("JsonData/CurrencyData");
        foreach (object item in rewards)
        {
            // Each reward must be a table with a parsable "count"; otherwise the lines below
            // throw.
            Hashtable it = item as Hashtable;
            AchievementData.Item rewardItem = new AchievementData.Item();
            rewardItem.itemId = it["item_id"] as string;
            rewardItem.itemClass = it["class"] as string;
            rewardItem.count = int.Parse(it["count"].ToString());
			rewardItem.isCurrency = currencies.IsCurrency(rewardItem.itemId);
            data.rewards.Add(rewardItem);
        }
    }
}

public class EventAchievementData : AchievementData
{
    public string id;
    public string eventId;
}

public class EventAchievementDataList : AchievementDataList
{
	private Dictionary<string, EventAchievementData> dataMap = new Dictionary<string, EventAchievementData>();

	public List<EventAchievementData> GetAchievementList(string eventId, Dictionary<string,int> curScoreMap) {
		List<EventAchievementData> list = new List<EventAchievementData>();
		foreach (EventAchievementData data in dataMap.Values) {
            if (data.eventId == eventId) {
                // Writes into the stored objects, so lists returned earlier also see the new
                // scores. Types missing from curScoreMap score 0.
                data.curScore = curScoreMap.ContainsKey(data.achievementType) ? curScoreMap[data.achievementType] : 0;
                list.Add(data);
            }
        }
		return list;
	}

    public EventAchievementData GetAchievementData(string eventId, string achievementId) {
        // The map is keyed by achievement id alone, so the event id only acts as a check. If two
        // events share an achievement id, only the last one loaded is kept.
        if (dataMap.ContainsKey(achievementId) && dataMap[achievementId].eventId == eventId) {
            return dataMap[achievementId];
        }
        return null;
    }
	
	public override void LoadBasicData(object normalData)
	{
		TextAsset jsonData = normalData as TextAsset;
		Hashtable dataTable = SydanoJson.jsonDecode(jsonData.text) as Hashtable;
		
		// Base loading clears the map. Mod loading does not, so mod entries add to or replace base
		// ones.
		dataMap.Clear();
		foreach(DictionaryEntry entry in dataTable) {
			EventAchievementData data = Parse(entry);
            if (data != null) {
                dataMap[data.achievementId] = data;
            }
		}
	}
	
	public override void LoadModData()
	{
        // Returns early when there is no mod JSON, before decoding.
        if(EWDataManager.Instance.CurDataModJson == null){
            return;
        }

		Hashtable allData = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
		if (allData == null || !allData.ContainsKey("EventAchievementData")) {
			return;
		}
		Hashtable dataTable = allData["EventAchievementData"] as Hashtable;
		foreach(DictionaryEntry entry in dataTable) {
            EventAchievementData data = Parse(entry);
            if (data != null) {
                dataMap[data.achievementId] = data;
            }
		}
	}
	
	protected EventAchievementData Parse(DictionaryEntry de)
	{
        Hashtable attributes = de.Value as Hashtable;
        if (attributes == null)
        {
            return null;
        }
        EventAchievementData data = new EventAchievementData();

        ParseData(de, data);
		// id is the JSON entry key, while the map uses the "AchievementId" attribute, so the two
		// can differ.
		data.id = de.Key.ToString();
        data.eventId = attributes["EventId"] as String;
		
		return data;
	}
}

/*
 * Loads player leaderboard reward tiers, each a rank range with its rewards, from JSON into
 * EventLbRewardPlayerData records keyed by entry id. GetRewardList turns a record's rewards back
 * into Hashtables. Base data, appended data and the EventLbRewardPlayerData section of the mod
 * JSON are parsed the same way. Because nothing clears _dataList, each load merges into it and
 * overwrites only matching keys.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One reward inside a tier. _count comes from a JSON number truncated to int.
/// </summary>
public class LbRewardPlayerData
{
    public string _itemId;
    public int _count;
    public string _class;
}

public class EventLbRewardPlayerData
{
    public string _id;
    public string _eventId;
    public int _beginRank;
    public int _endRank;
    public List<LbRewardPlayerData> _rewardList;

    /// <summary>
    /// Returns a fresh list on each call, so editing the Hashtables leaves _rewardList unchanged.
    /// count is stored as a boxed int.
    /// </summary>
    public ArrayList GetRewardList()
    {
        ArrayList list = new ArrayList();
        foreach(LbRewardPlayerData rewardData in _rewardList){
            Hashtable itemData = new Hashtable();
            itemData["item_id"] = rewardData._itemId;
            itemData["count"] = rewardData._count;
            itemData["class"] = rewardData._class;
            list.Add(itemData);
        }
        return list;
    }
}

public class EventLbRewardPlayerDataObject : DataObject
{
    /// <summary>
    /// Shared by all three loaders. The key is the JSON entry id and is also stored in _id.
    /// </summary>
    public Hashtable _dataList = new Hashtable();
    public override void LoadBasicData(object normalData)
    {
        TextAsset jsonFile = normalData as TextAsset;
        Hashtable root = SydanoJson.jsonDecode(jsonFile.text) as Hashtable;
        foreach(string key in root.Keys){
            Hashtable dataInfo = root[key] as Hashtable;
            EventLbRewardPlayerData eventRewardData = new EventLbRewardPlayerData();
            eventRewardData._id = key;
            eventRewardData._eventId = dataInfo["EventId"].ToString();
            // Ranks are unboxed as double and truncated, so 10.0 gives 10 and 10.6 gives 10. A
            // missing field throws NullReferenceException.
            eventRewardData._beginRank = (int)((double)dataInfo["BeginRank"]);
            eventRewardData._endRank = (int)((double)dataInfo["EndRank"]);
            eventRewardData._rewardList = new List<LbRewardPlayerData>();
            // If reward_list is missing or not an array, the foreach throws and the load stops
            // after the entries already stored.
            ArrayList rewards = dataInfo["reward_list"] as ArrayList;
            foreach(Hashtable reward in rewards){
                LbRewardPlayerData rewardData = new LbRewardPlayerData();
                rewardData._itemId = reward["item_id"].ToString();
                rewardData._class = reward["class"].ToString();
                rewardData._count = (int)((double)reward["count"]);
                eventRewardData._rewardList.Add(rewardData);
            }
            _dataList[key] = eventRewardData;
        }
    }
    public override void AppendData(object normalData)
    {
        LoadBasicData(normalData);
    }
    public override void LoadModData()
    {
        // Does nothing when the mod JSON is not an object or lacks this section. Mod entries
        // replace base entries with the same key.
        Hashtable modJson = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
        if(modJson == null || !modJson.ContainsKey("EventLbRewardPlayerData")){
            return;
        }
        Hashtable root = modJson["EventLbRewardPlayerData"] as Hashtable;
        foreach(string key in root.Keys){
            Hashtable dataInfo = root[key] as Hashtable;
            EventLbRewardPlayerData eventRewardData = new EventLbRewardPlayerData();
            eventRewardData._id = key;
            eventRewardData._eventId = dataInfo["EventId"].ToString();
            eventRewardData._beginRank = (int)((double)dataInfo["BeginRank"]);
            eventRewardData._endRank = (int)((double)dataInfo["EndRank"]);
            eventRewardData._rewardList = new List<LbRewardPlayerData>();
            ArrayList rewards = dataInfo["reward_list"] as ArrayList;
            foreach(Hashtable reward in rewards){
                LbRewardPlayerData rewardData = new LbRewardPlayerData();
                rewardData._itemId = reward["item_id"].ToString();
                rewardData._class = reward["class"].ToString();
                rewardData._count = (int)((double)reward["count"]);
                eventRewardData._rewardList.Add(rewardData);
            }
            _dataList[key] = eventRewardData;
        }
    }
}

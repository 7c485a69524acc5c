/*
 * Loads guild leaderboard reward tiers from JSON into EventLbRewardGuildData records in _dataList,
 * and turns a record's rewards back into Hashtables when asked. LoadBasicData reads a TextAsset
 * and AppendData reuses it. LoadModData reads the EventLbRewardGuildData section of the current
 * mod JSON. No loader clears _dataList, so later loads add entries and replace only those with the
 * same key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EventLbRewardGuildData
{
    public string _id;
    public string _eventId;
    public int _beginRank;
    public int _endRank;
    /// <summary>
    /// The loaders fill this in reward_list order. GetRewardList throws if it is still null.
    /// </summary>
    public List<LbRewardGuildData> _rewardList;

    /// <summary>
    /// Builds a new list on each call, with one Hashtable per reward under the keys item_id, count
    /// and class.
    /// </summary>
    public ArrayList GetRewardList()
    {
        ArrayList list = new ArrayList();
        foreach(LbRewardGuildData rewardData in _rewardList){
            Hashtable itemData = new Hashtable();
            itemData["item_id"] = rewardData._itemId;
            itemData["count"] = rewardData._count;
            itemData["class"] = rewardData._class;
            list.Add(itemData);
        }
        return list;
    }
}

public class EventLbRewardGuildDataObject : DataObject
{
    /// <summary>
    /// Keyed by the JSON entry key, which is also copied into each record's _id.
    /// </summary>
    public Hashtable _dataList = new Hashtable();
    public override void LoadBasicData(object normalData)
    {
        TextAsset jsonFile = normalData as TextAsset;
        Hashtable root = SydanoJson.jsonDecode(jsonFile.text) as Hashtable;
        foreach(string key in root.Keys){
            Hashtable dataInfo = root[key] as Hashtable;
            EventLbRewardGuildData eventRewardData = new EventLbRewardGuildData();
            eventRewardData._id = key;
            // A missing EventId or reward_list throws NullReferenceException and stops the load
            // partway, keeping the entries already added.
            eventRewardData._eventId = dataInfo["EventId"].ToString();
            // The decoded value is unboxed as double and cast, so a fractional rank is cut toward
            // zero, e.g. 2.9 becomes 2. A value not stored as a double throws
            // InvalidCastException.
            eventRewardData._beginRank = (int)((double)dataInfo["BeginRank"]);
            eventRewardData._endRank = (int)((double)dataInfo["EndRank"]);
            eventRewardData._rewardList = new List<LbRewardGuildData>();
            ArrayList rewards = dataInfo["reward_list"] as ArrayList;
            foreach(Hashtable reward in rewards){
                LbRewardGuildData rewardData = new LbRewardGuildData();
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
        // Returns early when the mod JSON does not decode to a Hashtable or has no section for
        // this table. Otherwise entries are parsed like the base file and overwrite base entries
        // with the same key.
        Hashtable modJson = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
        if(modJson == null || !modJson.ContainsKey("EventLbRewardGuildData")){
            return;
        }
        Hashtable root = modJson["EventLbRewardGuildData"] as Hashtable;
        foreach(string key in root.Keys){
            Hashtable dataInfo = root[key] as Hashtable;
            EventLbRewardGuildData eventRewardData = new EventLbRewardGuildData();
            eventRewardData._id = key;
            eventRewardData._eventId = dataInfo["EventId"].ToString();
            eventRewardData._beginRank = (int)((double)dataInfo["BeginRank"]);
            eventRewardData._endRank = (int)((double)dataInfo["EndRank"]);
            eventRewardData._rewardList = new List<LbRewardGuildData>();
            ArrayList rewards = dataInfo["reward_list"] as ArrayList;
            foreach(Hashtable reward in rewards){
                LbRewardGuildData rewardData = new LbRewardGuildData();
                rewardData._itemId = reward["item_id"].ToString();
                rewardData._class = reward["class"].ToString();
                rewardData._count = (int)((double)reward["count"]);
                eventRewardData._rewardList.Add(rewardData);
            }
            _dataList[key] = eventRewardData;
        }
    }
}

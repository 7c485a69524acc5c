/*
 * Defines a shop entry for event gear sets and a loader that fills a table keyed by entry id from
 * JSON. The data can come from a text asset, be appended (same keys overwrite), or be taken from
 * the EventSetGearShopData section of the mod JSON. Entries can then be listed by event id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventSetGearShopData
{
	public string _id;
    public string _eventId;
	public string _shopId;
    public bool _isVisible;
}

public class EventSetGearShopDataObject : DataObject
{
    private Hashtable _dataList = new Hashtable();
	
	public EventSetGearShopDataObject()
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
            EventSetGearShopData newData = new EventSetGearShopData();
            newData._id = key;
            newData._eventId = rewardTable["EventId"].ToString();
            newData._shopId = rewardTable["ShopId"].ToString();
            // Only a value of exactly 1 means visible; for example 1.0 gives true, and 0 or 2 give
            // false.
            newData._isVisible = (int)((double)rewardTable["IsVisible"]) == 1;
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
        if (root == null || !root.ContainsKey("EventSetGearShopData"))
        {
            return;
        }
        Hashtable table = root["EventSetGearShopData"] as Hashtable;
        foreach (string key in table.Keys)
        {
            Hashtable rewardTable = table[key] as Hashtable;
            EventSetGearShopData newData = new EventSetGearShopData();
            newData._id = key;
            newData._eventId = rewardTable["EventId"].ToString();
            newData._shopId = rewardTable["ShopId"].ToString();
            // Uses the same visibility rule as the base data, so mod entries replace base entries
            // with the same key.
            newData._isVisible = (int)((double)rewardTable["IsVisible"]) == 1;
            _dataList[key] = newData;
        }
    }
    #endregion

    public List<EventSetGearShopData> GetEventSetGearShopDataByEventId(string eventId)
    {
        List<EventSetGearShopData> result = new List<EventSetGearShopData>();
        // Full scan; no match yields an empty list, never null.
        foreach(DictionaryEntry de in _dataList)
        {
            EventSetGearShopData data = de.Value as EventSetGearShopData;
            if(data._eventId.Equals(eventId))
            {
                result.Add(data);
            }
        }
        return result;
    }
}

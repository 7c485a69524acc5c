/*
 * Defines live operations with a type, a time window and an enabled flag, and loads them from JSON
 * into a table keyed by the JSON key. Base, appended and mod sources are parsed alike, and later
 * loads replace entries by key. Callers fetch one live op by key or list the enabled live ops of a
 * type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LiveOpData
{
    public enum LiveOpTypes
    {
        GachaDiscount,
        GachaWeight,
        IAPSales,
        Event,
        DailyDungeon,
    }
    
	public string _liveOpId;
    public LiveOpTypes _liveOpType;
    /// <summary>
    /// Built with DateTime's default Unspecified kind; no time zone is applied while parsing.
    /// </summary>
    public DateTime _startTime;
	public DateTime _endTime;
    public bool _isEnable;
    public string _titleKey;
}

public class LiveOpsDataObject : DataObject
{
    private Hashtable _dataList = new Hashtable();
	
	public LiveOpsDataObject()
	{
		
	}
    
    #region DataObject
	public override void LoadBasicData(object normalData)
	{
        TextAsset textAsset = normalData as TextAsset;
        Hashtable table = SydanoJson.jsonDecode(textAsset.text) as Hashtable;
        // Scratch values reused for both the start and end time of every entry.
        int year = 0;
        int month = 0;
        int day = 0;
        int hour = 0;
        int minute = 0;
        int second = 0;
        foreach (string key in table.Keys)
        {
            Hashtable rewardTable = table[key] as Hashtable;
            LiveOpData newData = new LiveOpData();
            // The stored id comes from the entry field, while lookups in GetLiveOpData use the
            // JSON key, so both should agree.
            newData._liveOpId = rewardTable["LiveOpId"].ToString();
            newData._liveOpType = (LiveOpData.LiveOpTypes)Enum.Parse(typeof(LiveOpData.LiveOpTypes), rewardTable["LiveOpType"].ToString());
            // The text must be six comma-separated integers in the order year, month, day, hour,
            // minute, second. Fewer than six parts throws an index error, and out-of-range values
            // make the DateTime constructor throw.
            string[] timeString = ((string)rewardTable["StartTime"]).Split(',');
            year = int.Parse(timeString[0]);
            month = int.Parse(timeString[1]);
            day = int.Parse(timeString[2]);
            hour = int.Parse(timeString[3]);
            minute = int.Parse(timeString[4]);
            second = int.Parse(timeString[5]);
            newData._startTime = new DateTime(year, month, day, hour, minute, second);
            timeString = ((string)rewardTable["EndTime"]).Split(',');
            year = int.Parse(timeString[0]);
            month = int.Parse(timeString[1]);
            day = int.Parse(timeString[2]);
            hour = int.Parse(timeString[3]);
            minute = int.Parse(timeString[4]);
            second = int.Parse(timeString[5]);
            newData._endTime = new DateTime(year, month, day, hour, minute, second);
            // Enabled only when the value is exactly 1.
            newData._isEnable = (int)((double)rewardTable["IsEnable"]) == 1;
            // Title is optional; without it _titleKey stays null.
            if (rewardTable.ContainsKey("Title"))
            {
                newData._titleKey = rewardTable["Title"].ToString();
            }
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
        // With no mod JSON or no LiveOpsData section, nothing changes.
        if (root == null || !root.ContainsKey("LiveOpsData"))
        {
            return;
        }
        Hashtable table = root["LiveOpsData"] as Hashtable;
        int year = 0;
        int month = 0;
        int day = 0;
        int hour = 0;
        int minute = 0;
        int second = 0;
        foreach (string key in table.Keys)
        {
            Hashtable rewardTable = table[key] as Hashtable;
            LiveOpData newData = new LiveOpData();
            newData._liveOpId = rewardTable["LiveOpId"].ToString();
            newData._liveOpType = (LiveOpData.LiveOpTypes)Enum.Parse(typeof(LiveOpData.LiveOpTypes), rewardTable["LiveOpType"].ToString());
            string[] timeString = ((string)rewardTable["StartTime"]).Split(',');
            year = int.Parse(timeString[0]);
            month = int.Parse(timeString[1]);
            day = int.Parse(timeString[2]);
            hour = int.Parse(timeString[3]);
            minute = int.Parse(timeString[4]);
            second = int.Parse(timeString[5]);
            newData._startTime = new DateTime(year, month, day, hour, minute, second);
            timeString = ((string)rewardTable["EndTime"]).Split(',');
            year = int.Parse(timeString[0]);
            month = int.Parse(timeString[1]);
            day = int.Parse(timeString[2]);
            hour = int.Parse(timeString[3]);
            minute = int.Parse(timeString[4]);
            second = int.Parse(timeString[5]);
            newData._endTime = new DateTime(year, month, day, hour, minute, second);
            newData._isEnable = (int)((double)rewardTable["IsEnable"]) == 1;
            if (rewardTable.ContainsKey("Title"))
            {
                newData._titleKey = rewardTable["Title"].ToString();
            }
            _dataList[key] = newData;
        }
    }
    #endregion

    public LiveOpData GetLiveOpData(string liveOpId)
    {
        // Looks up by table key and returns null when the key is missing.
        if (_dataList.Contains(liveOpId))
        {
            return _dataList[liveOpId] as LiveOpData;
        }
        return null;
    }

    public List<LiveOpData> GetLiveOpsByType(LiveOpData.LiveOpTypes type)
    {
        List<LiveOpData> result = new List<LiveOpData>();
        foreach (DictionaryEntry de in _dataList)
        {
            LiveOpData data = de.Value as LiveOpData;
            // Filters only on type and the enabled flag; the start and end times are not checked
            // here.
            if (data._liveOpType == type &&
                data._isEnable)
            {
                result.Add(data);
            }
        }
        return result;
    }
}

/*
 * Holds, for each training level, a _costSc amount and a list of required items with counts,
 * loaded from JSON into a dictionary keyed by level. Parse takes the level from the entry's key,
 * reads costsc and an items array of item_id and count objects, and ignores other keys. Both
 * loaders store each result under its level, so later data replaces earlier levels whole;
 * GetTrainingCostData returns null for an unknown level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrainingCostData
{
    public int _trainingLevel;
    public int _costSc;
    public List<TrainingItemInfo> _trainingItemInfo = new List<TrainingItemInfo>();

    public class TrainingItemInfo
    {
        public string _itemId;
        public int _itemCount;
    };
}

public class TrainingCostDataList : DataObject
{
    Dictionary<int, TrainingCostData> _dataList = new Dictionary<int, TrainingCostData>();

    public TrainingCostDataList()
    {
    }
    
    #region from file
    public override void LoadBasicData(object normalData)
    {
        TextAsset t = normalData as TextAsset;
        Hashtable data = SydanoJson.jsonDecode(t.text) as Hashtable;

        foreach (DictionaryEntry de in data)
        {
            TrainingCostData tdata = Parse(de);
            
            _dataList[tdata._trainingLevel] = tdata;
        }
    }
    #endregion
    
    #region from mod
    public override void AppendData(object normalData)
    {
        LoadBasicData(normalData);
    }
    
    public override void LoadModData()
    {
        Hashtable normalHash = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
        
        string jsonName = "TrainingCostData";
        
        if (normalHash == null || !normalHash.ContainsKey(jsonName))
            return;
        
        Hashtable data = normalHash[jsonName] as Hashtable;
        
        foreach (DictionaryEntry de in data)
        {
            
            TrainingCostData tdata = Parse(de);
            
            _dataList[tdata._trainingLevel] = tdata;
        }
    }
    #endregion
    
    private TrainingCostData Parse(DictionaryEntry de) {
        string levelKey = de.Key.ToString();
        Hashtable hash = de.Value as Hashtable;
        
        TrainingCostData tdata = new TrainingCostData();
        // Here the level comes from the JSON key, which must be an integer string such as "4".
        tdata._trainingLevel = int.Parse(levelKey);
        
        foreach(string sk in hash.Keys) {
            if (sk.ToLower() == "costsc")
            {
                // Unboxed as double and truncated; a value boxed as any other type throws
                // InvalidCastException.
                tdata._costSc = (int)(double)hash[sk];
            }
            else if (sk.ToLowerInvariant() == "items")
            {
                ArrayList list = hash[sk] as ArrayList;
                
                // foreach casts each element to Hashtable, so a non-object element throws
                // InvalidCastException, and an items value that isn't an array leaves list null
                // and throws NullReferenceException.
                foreach (Hashtable h in list)
                {
                    TrainingCostData.TrainingItemInfo item = new TrainingCostData.TrainingItemInfo();
                    // item_id stays null if its value isn't a string, and count must be a double
                    // to unbox.
                    item._itemId = h["item_id"] as string;
                    item._itemCount = (int)(double)h["count"];
                    
                    tdata._trainingItemInfo.Add(item);
                }
            }
        }
        return tdata;
    }

    public TrainingCostData GetTrainingCostData(int level)
    {
        if (_dataList.ContainsKey(level))
            return _dataList[level];

        return null;
    }
}

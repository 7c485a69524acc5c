/*
 * Loads first-purchase bonus settings from JSON, where each entry gives a bonus rate, an ad image
 * path and a list of reward items, parsed by IAPFristData.LoadFromHashTable. IAPFristDataObject
 * fills its table from a TextAsset or from the IAPFirstData section of the current mod JSON,
 * replacing entries with matching keys. GetIapFristData returns only the entry stored under key
 * "0".
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

#region IAPFristData
public class IAPRewardItemData
{
    public string _id;
    public int _count;
    public RoleInfo.ItemClass _class;
}

public class IAPFristData
{
    public float _bonusRate;
    public string _adImagePath;
    public IAPRewardItemData[] _rewardItems;
    
    /// <summary>
    /// Expects BonusRate as a number, AdImage as a string, and bonusItems as a list of tables with
    /// item_id, count and class; each class string is converted through RoleInfo.
    /// </summary>
    public void LoadFromHashTable(Hashtable curAttrData)
    {
        _bonusRate = (float)(double)curAttrData["BonusRate"];
        _adImagePath = curAttrData["AdImage"].ToString();
        ArrayList items = curAttrData["bonusItems"] as ArrayList;
        List<IAPRewardItemData> curRewardItems = new List<IAPRewardItemData>();
        // A missing or non-list bonusItems leaves items null, and iterating it throws; an empty
        // list gives an empty reward array.
        foreach (Hashtable curItemData in items)
        {
            IAPRewardItemData curReward = new IAPRewardItemData();
            curReward._id = curItemData["item_id"].ToString();
            curReward._count = (int)(double)curItemData["count"];
            curReward._class = RoleInfo.GetItemClassFromString(curItemData["class"].ToString());
            curRewardItems.Add(curReward);
        }
        _rewardItems = curRewardItems.ToArray();
    }
}



public class IAPFristDataObject : DataObject
{
    private Hashtable _dataList = new Hashtable();          //key : id    IAPFristData

    public override void LoadBasicData(object normalData)
    {
        TextAsset data = normalData as TextAsset;
        Hashtable jasonNode = SydanoJson.jsonDecode(data.text) as Hashtable;
        
        foreach (string key in jasonNode.Keys)
        {
            Hashtable curAttrData = jasonNode[key] as Hashtable;
            IAPFristData curFristData = new IAPFristData();
            curFristData.LoadFromHashTable(curAttrData);
            _dataList[key] = curFristData;
        }
    }

    public override void AppendData(object normalData)
    {
        LoadBasicData(normalData);
    }

    public override void LoadModData()
    {
        Hashtable jasonNode = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
        string curFristDataEnode = "IAPFirstData";
        if ((jasonNode == null) || !jasonNode.ContainsKey(curFristDataEnode))
            return;

        Hashtable dataHash = jasonNode[curFristDataEnode] as Hashtable;
        foreach (string key in dataHash.Keys)
        {
            Hashtable curAttrData = dataHash[key] as Hashtable;
            IAPFristData curFristData = new IAPFristData();
            curFristData.LoadFromHashTable(curAttrData);
            _dataList[key] = curFristData;
        }
    }

    /// <summary>
    /// Only the entry under key "0" is ever returned, or null when no such entry was loaded.
    /// </summary>
    public IAPFristData GetIapFristData()
    {
        string curKey = "0";

        if (_dataList.ContainsKey(curKey.ToLower()))
        {
            return _dataList[curKey] as IAPFristData;
        }
        return null;
    }
}
#endregion

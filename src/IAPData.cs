/*
 * Loads in-app purchase product definitions from JSON into IAPData records keyed by their JSON
 * key. LoadBasicData reads a TextAsset, AppendData reads another one the same way, and LoadModData
 * reads the IAPData section of the current mod JSON. All three overwrite entries with matching
 * keys instead of clearing the table first. GetIapData looks a product up by key, and
 * GetSortedList returns every product ordered by _order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

#region IAP
public class IAPData
{
    public string _id;
    public int _order;
    public IAPTypes _type;
    public int _limitTime;  //限购次数
    public int _usePrice;
    public bool _isVisable;
    
    public int _hcCount;    //获得的钻石数量
    public int _bonusHcCount;   //赠送的钻石数量

    public int _dailyHcCount;
    public int _subscriptionTime;

    public string _displayNameIds;
    public string _iconName;
    public string _iapIdIos;
    
    public int PrimeHcCount { get; set; } //首充获的赠送钻石
    public int SurplusTime { get; set; }

    public enum IAPTypes
    {
        IAP,
        Subscription,
    };
}


public class IAPDataObject : DataObject
{
    private Hashtable _dataList = new Hashtable();          //key : id    IAPData

    public override void LoadBasicData(object normalData)
    {
        TextAsset data = normalData as TextAsset;
        Hashtable jasonNode = SydanoJson.jsonDecode(data.text) as Hashtable;

        foreach (string key in jasonNode.Keys)
        {
            Hashtable curAttrData = jasonNode[key] as Hashtable;

            IAPData curData = new IAPData();
            curData._id = curAttrData["IAPId"].ToString();
            // Each numeric field is unboxed as double and truncated toward zero, so 2.9 becomes 2;
            // a missing key makes the unbox throw.
            curData._order = (int)(double)curAttrData["Order"];
            // Only the exact string "iap" yields IAP; any other value, including a differently
            // cased one, becomes Subscription.
            curData._type = (curAttrData["IAPType"].ToString() == "iap") ? IAPData.IAPTypes.IAP : IAPData.IAPTypes.Subscription;
            curData._limitTime = (int)(double)curAttrData["LimitTimes"];
            curData._usePrice = (int)(double)curAttrData["UsdPrice"];
            // True only when the value is exactly 1; 0, 2 or any other number gives false.
            curData._isVisable = ((int)(double)curAttrData["IsVisible"]) == 1;
            curData._hcCount = (int)(double)curAttrData["HcCount"];
            curData._bonusHcCount = (int)(double)curAttrData["BonusHcCount"];

            curData._dailyHcCount = (int)(double)curAttrData["DailyHcCount"];//dailyHcCount
            curData._subscriptionTime = (int)(double)curAttrData["SubscriptionTime"];

            curData._displayNameIds = curAttrData["DisplayNameIds"].ToString();
            curData._iconName = curAttrData["IconName"].ToString();
            curData._iapIdIos = curAttrData["IAPIdIOS"].ToString();

            // Assigning by key replaces an earlier entry with the same key, so later loads
            // override earlier ones.
            _dataList[key] = curData;
        }
    }

    public override void AppendData(object normalData)
    {
        LoadBasicData(normalData);
    }

    public override void LoadModData()
    {
        Hashtable jasonNode = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;

        // A mod JSON that decodes to no table, or one without an IAPData section, leaves the
        // loaded data untouched.
        if ((jasonNode == null) || !jasonNode.ContainsKey("IAPData"))
            return;

        Hashtable dataHash = jasonNode["IAPData"] as Hashtable;
        foreach (string key in dataHash.Keys)
        {
            Hashtable curAttrData = dataHash[key] as Hashtable;

            IAPData curData = new IAPData();
            curData._id = curAttrData["IAPId"].ToString();
            curData._order = (int)(double)curAttrData["Order"];
            curData._type = (curAttrData["IAPType"].ToString() == "iap") ? IAPData.IAPTypes.IAP : IAPData.IAPTypes.Subscription;
            curData._limitTime = (int)(double)curAttrData["LimitTimes"];
            curData._usePrice = (int)(double)curAttrData["UsdPrice"];
            curData._isVisable = ((int)(double)curAttrData["IsVisible"]) == 1;
            curData._hcCount = (int)(double)curAttrData["HcCount"];
            curData._bonusHcCount = (int)(double)curAttrData["BonusHcCount"];

            curData._dailyHcCount = (int)(double)curAttrData["DailyHcCount"];//dailyHcCount
            curData._subscriptionTime = (int)(double)curAttrData["SubscriptionTime"];

            curData._displayNameIds = curAttrData["DisplayNameIds"].ToString();
            curData._iconName = curAttrData["IconName"].ToString();
            curData._iapIdIos = curAttrData["IAPIdIOS"].ToString();

            _dataList[key] = curData;
        }
    }

    /// <summary>
    /// Returns null rather than throwing when the key is unknown.
    /// </summary>
    public IAPData GetIapData(string productId)
    {
        if (_dataList.ContainsKey(productId))
        {
            return _dataList[productId] as IAPData;
        }
        return null;
    }

    public List<IAPData> GetSortedList()
    {
        List<IAPData> curData = new List<IAPData>();
        foreach (IAPData curItem in _dataList.Values)
        {
            curData.Add(curItem);
        }
        // Sorts ascending by _order, so orders 3, 1, 2 come back as 1, 2, 3. Ties keep no fixed
        // order because List.Sort is unstable.
        curData.Sort(delegate(IAPData x, IAPData y)
        {
            return x._order - y._order;
        });
        return curData;
    }
}

#endregion

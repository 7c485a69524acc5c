/*
 * Loads login rewards per day, either from a TextAsset or from the "LoginRewardData" section of
 * the current data mod JSON. Each day key maps to an object with "Reward" and "Count". Both paths
 * build one LoginRewardData per day and store it in _dataList by the day key, replacing earlier
 * data for the same day. GetLoginRewardDataByDay looks a day up and gives null for unknown days.
 */
using UnityEngine;
using System.Collections;

public class LoginRewardData
{
    public string _day;
    public string _reward;
    public int _count;
}

public class LoginRewardDataObject : DataObject
{
    private Hashtable _dataList = new Hashtable();

    public LoginRewardDataObject() : base() { }

    public override void LoadBasicData(object normalData)
    {
        TextAsset ta = normalData as TextAsset;
        Hashtable ht = SydanoJson.jsonDecode(ta.text) as Hashtable;
        foreach (string dayKey in ht.Keys)
        {
            Hashtable data = ht[dayKey] as Hashtable;
            LoginRewardData rd = new LoginRewardData();
            rd._day = dayKey;
            rd._reward = data["Reward"].ToString();
            // Count is unboxed as double and truncated, so 3.0 gives 3. Reward is stored through
            // ToString, whatever its JSON type.
            rd._count = (int)((double)data["Count"]);
            _dataList[dayKey] = rd;
        }
    }

    public override void AppendData(object normalData)
    {
        LoadBasicData(normalData);
    }

    public override void LoadModData()
    {
        Hashtable _modData = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
        if (_modData == null)
            return;
        if (!_modData.ContainsKey("LoginRewardData"))
            return;
        Hashtable rankData = _modData["LoginRewardData"] as Hashtable;
        foreach (string dayKey in rankData.Keys)
        {
            Hashtable data = rankData[dayKey] as Hashtable;
            LoginRewardData rd = new LoginRewardData();
            rd._day = dayKey;
            rd._reward = data["Reward"].ToString();
            rd._count = (int)((double)data["Count"]);
            _dataList[dayKey] = rd;
        }
    }

    public LoginRewardData GetLoginRewardDataByDay(string dayKey)
    {
        if (_dataList.ContainsKey(dayKey))
            return _dataList[dayKey] as LoginRewardData;
        return null;
    }
}

/*
 * Holds rank-range reward tables for the PVP leaderboard, loaded from JSON. Each top-level JSON
 * key becomes one PVPLeadboardRewardData entry, stored under that key in _dataList, with its begin
 * rank, end rank and a list of rewards. Base data comes from a TextAsset, and mod data from the
 * "PVPLeadboardRewardData" section of the current mod JSON overwrites entries with matching keys.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

public class PVPLeadboardRewardData
{
    // ReSharper disable once InconsistentNaming
    public string _id;
	public int _beginRank;
	public int _endRank;
	public List<PVPRewardData> _rewardList;
    /// <summary>
    /// Converts the typed rewards back into hashtables with item_id, count and class keys, keeping
    /// list order.
    /// </summary>
    public ArrayList GetRewardList()
    {
        ArrayList rewardArray = new ArrayList();
        foreach(PVPRewardData pvpReward in _rewardList)
        {
            Hashtable reward = new Hashtable();
            reward["item_id"] = pvpReward._itemId;
            reward["count"] = pvpReward._count;
            reward["class"] = pvpReward._class;
            rewardArray.Add(reward);
        }
        return rewardArray;
    }
}

// ReSharper disable once InconsistentNaming
public class PVPLeadboardRewardDataObject : DataObject
{
	public Hashtable _dataList = new Hashtable();

	public override void LoadBasicData(System.Object normalData)
	{
		TextAsset text = normalData as TextAsset;
		Hashtable des = SydanoJson.jsonDecode(text.text) as Hashtable;
		
		foreach (string keySet in des.Keys)
		{
			Hashtable value = des[keySet] as Hashtable;
			PVPLeadboardRewardData data = new PVPLeadboardRewardData();
			data._id = keySet;
            // The cast expects each number as a boxed double, so a BeginRank of 10 arrives as 10.0
            // and becomes 10.
            data._beginRank = (int)(double)value["BeginRank"];
			data._endRank = (int)(double)value["EndRank"];
			data._rewardList = new List<PVPRewardData>();
            ArrayList rewardList = value["reward_list"] as ArrayList;
            foreach (Hashtable reward in rewardList )
            {
                PVPRewardData pvpReward = new PVPRewardData();
                pvpReward._itemId = reward["item_id"].ToString();
                pvpReward._class = reward["class"].ToString();
                pvpReward._count = (int)(double)reward["count"];
                data._rewardList.Add(pvpReward);
            }

			// _dataList is never cleared, so later loads replace entries with matching ids and
			// keep the rest.
			_dataList[keySet] = data;
		}
	}

	public override void AppendData(System.Object normalData)
	{
		// Appending reparses the new asset into the same table through the same path.
		LoadBasicData(normalData);
	}

	public override void LoadModData()
	{
		Hashtable des = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;

		// Returns quietly when there is no mod JSON or it has no section for this table.
		if (des == null || !des.ContainsKey("PVPLeadboardRewardData"))
		{
			return;
		}

		Hashtable allSkills = des["PVPLeadboardRewardData"] as Hashtable;

		foreach (string keySet in allSkills.Keys)
		{
			Hashtable value = allSkills[keySet] as Hashtable;
			PVPLeadboardRewardData data = new PVPLeadboardRewardData();
			data._id = keySet;
            data._beginRank = (int)(double)value["BeginRank"];
			data._endRank = (int)(double)value["EndRank"];
			data._rewardList = new List<PVPRewardData>();
            ArrayList rewardList = value["reward_list"] as ArrayList;
            foreach (Hashtable reward in rewardList)
            {
                PVPRewardData pvpReward = new PVPRewardData();
                pvpReward._itemId = reward["item_id"].ToString();
                pvpReward._class = reward["class"].ToString();
                pvpReward._count = (int)(double)reward["count"];
                data._rewardList.Add(pvpReward);
            }

			_dataList[keySet] = data;
		}
	}
}

/*
 * Loads PVP achievements into dataMap, keyed by achievement id, either from a TextAsset or from
 * the "PVPAchievementData" section of the current data mod JSON. It serves them by id or as a list
 * with scores filled in. Parse skips entries whose value is not an object and leaves filling the
 * fields to the inherited ParseData.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PVPAchievementData : AchievementData
{
}

public class PVPAchievementDataList : AchievementDataList
{
    private Dictionary<string, PVPAchievementData> dataMap = new Dictionary<string, PVPAchievementData>();
    
    public List<AchievementData> GetAchievementList(Dictionary<string, int> curScoreMap)
    {
        List<AchievementData> achievementList = new List<AchievementData>();
        // Writes the current score into the stored achievement objects themselves, so an item
        // missing from curScoreMap keeps whatever score it had before. The list follows dictionary
        // enumeration order.
        foreach (PVPAchievementData item in this.dataMap.Values)
        {
            if (curScoreMap.ContainsKey(item.achievementType))
            {
                item.curScore = curScoreMap[item.achievementType];
            }
            achievementList.Add(item);
        }
        return achievementList;
    }

	public PVPAchievementData GetAchievementData(string achievementId)
	{
		if (this.dataMap.ContainsKey(achievementId) == true)
		{
			return this.dataMap[achievementId];
		}
		return null;
	}
	
	public override void LoadBasicData(object normalData)
    {
        TextAsset ta = normalData as TextAsset;
        Hashtable json = SydanoJson.jsonDecode(ta.text) as Hashtable;

        // The base load clears earlier entries first, while mod data later merges over it by id.
        this.dataMap.Clear();
        foreach (DictionaryEntry de in json)
        {
            PVPAchievementData data = this.Parse(de);
            if (data != null)
            {
                this.dataMap[data.achievementId] = data;
            }
        }
    }

    public override void LoadModData()
    {
        // A null mod JSON returns early, as does a missing section.
        if (EWDataManager.Instance.CurDataModJson == null)
        {
            return;
        }
		Hashtable data = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
		if(data == null || !data.ContainsKey("PVPAchievementData"))
			return;
		Hashtable achievementDataHash = data["PVPAchievementData"] as Hashtable;
		
        foreach (DictionaryEntry de in achievementDataHash)
        {
            PVPAchievementData achievementData = Parse(de);
            if (achievementData != null)
            {
                this.dataMap[achievementData.achievementId] = achievementData;
            }
        }
    }

    protected PVPAchievementData Parse(DictionaryEntry de)
    {
        Hashtable json = de.Value as Hashtable;
        if (json == null)
        {
            return null;
        }
        PVPAchievementData data = new PVPAchievementData();

        this.ParseData(de, data);
        return data;
    }
}

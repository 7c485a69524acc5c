/*
 * Defines the records for HC exchange: amounts of sc and energy per level, and costs per time.
 * Loads the level table into dataMap keyed by level, from a TextAsset or from the
 * ExchangeLevelData section of the mod JSON. Every entry goes through Parse, and an entry replaces
 * any earlier one with the same level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HCExchangeLevelConfig
{
    public int level;
    public int sc;
    public int energy;

    public override string ToString()
    {
        return "Level: " + this.level + " sc: " + this.sc + " energy: "+ this.energy;
    }
}

public class HCExchangeTimeCost
{
    public int time;
    public int hcCostForSC;
    public int hcCostForEnergy;

    public override string ToString()
    {
        return "time: "+ this.time + " cost for sc: " + this.hcCostForSC + " cost for energy: "+this.hcCostForEnergy;
    }
}

public class HCExchangeLevelsDataList: DataObject
{
    Dictionary<int, HCExchangeLevelConfig> dataMap = new Dictionary<int, HCExchangeLevelConfig>();

    public HCExchangeLevelConfig GetLevelConfig(int level){
        if (dataMap.ContainsKey(level))
        {
            return dataMap[level];
        }

        return null;
    }

    public override void LoadBasicData(object normalData)
    {
        TextAsset jsonFile = normalData as TextAsset;
        Hashtable root = SydanoJson.jsonDecode(jsonFile.text) as Hashtable;
        foreach (DictionaryEntry de in root)
        {
            HCExchangeLevelConfig data = Parse(de);
            dataMap[data.level] = data;
        }
    }

    private HCExchangeLevelConfig Parse(DictionaryEntry de)
    {
        HCExchangeLevelConfig data = new HCExchangeLevelConfig();
        // The key is parsed as a double and cast, so 3 and 3.0 both become level 3, and the one
        // read later, in the Hashtable's unspecified order, wins. 3.7 also becomes 3.
        data.level = (int)double.Parse(de.Key.ToString());

        Hashtable hash = de.Value as Hashtable;
        if (hash != null && hash.ContainsKey("GetSc"))
        {
            // A missing GetSc or GetEnergy leaves 0. Values go through int.Parse on their text, so
            // a fractional number such as 12.5 throws FormatException.
            data.sc = int.Parse(hash["GetSc"].ToString());
        }
        if (hash != null && hash.ContainsKey("GetEnergy"))
        {
            data.energy = int.Parse(hash["GetEnergy"].ToString());
        }
        return data;
    }

    public override void AppendData(object normalData)
    {
        
    }

    public override void LoadModData()
    {
        // A null mod string returns before any decoding is tried.
        if (EWDataManager.Instance.CurDataModJson == null)
        {
            return;
        }
        Hashtable hash = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
        if (hash == null || !hash.ContainsKey("ExchangeLevelData"))
        {
            return;
        }
        Hashtable root = hash["ExchangeLevelData"] as Hashtable;
        foreach (DictionaryEntry de in root)
        {
            HCExchangeLevelConfig data = Parse(de);
            dataMap[data.level] = data;
        }
    }
}

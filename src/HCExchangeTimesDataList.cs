/*
 * Loads the HC exchange cost table into dataMap keyed by time, from a TextAsset or from the
 * ExchangeTimesData section of the mod JSON. Looks up the cost for a time and returns null for
 * times not listed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HCExchangeTimesDataList: DataObject
{
    /// <summary>
    /// Public, so callers can read it directly. Each load replaces entries by time.
    /// </summary>
    public Dictionary<int, HCExchangeTimeCost> dataMap = new Dictionary<int, HCExchangeTimeCost>();
    

    public HCExchangeTimeCost GetTimeCost(int time)
    {
        if (dataMap.ContainsKey(time))
        {
            return dataMap[time];
        }

        return null;
    }

    public override void LoadBasicData(object normalData)
    {
        TextAsset jsonFile = normalData as TextAsset;
        Hashtable root = SydanoJson.jsonDecode(jsonFile.text) as Hashtable;
        foreach (DictionaryEntry de in root)
        {
            HCExchangeTimeCost data = Parse(de);
            dataMap[data.time] = data;
        }
    }

    private HCExchangeTimeCost Parse(DictionaryEntry de)
    {
        HCExchangeTimeCost data = new HCExchangeTimeCost();
        // Unlike the level table, the key goes straight through int.Parse, so 3 works but 3.0
        // throws FormatException.
        data.time = int.Parse(de.Key.ToString());

        Hashtable hash = de.Value as Hashtable;
        // The keys HctoSc and HCtoenergy differ in case and must match the JSON exactly. A missing
        // key leaves the cost at 0.
        if (hash != null && hash.ContainsKey("HctoSc"))
        {
            data.hcCostForSC = int.Parse(hash["HctoSc"].ToString());
        }
        if (hash != null && hash.ContainsKey("HCtoenergy"))
        {
            data.hcCostForEnergy = int.Parse(hash["HCtoenergy"].ToString());
        }
        return data;
    }

    public override void AppendData(object normalData)
    {

    }

    public override void LoadModData()
    {
        if (EWDataManager.Instance.CurDataModJson == null)
        {
            return;
        }
        Hashtable hash = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
        if (hash == null || !hash.ContainsKey("ExchangeTimesData"))
        {
            return;
        }
        Hashtable root = hash["ExchangeTimesData"] as Hashtable;
        foreach (DictionaryEntry de in root)
        {
            HCExchangeTimeCost data = Parse(de);
            dataMap[data.time] = data;
        }
    }
}

/*
 * Loads energy kinds keyed by id, each with icon, name ids, price, recovery amount and recovery
 * interval. Mod data overrides entries by id. Fixed-key getters return the "stamina", "bp" and
 * "ap" entries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnergyData
{
    public string id;
    public string icon;
    public string nameIds;
    public int hcPrice;
    public int recoverAmount;
    public int recoverInterval;
}

public class EnergyDataList : DataObject
{
    private Dictionary<string, EnergyData> dataMap = new Dictionary<string,EnergyData>();

    public EnergyData GetStaminaData()
    {
        // The indexer throws KeyNotFoundException if no "stamina" entry was loaded, as do the "bp"
        // and "ap" getters for theirs.
        return dataMap["stamina"];
    }

	public EnergyData GetBpData() {
		return dataMap["bp"];
	}
	
	public EnergyData GetApData() {
		return dataMap["ap"];
	}
	
    public override void LoadBasicData(object normalData)
    {
        TextAsset jsonData = normalData as TextAsset;
        Hashtable dataTable = SydanoJson.jsonDecode(jsonData.text) as Hashtable;
        
        // Base loading clears the map. Mod loading does not, so mod entries add to or replace base
        // ones.
        dataMap.Clear();
        foreach (DictionaryEntry entry in dataTable)
        {
            EnergyData data = Parse(entry);
            if (data != null)
            {
                dataMap[data.id] = data;
            }
        }
    }

    public override void AppendData(object normalData)
    {
    }

    public override void LoadModData()
    {
        Hashtable allData = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
        string dataName = "EnergyData";
        if (allData == null || !allData.ContainsKey(dataName))
        {
            return;
        }
        Hashtable dataTable = allData[dataName] as Hashtable;
        foreach (DictionaryEntry entry in dataTable)
        {
            EnergyData data = Parse(entry);
            if (data != null)
            {
                dataMap[data.id] = data;
            }
        }
    }

    private EnergyData Parse(DictionaryEntry de)
    {
        Hashtable attributes = de.Value as Hashtable;
        if (attributes == null)
        {
            // Entries whose value is not a table are skipped by the callers.
            return null;
        }

		EnergyData data = new EnergyData();
        data.id = de.Key.ToString();
		// Only the price is optional. A missing RecoverAmount or RecoverInterval throws when
		// ToString is called on null.
		if (attributes.ContainsKey("EnergyHCPrice")) {
			data.hcPrice = int.Parse(attributes["EnergyHCPrice"].ToString());
		}
        // Icon and name ids become null when missing or not strings.
        data.icon = attributes["EnergyIcon"] as string;
        data.nameIds = attributes["EnergyNameIDS"] as string;
        data.recoverAmount = int.Parse(attributes["RecoverAmount"].ToString());
        data.recoverInterval = int.Parse(attributes["RecoverInterval"].ToString());
        return data;
    }
}

/*
 * Loads constellation configs and the crystal shop table from JSON. Constellations sit in a sorted
 * dictionary keyed by id. Each config's sockets are read from a nested table and sorted by socket
 * id. The shop maps crystal ids to price and VIP requirement, and GetShopDataForType filters it by
 * socket type through cached item display data. Both lists read mod data from their own section
 * and overwrite entries by id.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ConstellationDataList : DataObject
{
    /// <summary>
    /// Being sorted, the map enumerates configs in id order, so "c1" comes before "c2", whatever
    /// the JSON order.
    /// </summary>
    public SortedDictionary<string, ConstellationConfig> configMap = new SortedDictionary<string, ConstellationConfig>();

    public override void LoadBasicData(object normalData)
    {
        TextAsset jsonData = normalData as TextAsset;
        Hashtable dataTable = SydanoJson.jsonDecode(jsonData.text) as Hashtable;
        // Base loading clears the map. Mod loading does not, so mod configs add to or replace base
        // ones.
        configMap.Clear();
        
        foreach (DictionaryEntry entry in dataTable)
        {
            ConstellationConfig data = Parse(entry);
            configMap[data.id] = data;
        }
    }

    public override void AppendData(object normalData)
    {
    }

    public override void LoadModData()
    {
        Hashtable allData = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
        string dataName = "ConstellationData";
        if (allData == null || !allData.ContainsKey(dataName))
        {
            return;
        }
        Hashtable dataTable = allData[dataName] as Hashtable;
        foreach (DictionaryEntry entry in dataTable)
        {
            ConstellationConfig data = Parse(entry);
            configMap[data.id] = data;
        }
    }

    private ConstellationConfig Parse(DictionaryEntry de)
    {
        ConstellationConfig data = new ConstellationConfig();
        data.id = de.Key.ToString();
        data.sockets = new List<ConstellationConfig.Socket>();
        // Every config starts locked and with no sockets. Neither value is read from the data.
        data.unlocked = false;

        Hashtable attributes = de.Value as Hashtable;

        foreach (DictionaryEntry entry in attributes)
        {
            // Keys are compared in invariant lower case, so "NameIDS" and "nameids" both match.
            string key = entry.Key.ToString().ToLowerInvariant();
            // "descriptionids" is tested by its own if, apart from the else-if chain below. Each
            // key still matches at most one branch.
            if (key == "descriptionids")
            {
                data.descIds = entry.Value as string;
            }
			
			if (key == "shortdescids")
			{
				data.shortDescIds = entry.Value as string;
			}
            else if (key == "nameids")
            {
                data.nameIds = entry.Value as string;
            }
            else if (key == "image")
            {
                data.imagePath = entry.Value as string;
            }
            else if (key == "starprefab")
            {
                data.prefabPath = entry.Value as string;
            }
            else if (key == "lockids")
            {
                data.lockIds = entry.Value as string;
            }
            else if (key == "sockets")
            {
                // The sockets value must be a table, and each socket must have numeric "level" and
                // "type" fields, or parsing throws.
                Hashtable socketTable = entry.Value as Hashtable;
                foreach (DictionaryEntry ste in socketTable)
                {
                    ConstellationConfig.Socket socket = new ConstellationConfig.Socket();
                    socket.id = ste.Key as string;
                    Hashtable socketAtts = ste.Value as Hashtable;
                    // Parsed as a double and truncated, so "3" and "3.0" both give 3.
                    socket.enableLevel = (int)(double.Parse(socketAtts["level"].ToString()));
                    socket.type = (int)(double.Parse(socketAtts["type"].ToString()));
                    // Starts empty, so no socket holds a crystal right after loading.
                    socket.socketedId = string.Empty;
                    data.sockets.Add(socket);
                }
                // Sorts by id with string comparison, so "s10" comes before "s2".
                data.sockets.Sort((x, y) => x.id.CompareTo(y.id));
            }
        }

        return data;
    }
}

/// <summary>
/// One crystal shop row. Price and VIP level stay 0 when absent from the data.
/// </summary>
public class CrystalShopData
{
    public string crystalId;
    public int hcPrice;
	public int requiredVIPLevel;
}

public class CrystalShopDataList : DataObject
{
	private Dictionary<string, CrystalShopData> dataMap = new Dictionary<string, CrystalShopData>();

    public override void LoadBasicData(object normalData)
    {
        TextAsset jsonData = normalData as TextAsset;
        Hashtable dataTable = SydanoJson.jsonDecode(jsonData.text) as Hashtable;
        foreach (DictionaryEntry entry in dataTable)
        {
            CrystalShopData data = Parse(entry);
            // A duplicate crystal id replaces the earlier row.
            dataMap[data.crystalId] = data;
        }
    }

    public override void AppendData(object normalData)
    {
    }

    public override void LoadModData()
    {
        Hashtable allData = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
        // Mod rows are read from the "ConstellationShopData" section.
        string dataName = "ConstellationShopData";
        if (allData == null || !allData.ContainsKey(dataName))
        {
            return;
        }
        Hashtable dataTable = allData[dataName] as Hashtable;
        foreach (DictionaryEntry entry in dataTable)
        {
            CrystalShopData data = Parse(entry);
            dataMap[data.crystalId] = data;
        }
    }

    private CrystalShopData Parse(DictionaryEntry de)
    {
        CrystalShopData data = new CrystalShopData();
        data.crystalId = de.Key.ToString();
        Hashtable attributes = de.Value as Hashtable;
		// Both fields are optional: a missing HCPrice or RequireVIP leaves 0.
		if (attributes.ContainsKey("HCPrice")) {
			data.hcPrice = int.Parse(attributes["HCPrice"].ToString());
		}
		if (attributes.ContainsKey("RequireVIP")) {
			data.requiredVIPLevel = int.Parse(attributes["RequireVIP"].ToString());
		}
        return data;
    }

    public CrystalShopData GetShopData(string crystalId)
    {
        if (dataMap.ContainsKey(crystalId))
        {
            return dataMap[crystalId];
        }
        return null;
    }
	
	//-- for lobby's crystal trading
	public List<CrystalShopData> GetShopDataForType(int socketType)
	{
		// Display data combined from the gear, material and crystal files. Crystals with no
		// display entry are skipped below.
		ItemDisplayDataList list = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
		List<CrystalShopData> result = new List<CrystalShopData>();
		foreach(KeyValuePair<string, CrystalShopData> de in dataMap){
			ItemDisplayData idd = list.GetItemDisplayData(de.Key);
			if(idd!=null && idd.socketType==socketType){
				result.Add(de.Value);
			}
		}
		
		// Sorting by crystal id gives a fixed order that does not depend on the dictionary's
		// enumeration.
		result.Sort((x, y) => x.crystalId.CompareTo(y.crystalId));
		return result;
	}
}

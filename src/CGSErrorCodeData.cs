/*
 * Maps numeric error codes to name ids loaded from JSON, with mod data overriding entries that
 * have the same code. Each entry's key is parsed as the code, and an "ErrorCode" attribute,
 * matched without regard to case, replaces it. Callers look codes up through GetData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*************************************************************************************************************
 * class:           CGSErrorCodeData
 *************************************************************************************************************/
public class CGSErrorCodeData
{
    public int     ErrorCode;
    /// <summary>
    /// Stays empty unless a "nameids" attribute is present.
    /// </summary>
    public string  nameIds = string.Empty;
}

/*************************************************************************************************************
 * class:           CGSErrorCodeDataList
 *************************************************************************************************************/
public class CGSErrorCodeDataList : DataObject
{
    public Dictionary<int, CGSErrorCodeData> dataMap = new Dictionary<int, CGSErrorCodeData>();

	public CGSErrorCodeData GetData(int dataId)
	{
		// Returns null for a code that was never loaded.
		if (dataMap.ContainsKey(dataId)) {
			return dataMap[dataId];
		}
		return null;
	}
	
    public override void LoadBasicData(object normalData)
    {
        TextAsset jsonData = normalData as TextAsset;
        Hashtable dataTable = SydanoJson.jsonDecode(jsonData.text) as Hashtable;
        foreach (DictionaryEntry entry in dataTable)
        {
            CGSErrorCodeData data = Parse(entry);
            if (data != null)
            {
                dataMap[data.ErrorCode] = data;
            }
        }
    }

    public override void AppendData(object normalData)
    {
        // Parses into the same map without clearing it, so the added data overwrites matching
        // codes.
        LoadBasicData(normalData);
    }

    public override void LoadModData()
    {
        Hashtable allData = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
		string dataName = "CGSErrorCodeData";
        if (allData == null || !allData.ContainsKey(dataName))
        {
            return;
        }
        Hashtable dataTable = allData[dataName] as Hashtable;
        foreach (DictionaryEntry entry in dataTable)
        {
            CGSErrorCodeData data = Parse(entry);
            if (data != null)
            {
                dataMap[data.ErrorCode] = data;
            }
        }
    }

    private CGSErrorCodeData Parse(DictionaryEntry de)
    {
        string key = de.Key.ToString();
        Hashtable attributes = de.Value as Hashtable;
        CGSErrorCodeData data = new CGSErrorCodeData();
        // Parsed as a double and truncated, so the key "404.0" gives 404. A non-numeric key throws
        // FormatException.
        data.ErrorCode = (int)(double.Parse(key));
        
		// attributes must be a table with string keys, or the loop throws.
		foreach (string attrib in attributes.Keys) {
			// Matching ignores case, so "ErrorCode" and "errorcode" both set the code and override
			// the key-derived value.
			if (attrib.ToLower() == "errorcode") {
				data.ErrorCode = (int)(double.Parse(attributes[attrib].ToString()));
			}
			else if (attrib.ToLowerInvariant() == "nameids") {
                data.nameIds = attributes[attrib].ToString();
            }
		}
        return data;
    }
}

/*
 * Loads a key-value configuration table from JSON, keeping each entry's value both as text and as
 * a float. LoadBasicData builds a fresh dictionary from a TextAsset, and LoadModData then overlays
 * entries from the "PlayerBasicData" section of the current mod JSON, relying on that dictionary
 * already existing. Lookups return null for unknown keys.
 */
using System.Collections.Generic;

using UnityEngine;
using Hashtable = System.Collections.Hashtable;

public class PlayerBasicData
{
	public float configVal;
	public string configKey = string.Empty;
	public string configStrVal = string.Empty;
}

public class PlayerBasicDataList : DataObject
{
	private Dictionary<string, PlayerBasicData> basicCfgs;

	public PlayerBasicData GetPlayerBasicData(string key)
	{
		// Returns null when the key is absent; ContainsKey depends on this null result.
		if (basicCfgs.ContainsKey(key))
		{
			return basicCfgs[key];
		}
		return null;
	}

    public bool ContainsKey(string key)
    {
        if (GetPlayerBasicData(key) != null)
        {
            return true;
        }
        return false;
    }

	public override void LoadBasicData(System.Object normalData)
	{
		TextAsset text = normalData as TextAsset;
		Hashtable all = SydanoJson.jsonDecode(text.text) as Hashtable;

		// Replaces any earlier dictionary, so a second call discards previous entries, including
		// mod overrides.
		basicCfgs = new Dictionary<string, PlayerBasicData>();

		foreach (System .Collections.DictionaryEntry one in all)
		{
			PlayerBasicData basicData = new PlayerBasicData();

			basicData.configKey = one.Key as string;

			Hashtable value = one.Value as Hashtable;
			// Entries that are not tables or lack a "Value" key are still stored, with an empty
			// string and 0.
			if (value != null)
			{
				if (value.ContainsKey("Value"))
				{
					string strVal = value["Value"].ToString();
					basicData.configStrVal = strVal;
					// A "Value" that is not numeric text leaves configVal at 0.
					float.TryParse(strVal, out basicData.configVal);
				}
			}

			basicCfgs[basicData.configKey] = basicData;
		}
	}

	/// <summary>
	/// Does nothing, so additional assets are not merged into the table.
	/// </summary>
	public override void AppendData(System.Object normalData)
	{
	}

    public override void LoadModData()
    {
        Hashtable all = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;

        if (all == null || !all.ContainsKey("PlayerBasicData"))
        {
            return;
        }

        Hashtable all1 = all["PlayerBasicData"] as Hashtable;

        foreach (System.Collections.DictionaryEntry one in all1)
        {
            PlayerBasicData basicData = new PlayerBasicData();

            basicData.configKey = one.Key as string;

            Hashtable value = one.Value as Hashtable;
            if (value != null)
            {
                if (value.ContainsKey("Value"))
                {
                    string strVal = value["Value"].ToString();
                    basicData.configStrVal = strVal;
                    float.TryParse(strVal, out basicData.configVal);
                }
            }

            // Overwrites base entries with the same key and adds new ones.
            basicCfgs[basicData.configKey] = basicData;
        }
    }
}

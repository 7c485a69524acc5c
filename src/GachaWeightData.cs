/*
 * Describes per-live-op gacha weight tweaks for an item class and equipment part, and loads them
 * from JSON into a table keyed by entry id. The base, appended and mod sources are parsed
 * identically, and later loads overwrite by key. GetGachaWeightDataByLiveOpId lists the entries
 * for one live op.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GachaWeightData
{
	public string _id;
    public string _liveOpId;
	public string _gachaId;
    public RoleInfo.ItemClass _classType;
    public RoleInfo.EquipmentPartTypes _partType;
    /// <summary>
    /// Required: a missing PartFactor gives null, and the double cast throws.
    /// </summary>
    public int _partFactor;
    /// <summary>
    /// Color and its factor are optional and stay 0 when absent.
    /// </summary>
    public int _color;
    public int _colorFactor;
    public string _promtionTextKey;
}

public class GachaWeightDataObject : DataObject
{
    private Hashtable _dataList = new Hashtable();
	
	public GachaWeightDataObject()
	{
		
	}
    
    #region DataObject
	public override void LoadBasicData(object normalData)
	{
        TextAsset textAsset = normalData as TextAsset;
        Hashtable table = SydanoJson.jsonDecode(textAsset.text) as Hashtable;
        foreach (string key in table.Keys)
        {
            Hashtable rewardTable = table[key] as Hashtable;
            GachaWeightData newData = new GachaWeightData();
            newData._id = key;
            newData._liveOpId = rewardTable["LiveOpId"].ToString();
            newData._gachaId = rewardTable["GachaId"].ToString();
            // Class and Part are turned into enum values by RoleInfo helpers from their text.
            newData._classType = RoleInfo.GetItemClassFromString(rewardTable["Class"].ToString());
            newData._partType = RoleInfo.GetEquipmentPartTypeByName(rewardTable["Part"].ToString());
            // Truncated toward zero, so 2.7 becomes 2.
            newData._partFactor = (int)((double)rewardTable["PartFactor"]);
            if (rewardTable.ContainsKey("Color"))
            {
                newData._color = (int)((double)rewardTable["Color"]);
            }
            if (rewardTable.ContainsKey("ColorFactor"))
            {
                newData._colorFactor = (int)((double)rewardTable["ColorFactor"]);
            }
            newData._promtionTextKey = rewardTable["PromtionText"].ToString();
            // Key collisions on later loads replace the earlier entry.
            _dataList[key] = newData;
        }
	}
	
	public override void AppendData(object normalData)
	{
        LoadBasicData(normalData);
	}

    public override void LoadModData()
    {
        Hashtable root = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
        // Returns early, without change, when the mod JSON or its GachaWeightData section is
        // absent.
        if (root == null || !root.ContainsKey("GachaWeightData"))
        {
            return;
        }
        Hashtable table = root["GachaWeightData"] as Hashtable;
        foreach (string key in table.Keys)
        {
            Hashtable rewardTable = table[key] as Hashtable;
            GachaWeightData newData = new GachaWeightData();
            newData._id = key;
            newData._liveOpId = rewardTable["LiveOpId"].ToString();
            newData._gachaId = rewardTable["GachaId"].ToString();
            newData._classType = RoleInfo.GetItemClassFromString(rewardTable["Class"].ToString());
            newData._partType = RoleInfo.GetEquipmentPartTypeByName(rewardTable["Part"].ToString());
            newData._partFactor = (int)((double)rewardTable["PartFactor"]);
            if (rewardTable.ContainsKey("Color"))
            {
                newData._color = (int)((double)rewardTable["Color"]);
            }
            if (rewardTable.ContainsKey("ColorFactor"))
            {
                newData._colorFactor = (int)((double)rewardTable["ColorFactor"]);
            }
            newData._promtionTextKey = rewardTable["PromtionText"].ToString();
            _dataList[key] = newData;
        }
    }
    #endregion

    public List<GachaWeightData> GetGachaWeightDataByLiveOpId(string liveOpId)
    {
        List<GachaWeightData> result = new List<GachaWeightData>();
        // Linear scan over all entries; an unknown live op id returns an empty list.
        foreach(DictionaryEntry de in _dataList)
        {
            GachaWeightData data = de.Value as GachaWeightData;
            if(data._liveOpId.Equals(liveOpId))
            {
                result.Add(data);
            }
        }
        return result;
    }
}

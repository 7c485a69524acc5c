/*
 * Defines a gear set as an id, a name id and a list of piece-count thresholds, each paired with
 * one attribute bonus, and loads such sets from JSON into a dictionary keyed by set id.
 * LoadBasicData and LoadModData both hand every top-level entry to Parse. Parse builds the
 * threshold list, sorts it by count ascending, and returns null when the gearsets array is absent,
 * so such sets are skipped. Later loads replace sets with the same id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SetGearData
{
    public string id;
    public string nameId;
    public List<SetGearProp> gears;
    
    /// <summary>
    /// Relies on gears being sorted ascending by count, as Parse leaves it, so the last entry holds
    /// the largest threshold; an empty list makes the -1 index throw ArgumentOutOfRangeException.
    /// </summary>
    public int GetMaxCount() {
        return gears[gears.Count-1].count;
    }
    
    public class SetGearProp {
        public int count;
        public string attrName;
        public float attrValue;
    }
}

public class SetGearDataList : DataObject
{
    public Dictionary<string, SetGearData> gearsMap = new Dictionary<string, SetGearData>();

    public SetGearDataList()
    {        
    }
    
    /// <summary>
    /// Returns null for an unknown set id.
    /// </summary>
    public SetGearData GetSetGearData(string setGearId) {
        if(gearsMap.ContainsKey(setGearId)) {
            return gearsMap[setGearId];
        }
        return null;
    }
    
    #region from file
    public override void LoadBasicData(object normalData)
    {
        TextAsset t = normalData as TextAsset;
        Hashtable hash = SydanoJson.jsonDecode(t.text) as Hashtable;
        
        foreach(DictionaryEntry de in hash) {
            SetGearData sgData = Parse(de);
            if(sgData != null) {
                // Stored under the entry's JSON key through sgData.id, so a later entry with the
                // same key replaces the earlier set.
                gearsMap[sgData.id] = sgData;
            }
        }
    }
    #endregion
    #region from mod
    public override void AppendData(object normalData)
    {
        LoadBasicData(normalData);
    }
    
    public override void LoadModData()
    {
        Hashtable normalHash = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
        
        string jsonName = "SetGearData";
        
        if (normalHash == null || !normalHash.ContainsKey(jsonName))
            return;
        
        Hashtable dataHash = normalHash[jsonName] as Hashtable;
        
        foreach(DictionaryEntry de in dataHash) {
            SetGearData sgData = Parse(de);
            if(sgData != null) {
                gearsMap[sgData.id] = sgData;
            }
        }
    }
    #endregion
    
    private SetGearData Parse(DictionaryEntry de) {
        string id = de.Key.ToString();
        Hashtable hash = de.Value as Hashtable;
        SetGearData sgdata = new SetGearData();
        sgdata.id = id;
        // NameId is optional and stays null when absent.
        if(hash.ContainsKey("NameId")) {
            sgdata.nameId = hash["NameId"].ToString();
        }
        
        sgdata.gears = new List<SetGearData.SetGearProp>();
        
        // A set with no gearsets key, or one whose value isn't an array, yields null and is never
        // stored.
        if(!hash.ContainsKey("gearsets"))
            return null;
        
        ArrayList datas = hash["gearsets"] as ArrayList;
        if(datas == null) return null;
        for(int i=0; i<datas.Count; i++) {
            Hashtable propets = datas[i] as Hashtable;
            SetGearData.SetGearProp sgProp = new SetGearData.SetGearProp();
            if(propets.ContainsKey("count")) {
                // count goes through ToString and double.Parse, so both numeric and string JSON
                // values are accepted, and 3.7 truncates to 3.
                sgProp.count = (int)(double.Parse(propets["count"].ToString()));
            }
            if(propets.ContainsKey("attr_name")) {
                // attr_name stays null if its value isn't a string.
                sgProp.attrName = propets["attr_name"] as string;
            }
            if(propets.ContainsKey("attr_value")) {
                sgProp.attrValue = (float)(double.Parse(propets["attr_value"].ToString()));
            }
            
            sgdata.gears.Add(sgProp);
        }
        
        // Sorting by count ascending is what lets GetMaxCount take the last element; counts 4, 2,
        // 6 end up as 2, 4, 6. List.Sort is not stable, so entries with equal counts may end in
        // either order.
        sgdata.gears.Sort((SetGearData.SetGearProp x, SetGearData.SetGearProp y) => 
                    {
                            return x.count.CompareTo(y.count);
                    });
            
        
        return sgdata;
    }
    
}

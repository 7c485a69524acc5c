/*
 * Holds attack, defence and HP bonuses per equipment part for each training level, and loads them
 * from JSON into a dictionary keyed by training level. Parse reads one entry, taking the level
 * from its traininglevel field and treating every other key as an equipment part name whose enum
 * value indexes a ten-slot array. Both loaders store each parsed entry under that level, replacing
 * any previous one, and GetItemAttribute looks up a single part.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrainingAttrData
{
    public int _trainingLevel = 0;
    public Attribute[] _itemAttribute = new Attribute[10];

    public class Attribute
    {
        public int _attack = 0;
        public int _defence = 0;
        public int _hp = 0;
    };
}

public class TrainingAttrDataList : DataObject
{
    Dictionary<int, TrainingAttrData> _attrDataList = new Dictionary<int,TrainingAttrData>();

    public TrainingAttrDataList()
    {
    }
    
    #region from file
    public override void LoadBasicData(object normalData)
    {
        TextAsset t = normalData as TextAsset;
        
        Hashtable data = SydanoJson.jsonDecode(t.text) as Hashtable;
        
        foreach (DictionaryEntry de in data)
        {
            
            TrainingAttrData tdata = Parse(de);
            
            // Stored under the traininglevel field, not the JSON key; entries without that field
            // all land on level 0 and overwrite one another.
            _attrDataList[tdata._trainingLevel] = tdata;
            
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
        
        string jsonName = "TrainingAttributesData";
        
        if (normalHash == null || !normalHash.ContainsKey(jsonName))
            return;
        
        Hashtable data = normalHash[jsonName] as Hashtable;
        
        foreach (DictionaryEntry de in data)
        {
            TrainingAttrData tdata = Parse(de);
            
            _attrDataList[tdata._trainingLevel] = tdata;
            
        }
    }
    #endregion
    
    private TrainingAttrData Parse(DictionaryEntry de) {
        Hashtable hash = de.Value as Hashtable;
        
        TrainingAttrData tdata = new TrainingAttrData();
        
        foreach (string sk in hash.Keys)
        {
            
            if (sk.ToLower() == "traininglevel")
            {
                // Read with int.Parse of the text, so a fractional value throws.
                int level = int.Parse(hash[sk].ToString());
                tdata._trainingLevel = level;
            }
            else
            {
            
                // Part names are lowercased before the lookup, and the returned enum value must
                // lie in 0 to 9 to fit the array.
                int type = (int)RoleInfo.GetEquipmentPartTypeByName(sk.ToLower());
                
                Hashtable subhash = hash[sk] as Hashtable;
                
                // Parts missing from the entry stay null, and GetItemAttribute returns them as
                // null.
                tdata._itemAttribute[type] = new TrainingAttrData.Attribute();
                // Attack, Defence and Hp are matched case-sensitively and unboxed as double, so a
                // non-double value throws InvalidCastException.
                tdata._itemAttribute[type]._attack = (int)(double)subhash["Attack"];
                
                tdata._itemAttribute[type]._defence = (int)(double)subhash["Defence"];
                
                tdata._itemAttribute[type]._hp = (int)(double)subhash["Hp"];
            }
            
        }
        
        return tdata;
    }

    /// <summary>
    /// Returns null for an unknown level or a part never filled.
    /// </summary>
    public TrainingAttrData.Attribute GetItemAttribute(int level, RoleInfo.EquipmentPartTypes part)
    {
        if (_attrDataList.ContainsKey(level))
            return _attrDataList[level]._itemAttribute[(int)part];
        
        return null;
    }
}

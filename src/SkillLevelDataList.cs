/*
 * Loads skill-level rows from JSON into a dictionary keyed by each entry's top-level key, tracks
 * the highest level seen per skill id, and flags the row at that level with _isMaxLevel.
 * LoadBasicData, and AppendData through it, parses each entry, keeps the first row for any key and
 * updates skillMaxLevel. LoadModData applies the same field rules to the mod's SkillLevelData
 * section but overwrites rows by key and leaves skillMaxLevel as it was. Both end with
 * HandleMaxLevel, so the flag follows whatever skillMaxLevel holds at that point. Lookups go by
 * key, or by a linear search on skill id and level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillLevelDataList : DataObject
{
    /// <summary>
    /// Keyed by the JSON entry key, which need not equal _skillLevelId.
    /// </summary>
    public Dictionary<string, SkillLevelData> _dataList = new Dictionary<string, SkillLevelData>();

    /// <summary>
    /// Highest _level recorded per _skillId; only LoadBasicData writes it.
    /// </summary>
    Dictionary<string, int> skillMaxLevel = new Dictionary<string, int>();
    
    public SkillLevelDataList() : base()
    {
    }
    
    #region get config
    public SkillLevelData GetConfig(string id)
    {
        if (_dataList.ContainsKey(id))
            return _dataList[id];
        
        return null;
    }

    /// <summary>
    /// Linear scan over every row; if two rows share the skill id and level, whichever the
    /// enumeration reaches first is returned.
    /// </summary>
    public SkillLevelData GetDataWithIdLevel(string skillId, int level)
    {
        foreach (SkillLevelData data in _dataList.Values)
        {
            if (data._skillId == skillId && data._level == level)
            {
                return data;
            }
        }
        
        return null;
    }
    #endregion
    
    /// <summary>
    /// Sets _isMaxLevel on the row at each skill's recorded max level; it only sets the flag and
    /// never clears it, so a row flagged earlier keeps the flag.
    /// </summary>
    private void HandleMaxLevel()
    {
        foreach (string skillId in skillMaxLevel.Keys)
        {
            int maxLevel = skillMaxLevel[skillId];
            
            SkillLevelData data = GetDataWithIdLevel(skillId, maxLevel);
            
            if (data != null)
                data._isMaxLevel = true;
        }
    }
    
    /// <summary>
    /// Returns 0 for a skill id never seen by LoadBasicData.
    /// </summary>
    public int GetMaxSkillLevel(string skillId)
    {
        if (skillMaxLevel.ContainsKey(skillId))
            return skillMaxLevel[skillId];
        else
        return 0;
        
    }
    
    #region from file
    public override void LoadBasicData(object normalData)
    {
        TextAsset t = normalData as TextAsset;
        Hashtable datalist = SydanoJson.jsonDecode(t.text) as Hashtable;
        
        foreach (string key in datalist.Keys)
        {
            SkillLevelData data = new SkillLevelData();
            
            Hashtable hash = datalist[key] as Hashtable;
            foreach (string k in hash.Keys)
            {
                // Field keys are compared after lowercasing, so SkillId and skillid both match;
                // unrecognised keys are ignored.
                if (k.ToLowerInvariant() == "skilllevelid")
                    data._skillLevelId = hash[k] as string;
                else if (k.ToLowerInvariant() == "skillid")
                    data._skillId = hash[k] as string;
                else if (k.ToLower() == "level")
                    data._level = (int)((double)(hash[k]));
                else if (k.ToLower() == "costsc")
                    data._costSc = (int)((double)(hash[k]));
                else if (k.ToLowerInvariant() == "costitem")
                    data._costItem = hash[k] as string;
                else if (k.ToLowerInvariant() == "costitemcount")
                    data._costItemCount = (int)((double)(hash[k]));
                else if (k.ToLower() == "unlocklevel")
                    data._unlockLevel = int.Parse(hash[k].ToString());
                else if (k.ToLower() == "cooldowntime")
                    data._CD = (float)((double)(hash[k]));
                else if (k.ToLower() == "damagescale")
                    data._skillDamageScale = (float)((double)(hash[k]));
                else if (k.ToLower() == "elementaltype")
                {
                    // Element names are matched case-insensitively, and any other string leaves
                    // NONE.
                    ELEMENT_TYPE type = ELEMENT_TYPE.NONE;
                    string typeString = hash[k].ToString();
                    if (typeString.ToLower() == "fire")
                        type = ELEMENT_TYPE.FIRE;
                    else if (typeString.ToLower() == "ice")
                        type = ELEMENT_TYPE.ICE;
                    else if (typeString.ToLower() == "lightning")
                        type = ELEMENT_TYPE.LIGHTNING;
                    else if (typeString.ToLower() == "poison")
                        type = ELEMENT_TYPE.POISON;
                    
                    data._elementType = type;
                }
                else if (k.ToLower() == "ragescale")
                    data._changeFormPointScale = (float)((double)(hash[k]));
                else if (k.ToLower() == "l2sascale")
                    data._lv2SAPointHPPerc = (float)((double)(hash[k]));
                else if (k.ToLower() == "l2sadamagereducescale")
                    data._lv2SADamageReduce = (float)((double)(hash[k]));
                else if (k.ToLower() == "superarmordestroyscale")
                    data._superArmorDestroyScale = (float)((double)(hash[k]));
                else if (k.ToLower() == "ragecost")
                    data._rageCost = (int)((double)(hash[k]));
                else if (k.ToLower() == "bulletcount")
                    data._bulletCount = (int)((double)(hash[k]));
                else if (k.ToLower() == "bulletdamagescale")
                    data._bulletDamageScale = (float)((double)(hash[k]));
                else if (k.ToLower() == "bulletradiusscale")
                    data._bulletRadiusScale = (float)((double)(hash[k]));
                else if (k.ToLower() == "para1value")
                    data._para1Value = (float)((double)(hash[k]));
                else if (k.ToLower() == "para2value")
                    data._para2Value = (float)((double)(hash[k]));
                else if (k.ToLower() == "para3value")
                    data._para3Value = (float)((double)(hash[k]));
                else if (k.ToLowerInvariant() == "descriptionids")
                    data._descriptionIds = hash[k] as string;
            }
            // The first row loaded for a key is kept; a later file with the same key is ignored
            // here, whereas LoadModData overwrites.
            if (!_dataList.ContainsKey(key))
            {
                _dataList[key] = data;
                
                // Keeps the highest level per skill; rows at levels 1, 3 and 2 of one skill leave
                // 3 recorded.
                if(!skillMaxLevel.ContainsKey(data._skillId)){
                    skillMaxLevel[data._skillId] = data._level;
                }
                else if(data._level > skillMaxLevel[data._skillId])
                    skillMaxLevel[data._skillId] = data._level;
            }
        }
        
        // Runs after every row is in, so the row at each max level can be found.
        HandleMaxLevel();
    }
    #endregion
    #region from mod
    public override void AppendData(object normalData)
    {
        // Goes through the same first-wins path, so it only adds rows with new keys and can raise
        // a skill's recorded max level.
        LoadBasicData(normalData);
    }
    
    public override void LoadModData()
    {
        // A null mod JSON is caught here before decoding is attempted.
        if (EWDataManager.Instance.CurDataModJson == null)
            return;
        Hashtable normalHash = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
        if (normalHash == null || !normalHash.ContainsKey("SkillLevelData"))
            return;
        Hashtable datalist = normalHash["SkillLevelData"] as Hashtable;
        foreach (string key in datalist.Keys)
        {
            Hashtable hash = datalist[key] as Hashtable;
            SkillLevelData data = new SkillLevelData();
            foreach (string k in hash.Keys)
            {
                if (k.ToLowerInvariant() == "skilllevelid")
                    data._skillLevelId = hash[k] as string;
                else if (k.ToLowerInvariant() == "skillid")
                    data._skillId = hash[k] as string;
                else if (k.ToLower() == "level")
                    data._level = (int)((double)hash[k]);
                else if (k.ToLower() == "costsc")
                    data._costSc = (int)((double)hash[k]);
                else if (k.ToLowerInvariant() == "costitem")
                    data._costItem = hash[k] as string;
                else if (k.ToLowerInvariant() == "costitemcount")
                    data._costItemCount = (int)((double)hash[k]);
                else if (k.ToLower() == "unlocklevel")
                    data._unlockLevel = int.Parse(hash[k].ToString());
                else if (k.ToLower() == "cooldowntime")
                    data._CD = (float)((double)hash[k]);
                else if (k.ToLower() == "damagescale")
                    data._skillDamageScale = (float)((double)hash[k]);
                else if (k.ToLower() == "elementaltype")
                {
                    ELEMENT_TYPE type = ELEMENT_TYPE.NONE;
                    string typeString = hash[k].ToString();
                    if (typeString.ToLower() == "fire")
                        type = ELEMENT_TYPE.FIRE;
                    else if (typeString.ToLower() == "ice")
                        type = ELEMENT_TYPE.ICE;
                    else if (typeString.ToLower() == "lightning")
                        type = ELEMENT_TYPE.LIGHTNING;
                    else if (typeString.ToLower() == "poison")
                        type = ELEMENT_TYPE.POISON;
                
                    data._elementType = type;
                }
                else if (k.ToLower() == "ragescale")
                    data._changeFormPointScale = (float)((double)hash[k]);
                else if (k.ToLower() == "l2sascale")
                    data._lv2SAPointHPPerc = (float)((double)hash[k]);
                else if (k.ToLower() == "l2sadamagereducescale")
                    data._lv2SADamageReduce = (float)((double)hash[k]);
                else if (k.ToLower() == "superarmordestroyscale")
                    data._superArmorDestroyScale = (float)((double)hash[k]);
                else if (k.ToLower() == "ragecost")
                    data._rageCost = (int)((double)hash[k]);
                else if (k.ToLower() == "bulletcount")
                    data._bulletCount = (int)((double)hash[k]);
                else if (k.ToLower() == "bulletdamagescale")
                    data._bulletDamageScale = (float)((double)hash[k]);
                else if (k.ToLower() == "bulletradiusscale")
                    data._bulletRadiusScale = (float)((double)hash[k]);
                else if (k.ToLower() == "para1value")
                    data._para1Value = (float)((double)hash[k]);
                else if (k.ToLower() == "para2value")
                    data._para2Value = (float)((double)hash[k]);
                else if (k.ToLower() == "para3value")
                    data._para3Value = (float)((double)hash[k]);
                else if (k.ToLowerInvariant() == "descriptionids")
                    data._descriptionIds = hash[k] as string;
            }
            // skillMaxLevel is not updated here, so GetMaxSkillLevel and the flag set below keep
            // using the levels recorded by the base loads.
            _dataList[key] = data;
        }
        // Needed because replacement rows are new objects whose _isMaxLevel starts false.
        HandleMaxLevel();
    }
    #endregion
}

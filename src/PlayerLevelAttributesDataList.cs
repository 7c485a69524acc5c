/*
 * Loads per-level player XP and role-based attack, defence and HP tables from JSON into a
 * Hashtable keyed by integer level, and answers lookups by level. LoadBasicData reads a TextAsset,
 * AppendData repeats the same parse for a further asset, and LoadModData reads the
 * PlayerLevelAttributesData section of the current mod JSON. All three replace any existing entry
 * for the same level whole rather than merging fields. The two getters read that shared table and
 * fall back to 0 or null when a level was never loaded.
 */
using System;
using System.Collections;
using UnityEngine;

public class PlayerLevelAttributesDataList : DataObject
{
    /// <summary>
    /// Keys are boxed ints from int.Parse of the JSON keys; the getters pass int arguments, which
    /// box to equal keys, so the JSON key "3" is found by a lookup for 3.
    /// </summary>
    Hashtable _attrDataList = new Hashtable();
    public PlayerLevelAttributesDataList() : base()
    {
    }
    
    #region from file
    public override void LoadBasicData(object normalData)
    {
        TextAsset t = normalData as TextAsset;
        Hashtable data = SydanoJson.jsonDecode(t.text) as Hashtable;
        
        foreach (string key in data.Keys)
        {
            Hashtable hash = data[key] as Hashtable;
            PlayerLevelAttributesData attrData = new PlayerLevelAttributesData();
            // The JSON key must be a plain integer string such as "12"; anything else makes
            // int.Parse throw partway through loading.
            int level = int.Parse(key);
            
            _attrDataList[level] = attrData;
            
            foreach (string sk in hash.Keys)
            {
                if (sk.ToLower() == "xp")
                {
                    // The value is unboxed as double and then truncated, so 150.0 becomes 150; a
                    // value boxed as any other type throws InvalidCastException.
                    int xp = (int)((double)(hash[sk]));
                    attrData._xp = xp;
                }
                else
                {
                    // Every key other than xp is treated as a role type name, and its enum value
                    // is used directly as an index into the four-slot array, so it must be 0 to 3.
                    int type = (int)RoleInfo.ConvertRoleTypeFromStrToEnum(sk.ToLower());
                    Hashtable subhash = hash[sk] as Hashtable;
                    // Each role slot gets a fresh Attribute; slots for roles missing from the JSON
                    // stay null, and GetPlayerLevelAttribute returns them as null.
                    attrData._itemAttribute[type] = new PlayerLevelAttributesData.Attribute();
                    // Attack, Defence and Hp are matched case-sensitively, unlike the outer xp and
                    // role keys, which are lowercased first.
                    attrData._itemAttribute[type]._attack = (int)(double)subhash["Attack"];
                    attrData._itemAttribute[type]._defence = (int)(double)subhash["Defence"];
                    attrData._itemAttribute[type]._hp = (int)(double)subhash["Hp"];
                }
            }
        }
    }
    #endregion
    #region from mod
    public override void AppendData(object normalData)
    {
        // Parses the extra asset with the same rules, so levels it contains replace earlier ones
        // and all other levels are kept.
        LoadBasicData(normalData);
    }
    
    public override void LoadModData()
    {
        Hashtable normalHash = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
        
        // With no mod JSON, a non-object result or no PlayerLevelAttributesData section, the data
        // already loaded stays as it is.
        if (normalHash == null || !normalHash.ContainsKey("PlayerLevelAttributesData"))
            return;
        
        Hashtable data = normalHash["PlayerLevelAttributesData"] as Hashtable;
        
        foreach (string key in data.Keys)
        {
            Hashtable hash = data[key] as Hashtable;
            PlayerLevelAttributesData attrData = new PlayerLevelAttributesData();
            int level = int.Parse(key);
            
            // A mod entry replaces the whole level, so roles it leaves out become null even if the
            // base file defined them.
            _attrDataList[level] = attrData;
            
            foreach (string sk in hash.Keys)
            {
                if (sk.ToLower() == "xp")
                {
                    int xp = (int)((double)(hash[sk]));
                    attrData._xp = xp;
                }
                else
                {
                    int type = (int)RoleInfo.ConvertRoleTypeFromStrToEnum(sk.ToLower());
                    Hashtable subhash = hash[sk] as Hashtable;
                    attrData._itemAttribute[type] = new PlayerLevelAttributesData.Attribute();
                    attrData._itemAttribute[type]._attack = (int)(double)subhash["Attack"];
                    attrData._itemAttribute[type]._defence = (int)(double)subhash["Defence"];
                    attrData._itemAttribute[type]._hp = (int)(double)subhash["Hp"];
                }
            }
        }
    }
    #endregion
    
    /// <summary>
    /// Returns 0 both for an unknown level and for a level whose JSON had no xp key.
    /// </summary>
    public int GetPlayerLevelXp(int level)
    {
        if (_attrDataList.ContainsKey(level))
            return (_attrDataList[level] as PlayerLevelAttributesData)._xp;
        return 0;
    }
    
    /// <summary>
    /// Returns null for an unknown level or a role slot never filled; the role's enum value has to
    /// fall within the four array slots.
    /// </summary>
    public PlayerLevelAttributesData.Attribute GetPlayerLevelAttribute(int level, EW_CONST.ROLETYPE type)
    {
        if (_attrDataList.ContainsKey(level))
            return (_attrDataList[level] as PlayerLevelAttributesData)._itemAttribute[(int)type];
        return null;
    }
}

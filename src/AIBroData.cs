/*
 * Loads AI tuning rows from JSON into a table keyed by the level as a string. Mod rows overwrite
 * base rows that have the same key, and a lookup turns the integer level into that string key.
 * GetSkills returns the skill string stored for a role.
 */
using UnityEngine;
using System.Collections;
using static EW_CONST;

public class AIBroData : object
{
	public int					_aiLevel;
	public float				_psRatio;
	public string				_warriorSkill;
	public string				_assassinSkill;
	public string				_mageSkill;
	public string				_paladinSkill;
	public bool					_rageMode;
	
	public string GetSkills(ROLETYPE roleType)
	{
		switch (roleType) {
		case ROLETYPE.WARRIOR:		return _warriorSkill;
		case ROLETYPE.ASSASSIN:		return _assassinSkill;
		case ROLETYPE.MAGE:			return _mageSkill;
		case ROLETYPE.PALADIN:		return _paladinSkill;
		// Unlisted role types get an empty string, not null.
		default:					return string.Empty;
		}
	}
}

public class AIBroDataObject : DataObject
{
	private Hashtable					_dataList = new Hashtable();
	
    public override void LoadBasicData(object normalData)
    {
		TextAsset jsonData = normalData as TextAsset;
		// The (int)(double) and (float)(double) casts below need each numeric field to be a boxed
		// double. A missing key or any other boxed type throws.
		Hashtable dataTable = SydanoJson.jsonDecode(jsonData.text) as Hashtable;
		
		foreach (string level in dataTable.Keys) {
			Hashtable basicData = dataTable[level] as Hashtable;
			AIBroData data = new AIBroData();
			data._aiLevel = (int)(double)basicData["AILevel"];
			data._psRatio = (float)(double)basicData["PSRatio"];
			// Any nonzero RageMode turns rage on, so 2 becomes true.
			data._rageMode = ((int)(double)basicData["RageMode"] == 0) ? false : true;
			data._warriorSkill = basicData["WarriorSkill"].ToString();
			data._assassinSkill = basicData["AssasinSkill"].ToString();
			data._mageSkill = basicData["MageSkill"].ToString();
			data._paladinSkill = basicData["PaladinSkill"].ToString();
			
			// A later row with the same level replaces the earlier one.
			_dataList[level] = data;
		}
    }

    public override void AppendData(object normalData)
    {
        // Parses into the same table without clearing it, so overlapping levels are overwritten.
        LoadBasicData(normalData);
    }

    public override void LoadModData()
    {
		Hashtable allData = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
		if (allData == null || !allData.ContainsKey("AIBroData")) {
			return;
		}
		Hashtable dataTable = allData["AIBroData"] as Hashtable;
        foreach (string level in dataTable.Keys) {
			Hashtable basicData = dataTable[level] as Hashtable;
			AIBroData data = new AIBroData();
			data._aiLevel = (int)(double)basicData["AILevel"];
			data._psRatio = (float)(double)basicData["PSRatio"];
			data._rageMode = ((int)(double)basicData["RageMode"] == 0) ? false : true;
			// Uses a (string) cast where base loading calls ToString, so a null field stays null
			// here instead of throwing.
			data._warriorSkill = (string)basicData["WarriorSkill"];
			data._assassinSkill = (string)basicData["AssasinSkill"];
			data._mageSkill = (string)basicData["MageSkill"];
			data._paladinSkill = (string)basicData["PaladinSkill"];
			
			_dataList[level] = data;
		}
    }
	
	public AIBroData GetAIBroDataByAILevel(int level)
	{
		// Level 3 looks up the key "3". Returns null when that level was never loaded.
		string levelStr = level.ToString();
		if (_dataList.ContainsKey(levelStr)) {
			return _dataList[levelStr] as AIBroData;
		}
		return null;
	}
}

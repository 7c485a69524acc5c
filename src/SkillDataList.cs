/*
 * Loads skill definitions from JSON into a dictionary keyed by skill ID, with each top-level key
 * one skill. Its fields are matched by name, ignoring case, to fill class, name IDs, icon,
 * visibility, order and passivity. LoadBasicData and AppendData leave an existing entry for a key
 * unchanged. LoadModData, which reads the "SkillData" section of the current mod JSON, replaces
 * such entries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkillDataList : DataObject
{
	public Dictionary<string, SkillData> _dataList = new Dictionary<string, SkillData>();
	
	public SkillData GetSkillData(string sid)
	{
		// An unknown ID gives null rather than throwing.
		if (_dataList.ContainsKey(sid))
		{
			return _dataList[sid];
		}
		return null;
	}

	public override void LoadBasicData(object normalData)
	{
		TextAsset text = normalData as TextAsset;
		Hashtable hashData = SydanoJson.jsonDecode(text.text) as Hashtable;
		foreach (string skillKey in hashData.Keys)
		{
			SkillData sd = new SkillData();
			// For a key already present, sd is filled below but never stored, so the existing
			// entry stays as it was.
			if (!_dataList.ContainsKey(skillKey))
			{
				_dataList[skillKey] = sd;
			}
			sd._skillId = skillKey;
			Hashtable item_param = hashData[skillKey] as Hashtable;
			if (item_param != null)
			{
				foreach (string param in item_param.Keys)
				{
					if (param.ToLower() == "class")
					{
						sd._class = item_param[param].ToString();
					}
					else if (param.ToLowerInvariant() == "nameids")
					{
						sd._nameIds = item_param[param].ToString();
					}
					else if (param.ToLower() == "skilltype")
					{
						int type = (int)((double)item_param[param]);
						// skillType arrives as a JSON number (double); only the value 2 marks a
						// passive skill, and any other value means active.
						sd._isPassive = type == 2 ? true : false;
					}
					else if (param.ToLowerInvariant() == "icon")
					{
						sd._iconName = item_param[param].ToString();
					}
					else if (param.ToLowerInvariant() == "isvisible")
					{
						// Parsed from its string form, so either a number or a numeric string is
						// accepted; fractions are truncated, so 3.7 gives 3.
						sd._isVisible = (int)(double.Parse(item_param[param].ToString()));
					}
					else if (param.ToLower() == "order")
					{
						sd._showOrder = (int)(double.Parse(item_param[param].ToString()));
					}
				}
			}
		}
	}

	public override void AppendData(object normalData)
	{
		this.LoadBasicData(normalData);
	}

	public override void LoadModData()
	{
		// Without mod JSON, or without a "SkillData" section, the dictionary is left as loaded.
		if (EWDataManager.Instance.CurDataModJson == null)
		{
			return ;
		}

		Hashtable hashTable = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
		if (hashTable == null || !hashTable.ContainsKey("SkillData"))
		{
			return ;
		}
		Hashtable hashData = hashTable["SkillData"] as Hashtable;
		foreach (string skillKey in hashData.Keys)
		{
			SkillData sd = new SkillData();
			sd._skillId = skillKey;
			Hashtable item_param = hashData[skillKey] as Hashtable;
			if (item_param != null)
			{
				foreach (string param in item_param.Keys)
				{
					if (param.ToLower() == "class")
					{
						sd._class = item_param[param].ToString();
					}
					else if (param.ToLowerInvariant() == "nameids")
					{
						sd._nameIds = item_param[param].ToString();
					}
					else if (param.ToLowerInvariant() == "isvisible")
					{
						sd._isVisible = (int)(double.Parse(item_param[param].ToString()));
					}
					else if (param.ToLower() == "skilltype")
					{
						int type = (int)((double)item_param[param]);
						sd._isPassive = type == 2 ? true : false;
					}
					else if (param.ToLowerInvariant() == "icon")
					{
						sd._iconName = item_param[param].ToString();
					}
					else if (param.ToLower() == "order")
					{
						sd._showOrder = (int)(double.Parse(item_param[param].ToString()));
					}
					
				}
			}
			// This overwrites any existing entry with a fresh SkillData, so fields the mod omits
			// fall back to their defaults.
			_dataList[skillKey] = sd;
		}
	}
}

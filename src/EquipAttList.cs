/*
 * Keeps a list of equipment attributes, each a hit parameter with a value and a nature flag.
 * Attributes are added by enum or by its name, and the list can be saved to and loaded from a
 * Hashtable for JSON. LoadFromJson replaces the whole list, while CheckWithJson compares a saved
 * table against it entry by entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class EquipAttList : ScriptableObject
{
	public List<EquipAttributes> _list = new List<EquipAttributes>();

	public int GetCount()
	{
		return _list.Count;
	}

	public void AddAttribute(string type, double val, bool isNature)
	{
		object en = null;
		try
		{
			// An unknown name makes Enum.Parse throw; the attribute is logged and not added.
			en = System.Enum.Parse(typeof(EW_HIT_PARAMS), type);
		}
		catch
		{
			LoggerSingleton<AppLogger>.Error("AddAttribute:" + type + " " + val + " " + isNature);
			return;
		}
		if (en == null)
		{
			return;
		}
		EW_HIT_PARAMS e = (EW_HIT_PARAMS)((int)en);
		
		EquipAttributes ea = new EquipAttributes();
		ea.HitParames = e;
		ea.HitValues = (float)val;
		ea.IsNature = isNature;
		// GSValues keeps the full double, while HitValues is rounded to float.
		ea.GSValues = val;
		_list.Add(ea);
	}
	
	public void AddAttribute(EW_HIT_PARAMS type, double val, bool isNature)
	{
		EquipAttributes ea = new EquipAttributes();
		ea.HitParames = type;
		ea.HitValues = (float)val;
		ea.IsNature = isNature;
		ea.GSValues = val;
		_list.Add(ea);
	}

	//保存装备属性
	public void SaveToJson(Hashtable saveObject)
	{
		ArrayList hatts = new ArrayList();
		foreach (EquipAttributes ea in _list)
		{
			Hashtable htEA = new Hashtable();
			htEA["HitParames"] = ea.HitParames.ToString();
			htEA["HitValues"] = ea.HitValues;
			// The flag is saved as 1 or 0; loading reads it back as a double and casts it to int
			// before testing for 1.
			htEA["IsNature"] = ea.IsNature ? 1 : 0;
			hatts.Add(htEA);
		}
		saveObject["_list"] = hatts;
	}

	public void LoadFromJson(Hashtable saveObject)
	{
		ArrayList hatts = (ArrayList)saveObject["_list"];
		_list.Clear();
		foreach (object oea in hatts)
		{
			Hashtable htEA = (Hashtable)oea;
			EquipAttributes ea = new EquipAttributes();
			ea.HitParames = (EW_HIT_PARAMS)(System.Enum.Parse(typeof(EW_HIT_PARAMS), (string)htEA["HitParames"]));
			ea.HitValues = (float)((double)htEA["HitValues"]);
			ea.IsNature = ((int)((double)htEA["IsNature"])) == 1;
			// GSValues is restored from the saved float value, so precision beyond float is lost
			// after a save and load.
			ea.GSValues = (double)htEA["HitValues"];
			_list.Add(ea);
		}
	}
	
	public bool CheckWithJson(Hashtable ht)
	{
		ArrayList hatts = (ArrayList)ht["_list"];
		// Differing counts fail at once; otherwise order matters, because item i is compared only
		// with saved item i.
		if(hatts.Count != _list.Count)
		{
			return false;
		}
		
		for (int i = 0; i < hatts.Count; ++i)
		{
			Hashtable htEA = (Hashtable)hatts[i];
			EquipAttributes ea = _list[i];
			if (ea.HitParames != (EW_HIT_PARAMS)(System.Enum.Parse(typeof(EW_HIT_PARAMS), (string)htEA["HitParames"])))
			{
				return false;
			}
			if (ea.HitValues != (float)((double)htEA["HitValues"]))
			{
				return false;
			}
			if (ea.IsNature != (((int)((double)htEA["IsNature"])) == 1))
			{
				return false;
			}
		}
		
		return true;
	}
}

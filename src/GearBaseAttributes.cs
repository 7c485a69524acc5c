/*
 * Loads per-part gear factors (HpFactor, AttackFactor, DefenceFactor, GsParameter) from JSON into
 * a table keyed by the lowercased part name. Entries from the GearParametersData section of the
 * mod JSON overwrite base entries. Lookups by part name ignore case.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class GearBaseAttributesData
{
	public float HpFactor;
	public float AttackFactor;
	public float DefenceFactor;
	public int GsParameter;
}

public class GearBaseAttributesDataList : DataObject {
	
	Hashtable _dataList = new Hashtable();
	
	public override void LoadBasicData(object normalData) {
		TextAsset jsonFile = normalData as TextAsset;
		Hashtable root = SydanoJson.jsonDecode(jsonFile.text) as Hashtable;
		foreach (string key in root.Keys)
		{
			GearBaseAttributesData data = new GearBaseAttributesData();
			Hashtable dataInfo = root[key] as Hashtable;
			data.HpFactor = (float)((double)dataInfo["HpFactor"]);
			data.AttackFactor = (float)((double)dataInfo["AttackFactor"]);
			data.DefenceFactor = (float)((double)dataInfo["DefenceFactor"]);
			data.GsParameter = (int)((double)dataInfo["GsParameter"]);
			// Lowercasing here and in the lookup makes keys that differ only in case overwrite
			// each other.
			_dataList[key.ToLower()] = data;
		}
		
	}
	
	public override void AppendData(object normalData){ this.LoadBasicData(normalData); }
	public override void LoadModData(){
		Hashtable modJson = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
		if(modJson == null || !modJson.ContainsKey("GearParametersData")){
			return;
		}
		Hashtable root = modJson["GearParametersData"] as Hashtable;
		foreach(string key in root.Keys){
			GearBaseAttributesData data = new GearBaseAttributesData();
			Hashtable dataInfo = root[key] as Hashtable;
			data.HpFactor = (float)((double)dataInfo["HpFactor"]);
			data.AttackFactor = (float)((double)dataInfo["AttackFactor"]);
			data.DefenceFactor = (float)((double)dataInfo["DefenceFactor"]);
			data.GsParameter = (int)((double)dataInfo["GsParameter"]);
			_dataList[key.ToLower()] = data;
		}
	}

	/// <summary>
	/// For example, Helmet and helmet find the same entry. Returns null for an unknown part, and a
	/// null partName throws.
	/// </summary>
	public GearBaseAttributesData GetGearBaseAttributesData(string partName){
		if(_dataList.ContainsKey(partName.ToLower())){
			return _dataList[partName.ToLower()] as GearBaseAttributesData;
		}
		return null;
	}
}

/*
 * Loads named config entries, each a type string and a value string, into _dataList keyed by entry
 * id. They come from a TextAsset and from the GlobalConfigData section of the mod JSON, and later
 * loads overwrite entries with the same key.
 */
using UnityEngine;
using System.Collections;

public class GlobalConfigData
{
	public string _id;
	public string _type;
	public string _value;
}

public class GlobalConfigDataObject : DataObject
{
	public Hashtable _dataList = new Hashtable();
	public override void LoadBasicData(object normalData)
	{
		TextAsset jsonFile = normalData as TextAsset;
		Hashtable root = SydanoJson.jsonDecode(jsonFile.text) as Hashtable;
		foreach (string key in root.Keys)
		{
			Hashtable dataInfo = root[key] as Hashtable;
			GlobalConfigData data = new GlobalConfigData();
			data._id = key;
			// Both fields are stored with ToString, so a numeric value is kept as its decoded
			// text. A missing type or value throws NullReferenceException.
			data._type = dataInfo["type"].ToString();
			data._value = dataInfo["value"].ToString();
			_dataList[key] = data;
		}
	}
	public override void AppendData(object normalData){ this.LoadBasicData(normalData); }
	public override void LoadModData(){
		Hashtable modJson = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
		if(modJson == null || !modJson.ContainsKey("GlobalConfigData")){
			return;
		}
		Hashtable root = modJson["GlobalConfigData"] as Hashtable;
		foreach(string key in root.Keys){
			Hashtable dataInfo = root[key] as Hashtable;
			GlobalConfigData data = new GlobalConfigData();
			data._id = key;
			data._type = dataInfo["type"].ToString();
			data._value = dataInfo["value"].ToString();
			_dataList[key] = data;
		}
	}
}

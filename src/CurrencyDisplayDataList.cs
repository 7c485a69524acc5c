/*
 * Loads currency display records from JSON into a dictionary keyed by id. LoadBasicData builds the
 * field-to-JSON-key mapping and the base dictionary. LoadModData then overlays entries from the
 * current data mod, so it must run after LoadBasicData. Lookups go through GetCurrencyData and
 * IsCurrency.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CurrencyDisplayDataList : DataObject
{
	protected Dictionary<string, CurrencyData> _currencyDic;

	/// <summary>
	/// Static mapping from CurrencyData field names to JSON keys, shared by all instances and
	/// rebuilt on each LoadBasicData call.
	/// </summary>
	protected static Hashtable _currencyDataTable;

	public override void LoadBasicData(object normalData)
	{
		_currencyDataTable = new Hashtable();
		_currencyDic = new Dictionary<string, CurrencyData>();
		
		_currencyDataTable.Add("_id", "Id");			
		_currencyDataTable.Add("_type", "Type");
		_currencyDataTable.Add("_rareLevel", "RareLevel");
		_currencyDataTable.Add("_icon", "Icon");
		_currencyDataTable.Add("_hudIcon", "HudIcon");
		
		TextAsset textAsset = normalData as TextAsset;
		Hashtable jsonData = SydanoJson.jsonDecode(textAsset.text) as Hashtable;
		foreach (DictionaryEntry de in jsonData)
		{
			CurrencyData currencyData = SerializableHashtable.LoadFromHashtable(de.Value as Hashtable, _currencyDataTable
			                                                                   , typeof(CurrencyData)) as CurrencyData;
			// The JSON object key, not any Id field, becomes the record's id.
			currencyData._id = de.Key as string;
			_currencyDic.Add(currencyData._id, currencyData);	
		}
	}
	
	public override void AppendData(object normalData)
	{
	}
	
	public override void LoadModData()
	{
		Hashtable curDataModJsonHt = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
		// Without mod JSON or a CurrencyData section, the base data stays unchanged.
		if (curDataModJsonHt == null || !(curDataModJsonHt.ContainsKey("CurrencyData")))
		{
			return;
		}
		
		Hashtable currenciesHs = curDataModJsonHt["CurrencyData"] as Hashtable;
		foreach (DictionaryEntry de in currenciesHs)
		{
			CurrencyData currencyData = SerializableHashtable.LoadFromHashtable(de.Value as Hashtable, _currencyDataTable
			                                                                    , typeof(CurrencyData)) as CurrencyData;
			currencyData._id = de.Key as string;
			// Indexer assignment replaces a base entry that has the same id, or adds a new one.
			_currencyDic[currencyData._id] = currencyData;
		}
	}
	
	public CurrencyData GetCurrencyData(string currencyId)
	{
		if (_currencyDic.ContainsKey(currencyId))
		{
			return _currencyDic[currencyId];
		}
		
		return null;
	}

	public bool IsCurrency(string currencyId)
	{
		return _currencyDic.ContainsKey(currencyId);
	}
}

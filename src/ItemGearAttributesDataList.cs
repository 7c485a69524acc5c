/*
 * Loads gear attribute values. LoadBasicData reads a TextAsset JSON object, and LoadModData reads
 * the "AttributesValueData" section of the current data mod JSON; each maps attribute id to a
 * number. Each pair becomes an ItemGearAttribute named by its key and stored in _attrDataList
 * under that key, replacing any earlier entry. getGearAttr and dataList read that table.
 */
using System.Collections;
using UnityEngine;

//装备词缀
public class ItemGearAttribute
{
	public float attrValue;
	public string attrName = string.Empty;
}
    
public class ItemGearAttributesDataList : DataObject
{
	private Hashtable _attrDataList = new Hashtable();
	public ItemGearAttributesDataList() : base () {}
    public override void LoadBasicData(object dataObj)
    {
		TextAsset ta = dataObj as TextAsset;
		Hashtable ht = SydanoJson.jsonDecode(ta.text) as Hashtable;
		foreach(string _attrIdKey in ht.Keys)
		{
			ItemGearAttribute gearAttr = new ItemGearAttribute();
			_attrDataList[_attrIdKey] = gearAttr;
			gearAttr.attrName = _attrIdKey;
			// The number is unboxed as double and narrowed to float, so values must arrive boxed
			// as doubles.
			gearAttr.attrValue = (float)((double)ht[_attrIdKey]);
		}
    }
	
    public override void AppendData(object normalData)
    {
        LoadBasicData(normalData);
    }

    public override void LoadModData()
    {
		Hashtable _modData = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
		if(_modData == null)
			return;
		if(!_modData.ContainsKey("AttributesValueData"))
			return;
		Hashtable _attrHash = _modData["AttributesValueData"] as Hashtable;
		foreach(string _attrIdKey in _attrHash.Keys)
		{
			ItemGearAttribute gearAttr = new ItemGearAttribute();
			_attrDataList[_attrIdKey] = gearAttr;
			gearAttr.attrName = _attrIdKey;
			gearAttr.attrValue = (float)((double)_attrHash[_attrIdKey]);
		}
    }
	

	
	public ItemGearAttribute getGearAttr(string name)
	{
		if (_attrDataList.ContainsKey(name))
			return _attrDataList[name] as ItemGearAttribute;
		return null;
	}
	
	/// <summary>
	/// Returns the live table, so changes made through it are seen by getGearAttr.
	/// </summary>
	public Hashtable dataList
	{
		get
		{
			return _attrDataList;
		}
	}
}

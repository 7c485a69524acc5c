/*
 * Parses JSON entries into IAPSalesData records, keyed by each entry's top-level key, and looks
 * them up by product id or live-op id. LoadBasicData and AppendData read a TextAsset, and
 * LoadModData reads the IAPSalesData section of the current mod JSON. All three write into
 * _dataList, so a key that is already present is replaced.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;

public class IAPSalesDataObject : DataObject
{
	private Hashtable _dataList = new Hashtable();
	
    public IAPSalesDataObject()
    {
		
    }
	
	/// <summary>
	/// Each entry must have LiveOpId, IAPId, NewHcCount, IsVisible and PromtionText; a missing one
	/// throws at its ToString or cast.
	/// </summary>
	public override void LoadBasicData(object normalData)
    {
        TextAsset ta = normalData as TextAsset;
		Hashtable dataList = SydanoJson.jsonDecode(ta.text) as Hashtable;
		
		foreach (string key in dataList.Keys)
		{
			Hashtable data = dataList[key] as Hashtable;
			
			IAPSalesData iapSalesData = new IAPSalesData();
			iapSalesData._id = key;
			iapSalesData._liveOpId = data["LiveOpId"].ToString();
			iapSalesData._iapId = data["IAPId"].ToString();
			// The value must unbox as a double, then the int cast truncates it, so 3.7 gives 3.
			iapSalesData._newHcCount = (int)(double)data["NewHcCount"];
			// Visible only when the truncated value is exactly 1: 1.5 counts as visible, while 0
			// and 2 do not.
			iapSalesData._isVisable = (int)(double)data["IsVisible"] == 1;
			iapSalesData._promtionTextKey = data["PromtionText"].ToString();
			
			_dataList[key] = iapSalesData;
		}
    }
	
	public override void AppendData(object normalData)
	{
		LoadBasicData(normalData);
	}

    public override void LoadModData()
    {
		// Returns early when the mod JSON does not decode to a Hashtable or has no IAPSalesData
		// section.
		Hashtable dataList = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
		

		if(dataList == null || !dataList.ContainsKey("IAPSalesData"))
		{	
			return;
		}

		Hashtable ht = dataList["IAPSalesData"] as Hashtable;
		foreach (string key in ht.Keys)
		{
			Hashtable data = ht[key] as Hashtable;
			
			IAPSalesData iapSalesData = new IAPSalesData();
			iapSalesData._id = key;
			iapSalesData._liveOpId = data["LiveOpId"].ToString();
			iapSalesData._iapId = data["IAPId"].ToString();
			iapSalesData._newHcCount = (int)(double)data["NewHcCount"];
			iapSalesData._isVisable = (int)(double)data["IsVisible"] == 1;
			iapSalesData._promtionTextKey = data["PromtionText"].ToString();
			
			_dataList[key] = iapSalesData;
		}
    }
	
	/// <summary>
	/// Linear scan over the values. It returns null when nothing matches, and with several matches
	/// the one returned depends on Hashtable order.
	/// </summary>
	public IAPSalesData GetIapSalesData(string productId)
	{
		IAPSalesData iapSalesData = null;
		foreach (IAPSalesData tdd in _dataList.Values)
		{
			if (tdd._iapId.Equals(productId))
			{
				iapSalesData = tdd;
				break;
			}
		}
		return iapSalesData;	
	}
	
	/// <summary>
	/// Returns an empty list, not null, when no record has this live-op id.
	/// </summary>
	public List<IAPSalesData> GetIapSalesDataByLiveOpId(string liveOpId)
	{
		List<IAPSalesData> iapSalesDatalist = new List<IAPSalesData>();
		
		
		foreach (DictionaryEntry de in _dataList)
		{
			IAPSalesData iapSalesData = de.Value as IAPSalesData;
			if (iapSalesData._liveOpId.Equals(liveOpId))
			{
				iapSalesDatalist.Add(iapSalesData);
			}
		}
		
		return iapSalesDatalist;
	}
	
}

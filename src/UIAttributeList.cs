/*
 * Asset-held attribute table, indexed by name on the first lookup. Unknown names return an empty
 * ID or false.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAttributeList : ScriptableObject {
	Dictionary<string, UIAttributeItem> itemsMap;
	
	public UIAttributeItem[] items;
	
	void InitItems()
	{
		// The map is built only once, so later changes to items are not picked up.
		if (itemsMap == null)
		{
			itemsMap = new Dictionary<string, UIAttributeItem>();
			foreach (UIAttributeItem item in items)
			{
				// If a name repeats, the last entry in the array wins.
				itemsMap[item.attributeName] = item;
			}
			
		}
	}
	
	public string GetAttributeIDS(string attributeName)
	{
		InitItems();
		if (itemsMap.ContainsKey(attributeName))
			return itemsMap[attributeName].attributeIDS;
		return string.Empty;
	}
	
	public bool IsAttributePercentage(string attributeName)
	{
		InitItems();
		if (itemsMap.ContainsKey(attributeName))
			return itemsMap[attributeName].isPercentage;
		return false;
	}
}

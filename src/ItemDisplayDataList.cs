/*
 * Builds the item catalogue from JSON. LoadBasicData decodes a TextAsset, and LoadModData decodes
 * the "ItemData" section of the current data mod JSON. Both pass every entry through Parse and
 * store the result in itemsMap by item id. While storing, an item with a non-negative socketType
 * and a non-empty attributeId also registers that attribute in socketTypeMap, which
 * GetAttributeIdOfSocketType reads. Neither map is ever cleared, so repeated loads (AppendData and
 * mod data included) merge in, and a later entry replaces an earlier one with the same id or
 * socket type.
 */
#define UNITY_EDITOR
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ItemDisplayDataList : DataObject
{ 
	//key=id
	public Dictionary<string, ItemDisplayData> itemsMap = new Dictionary<string, ItemDisplayData>();
	//雕文配置表,key=socketType
	Dictionary<int, string> socketTypeMap = new Dictionary<int, string>();

    public ItemDisplayDataList() : base()
    {
    }
    
    /// <summary>
    /// Returns null rather than throwing when the id was never loaded.
    /// </summary>
    public ItemDisplayData GetItemDisplayData(string itemId)
    {
        if (itemsMap.ContainsKey(itemId))
        {
            return itemsMap[itemId];
        }
        return null;
    }

    /// <summary>
    /// Returns string.Empty when no item registered that socket type. Items with a negative
    /// socketType or an empty attributeId never register, so they also lead to the empty string.
    /// </summary>
    public string GetAttributeIdOfSocketType(int socketType)
    {
        if (socketTypeMap.ContainsKey(socketType))
        {
            return socketTypeMap[socketType];
        }
        return string.Empty;
    }

    public override void LoadBasicData(object normalData)
    {
        // Expects a TextAsset whose text is a JSON object that maps each item id to an object of
        // fields.
        TextAsset ta = normalData as TextAsset;
        Hashtable json = SydanoJson.jsonDecode(ta.text) as Hashtable;

        foreach (DictionaryEntry de in json)
        {
            ItemDisplayData data = Parse(de);
            itemsMap[data.itemId] = data;
            // Socket registration is skipped for negative socket types or missing attribute ids.
            // When two items share a socket type, the one stored last wins.
            if (data.socketType >= 0 && !string.IsNullOrEmpty(data.attributeId))
            {
                socketTypeMap[data.socketType] = data.attributeId;
            }
        }
    }
    /// <summary>
    /// Reuses the full load without clearing either map, so the new data merges over what is
    /// already there.
    /// </summary>
    public override void AppendData(object normalData)
    {
        LoadBasicData(normalData);
    }

    public override void LoadModData()
    {
        // Only the "ItemData" section of the mod JSON is read here. A null decode, a missing
        // section or a non-object section leaves both maps unchanged.
        Hashtable data = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
        if (data == null)
        {
            return;
        }
        string key = "ItemData";
		if (!data.ContainsKey(key))
			return;

		Hashtable itemListHashTable = data[key] as Hashtable;
		if(itemListHashTable == null)
			return;
        foreach(DictionaryEntry de in itemListHashTable)
		{
			var itemData = Parse(de);
			if(null != itemData)
			{
				itemsMap[itemData.itemId] = itemData;

				if (itemData.socketType >= 0 && !string.IsNullOrEmpty(itemData.attributeId))
				{
					socketTypeMap[itemData.socketType] = itemData.attributeId;
				}			
			}					
		}
    }

	/// <summary>
	/// Turns one JSON entry into ItemDisplayData. The entry key becomes itemId, and the value must
	/// be an object whose fields are matched by name.
	/// </summary>
	private ItemDisplayData Parse(DictionaryEntry de)
	{
		ItemDisplayData itemData = new ItemDisplayData();
		
		itemData.itemId = de.Key.ToString();
		itemData.storys = new List<string>();

		Hashtable itemTable = de.Value as Hashtable;
		
		foreach(DictionaryEntry itemDe in itemTable)
		{
			// Keys are lower-cased, so "RequireLevel" and "requirelevel" reach the same branch.
			// Keys that match no branch are ignored.
			string itemKey = itemDe.Key.ToString().ToLowerInvariant();
			object value = itemDe.Value;
			if(itemKey == "type")
			{
				itemData.itemType = RoleInfo.GetItemTypeFromString(value as string);
			}
			else if(itemKey == "filter")
			{
				itemData.itemFilter = RoleInfo.GetItemFilterFromString(value as string);
			}
			else if(itemKey == "part")
			{
				itemData.itemPart = RoleInfo.GetEquipmentPartTypeByName(value as string);
			}
			else if(itemKey == "class")
			{
				itemData.itemClass = RoleInfo.GetItemClassFromString(value as string);
			}			
			else if(itemKey == "requirelevel")
			{
				// Numeric fields are unboxed as double and truncated toward zero by the int cast,
				// so 12.7 becomes 12. A value boxed as any other type makes the unboxing cast
				// fail.
				itemData.itemRequireLevel = (int)((double)value);
			}
			else if(itemKey == "tier")
			{
				itemData.itemTier = (int)((double)value);
			}
			else if(itemKey == "rarelevel")
			{
				itemData.itemRareLevel = (int)((double)value);
			}
			else if(itemKey == "itemlevelid")
			{
				itemData.itemLevelId = value.ToString();
			}
			else if(itemKey == "scsellprice")
			{
				itemData.itemScSellPrice = (int)((double)value);
			}
			else if(itemKey == "hcbuyprice")
			{
				itemData.itemHcBuyPrice = (int)((double)value);
			}
			else if(itemKey == "nameids")
			{
				itemData.nameId = value as string;
			}			
			else if(itemKey == "descriptionids")
			{
				itemData.descriptionId = value as string;
			}
			else if(itemKey == "iconwarrior")
			{
				itemData.iconWarriorPath = value as string;
			}
			else if(itemKey == "iconassassin")
			{
				itemData.iconAssassinPath = value as string;
			}
			else if(itemKey == "iconmage")
			{
				itemData.iconMagePath = value as string;
			}
			else if(itemKey == "iconpaladin")
			{
				itemData.iconPaladinPath = value as string;
			}	
			else if (itemKey == "icon")
			{
				itemData.iconGeneralpath = value as string;
			}
			else if(itemKey == "instancewarrior")
			{
				itemData.prefabWarriorPath = value as string;
			}
			else if(itemKey == "instanceassassin")
			{
				itemData.prefabAssassinPath = value as string;
			}
			else if(itemKey == "instancemage")
			{
				itemData.prefabMagePath = value as string;
			}
			else if(itemKey == "instancepaladin")
			{
				itemData.prefabPaladinPath = value as string;
			}
			else if(itemKey.StartsWith("storyid"))
			{
				itemData.storys.Add(value as string);
			}
			else if(itemKey == "maxattack")
			{
				itemData.maxAttack = (int)((double)value);
			}
			else if(itemKey == "maxhp")
			{
				itemData.maxHp = (int)((double)value);
			}
			else if(itemKey == "maxdefence")
			{
				itemData.maxDefense = (int)((double)value);
			}
			else if(itemKey == "additionalattributesnumber")
			{
				itemData.additionalAttributesNumber = (int)((double)value);
			}
			else if(itemKey == "level")
			{
				itemData.level = (int)((double)value);
			}
			else if(itemKey == "sockettype")
			{
				itemData.socketType = (int)((double)value);
			}
			else if(itemKey == "compoundnum")
			{
				itemData.compoundNum = (int)((double)value);
			}
			else if(itemKey == "compoundresult")
			{
				itemData.compoundResult = value as string;
			}
			else if(itemKey == "attributeid")
			{
				itemData.attributeId = value as string;
			}
			else if(itemKey == "attributenumber")
			{
				// Unlike the integer fields, the attribute number keeps its fraction, narrowed to
				// float.
				itemData.attributeNum = (float)((double)value);
			}
			else if(itemKey == "setgear")
			{
				itemData.setGearId = value as string;
			}
			else if (itemKey == "maxps")
			{
				itemData.maxPs = (int)((double)value);
			}
			else if (itemKey == "breakdownrule")
			{
				itemData.breakDownRule = value as string;
			}
			else if (itemKey == "canbereforge")
			{
				// Any value above zero enables reforging; 0 or a negative number leaves it false.
				itemData.canReforge = (double)value > 0;
			}
			else if (itemKey == "reforgecostitem")
			{
				itemData.reforgeCostItemId = value as string;
			}
			else if (itemKey == "reforgecostsc")
			{
				itemData.reforgeCostSc = (int)((double)value);
			}
			else if(itemKey == "count")
			{
				// The plain "count" key fills the reforge cost item count.
				itemData.reforgeCostItemCount = (int)((double)value);
			}
			else if(itemKey == "crystalgroove") 
			{
				itemData.grooveIcon = value as string;
			}
		}
		return itemData;
	}    

}

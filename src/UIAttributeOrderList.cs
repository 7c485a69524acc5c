/*
 * Maps each attribute name to its position in an asset-held list, so callers can sort attributes
 * by that position.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAttributeOrderList : ScriptableObject {
	Dictionary<string, int> attrOrderMap;
	
	public string[] attributeNames;
	
	void InitOrderMap()
	{
		if (attrOrderMap == null)
		{
			attrOrderMap = new Dictionary<string, int>();
			for (int i=0; i<attributeNames.Length; i++)
			{
				// Null slots are skipped but still use up an index. A repeated name keeps its last
				// index.
				if (attributeNames[i] != null)
					attrOrderMap[attributeNames[i]] = i;
			}
		}
	}
	
	public int GetAttributeOrder(string attributeName)
	{
		InitOrderMap();
//		如果在表格里的attributeName不存在的话，说明脚本中还没有进行处理
//		那么就返回一个大数，加到末尾啦！
		if (attrOrderMap.ContainsKey(attributeName))
			return attrOrderMap[attributeName];
		// Places unlisted names after every listed one while the list has fewer than 999 entries.
		return 999;
	}
}

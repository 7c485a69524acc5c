/*
 * ScriptableObject asset holding the serialized list of TutorialData entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialDataList:ScriptableObject
{
	public List<TutorialData> _dataList = new List<TutorialData>();
}

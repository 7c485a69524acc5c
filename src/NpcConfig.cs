/*
 * Asset of town NPC entries: each gives a name ID, model path, action, whether it spawns, and a
 * copy count.
 */
using UnityEngine;
using System;

[Serializable]
public class NpcConfig : ScriptableObject {

	[Serializable]
	public class NpcConfigDetail
	{
		public string _nameID;
		
		public string _modelPath;

		public string _agentPath;
		
		public string _action;
		
		public bool _beActive = true;
		
		public int _count = 1;
	}
	
	public NpcConfigDetail [] _configs;
}

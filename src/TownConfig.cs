/*
 * Asset holding the town's prefab and data paths, the shown-player cap, and the change and refresh
 * intervals in seconds.
 */
using UnityEngine;

public class TownConfig : ScriptableObject {
	
	public string cameraPrefabPath;
	
	public string texBuilderPrefabPath;
	
	public string triggerPath;
	
	public string townUIPath;
	
	public string npcDataPath;
	
	public int _playerMaxCount = 10;
	
	public bool _changePlayers = true;
	
	public float _changePlayerInterval = 30f;
	
	public float _updatePlayerInterval = 120f;
}

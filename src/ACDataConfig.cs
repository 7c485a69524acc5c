/*
 * Holds an actor's sub-configs and fills them from server data. Init must run before ParseData.
 * Init creates any missing sub-configs and swaps the spawn and attribute assets for runtime
 * copies, so later parsing writes into those copies and not into the shared assets. ParseData
 * sends the profile table to the basic and attribute configs. It sends the loot table to this
 * instance's loot list and to a static per-item total shared by all instances.
 */
using System.Collections;
using System.Collections.Generic;

public class ACDataConfig : ObjectDataConfig{

	public ACDebugConfig _debugConfig;
	public ACBasicConfig _basicConfig;
	public ACAnimConfig _animConfig;
	public ACSpawnConfig _spawnConfig;
	public ACDespawnConfig _despawnConfig;
	public ACAttributeConfig _attributeConfig;
	public ACMaterialModeConfig _matModConfig; //-- data driving
	public ACSummonConfig _summonConfig;
	
	//-- http request based
	public string[] gearIdList = null;
	
	protected string _playerID;
	public string PlayerID{
		get{
			return _playerID;
		}
		set{
			_playerID = value;
		}
	}
	

	public List<RoleInfo.SkillInfo> _skillDataList = new List<RoleInfo.SkillInfo>();
	
	public List<LootData> _lootDataList = new List<LootData>();

    public static Hashtable initLootTable = new Hashtable();

	
	/// <summary>
	/// Linear search that returns the first entry whose skillId equals id, or null when none
	/// matches.
	/// </summary>
	public RoleInfo.SkillInfo GetSkillData(string id){
		RoleInfo.SkillInfo result = null;
		for(int i=0;i<_skillDataList.Count;i++){
			RoleInfo.SkillInfo sd = _skillDataList[i];
			if(sd.skillId==id){
				result = sd;
				break;
			}
		}
		return result;
	}
	
	public void Init(){
		if(_debugConfig==null){
			_debugConfig = new ACDebugConfig();
		}

		if(_basicConfig==null){
			_basicConfig = new ACBasicConfig();
		}
		
		if(_animConfig==null){
			_animConfig = new ACAnimConfig();
		}
		
		if(_spawnConfig==null){
			_spawnConfig = UnityEngine.ScriptableObject.CreateInstance<ACSpawnConfig>();
		}else{
			// Instantiate clones the assigned asset, so values parsed later land on this copy and
			// the shared asset is left unchanged.
			_spawnConfig = UnityEngine.Object.Instantiate(_spawnConfig) as ACSpawnConfig;
		}
			
		if(_attributeConfig==null){
			_attributeConfig = UnityEngine.ScriptableObject.CreateInstance<ACAttributeConfig>();
		}else{
			_attributeConfig = UnityEngine.Object.Instantiate(_attributeConfig) as ACAttributeConfig;
		}

	}
	
	public override void ParseData(params object[] dataArgs){
		
		// dataArgs needs at least two elements: index 0 is the profile and index 1 the loot table.
		// A value at either index that is not a Hashtable becomes null, and its step is skipped.
		Hashtable profile = dataArgs[0] as Hashtable;
		Hashtable lootTable = dataArgs[1] as Hashtable;
		if(profile!=null){
			// Relies on Init having run, since only Init guarantees that _basicConfig and
			// _attributeConfig are non-null.
			_basicConfig.ParseData(profile);
			_attributeConfig.ParseData(profile);
		}
		
		// Runs even when profile was null, so it copies whatever hit points the attribute config
		// already held.
		if(_basicConfig._configType == AC_BASECONF_TYPE.BATTLE_PLAYER_LOCAL){
			_attributeConfig._superArmorPoint = _attributeConfig._hitPoint;
		}

		if(lootTable!=null){
			ParseLootData(lootTable);
		}
	}

	void ParseLootData(Hashtable lootTable)
	{
		// Only the per-instance list is reset. initLootTable is never cleared here, so its totals
		// keep growing across calls and instances.
		_lootDataList.Clear();
		foreach (DictionaryEntry entry in lootTable) {
			LootData data = new LootData();
			data.ItemID = System.Convert.ToString(entry.Key);
            data.ItemCount = System.Convert.ToInt32(entry.Value);
            data.chestType = LootManager.Instance.GetLootChestType(data.ItemID);
			_lootDataList.Add(data);
            // Adds to the running total for the item. For example, a stored 2 plus a new count of
            // 3 stores 5, and an unseen item stores its own count.
            if (initLootTable.ContainsKey(data.ItemID))
            {
                int newCount = int.Parse(initLootTable[data.ItemID].ToString());
                newCount += data.ItemCount;
                initLootTable[data.ItemID] = newCount;
            }
            else
            {
                initLootTable[data.ItemID] = data.ItemCount;
            }
		}
	}
	
}

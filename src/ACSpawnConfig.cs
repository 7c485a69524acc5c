using UnityEngine;

/// <summary>
/// ACDataConfig.Init clones this asset per instance, so runtime changes stay local to one
/// character.
/// </summary>
public class ACSpawnConfig : ScriptableObject{
	
	//-- for wing, tail, ear and particles
	public MAT_TYPE _defaultMaterialType;
	public MaterialModConfig _matInitMod;
	
	//-- for ready list & ready Chapter
	public bool _needAtlasForArmor;
	public bool _needAtlasForWeapon;
	public bool _needAtlasForSkinned;
	public bool _needClearWhenRefreshGear;	//-- only effective for agent
	public bool _needCreateGearConfig;	
	public bool _needWaitWhenRefreshGear; //-- onlye effective for needClearWhenRefreshGear
	public bool _receiveInputCtrl; //-- receive input event for agent and pet

	//-- when ac is created : request(config) -> requestDone(no spawn)  : typically local level
	public bool _spawnInStart; //-- spawn in awake : typically UI & Camera, DO NOT set true for casual mods
	
	public bool _onlyPlayIdleWhenSpawned = false;
	public bool _hideIndicatorWhenBorn = false;
	
	//-- MAT - different actions with or without mat driving
	public bool _changeMatBeforeBorn;
	public MAT_TYPE _matBeforeBorn;
	public MaterialModConfig _matInitModBeforeBorn;
	public bool _resetMatAfterBorn;
	
	public AVATAR_LOD _avatarLOD = AVATAR_LOD.DEFAULT;

    //-- control by request
    public bool _delayBorn { get; set; }

    public ACSpawnConfig() { }
	
}

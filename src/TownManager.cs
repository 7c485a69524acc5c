/*
 * Builds and runs the town scene. Init loads the town config and actor list. InitCoro then creates
 * the camera, texture builder, triggers, hero spawn point, NPCs and the local player. It waits for
 * a player-list response before showing other players as AI actors. At most _playerMaxCount of
 * them are shown, as a circular window over _playerInfoList that ChangePlayer slides one step per
 * interval. NPC and path points arrive through "AddNpc" and "AddPathPoint" messages, and every
 * actor is built by the CreateACCachedPool coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Zenmetor.Utils;

/// <summary>
/// One other player's server record; _ac is that player's town avatar, or null while the player is
/// not shown.
/// </summary>
public class TownPlayerInfo
{
	public Hashtable _basicData;
	public Hashtable _detailData;
	
	public string _playerID;

	public int _VIP;
	
	public string _nickname;
	
	public string _roleType;
	
	public string [] _gearList;
	
	public string _guildName;
	
	public ActionController _ac;

	
	/// <summary>
	/// Actor list key; for example, role type "knight" gives "knight_townai".
	/// </summary>
	public string GetTownAIActorID ()
	{
		return _roleType + "_townai";
	}
	
	/// <summary>
	/// A null table does nothing, and a missing key leaves its field unchanged. "vip" must parse as
	/// an int, and "equipment" is read as an ArrayList whose entries are each converted with
	/// ToString.
	/// </summary>
	public void ParseBasicData ()
	{
		if (_basicData == null) 
		{
			return;
		}
		
		if (_basicData.Contains ("player_id")) 
		{
			_playerID = _basicData ["player_id"].ToString ();
		}
		
		if (_basicData.Contains ("nickname")) 
		{
			_nickname = _basicData ["nickname"].ToString ();
		}
		
		if (_basicData.Contains ("role_type")) 
		{
			_roleType = _basicData ["role_type"].ToString ();
		}
		
		if (_basicData.Contains ("guild_name"))
		{
			_guildName = _basicData ["guild_name"].ToString ();
		}
		
		if (_basicData.Contains ("vip"))
		{
			_VIP = int.Parse (_basicData["vip"].ToString ());
		}
		
		if (_basicData.Contains ("equipment"))
		{
			ArrayList equipList = _basicData ["equipment"] as ArrayList;
			_gearList = new string[equipList.Count];
			for (int i = 0; i < equipList.Count; i++) 
			{
				_gearList[i] = equipList[i].ToString ();
			}
		}
	}
}

public class TownManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy.
	/// </summary>
	public static TownManager Inst {
		get;
		set;
	}
	
	private CacheObjectPoolManager cachePoolMgr {
		get {
			return CacheObjectPoolManager.Inst;
		}
	}

	private ActorList _actorList;

	private TownConfig _townConfig;
	
	private bool _changePlayerEnabled = false;
	
	private float _changePlayerTimer = 0f;
	
	private float _updatePlayerTimer = 0f;

	/// <summary>
	/// Static, so it is shared by every instance; it is cleared when a level other than the town
	/// loads.
	/// </summary>
	public static bool initialized = false;
	
	/// <summary>
	/// False from the moment a request is sent until its response arrives. InitCoro polls this flag
	/// before creating town players.
	/// </summary>
	private bool _playerInfoRetrieved = false;
	
	public List<Transform> spawnListPlayer {
		get;
		set;
	}

	/// <summary>
	/// Maps an NPC name ID to its reported points in arrival order. SpawnNpc places copy i on point
	/// i.
	/// </summary>
	private Dictionary<string, List<Transform>> _npcPointsDic = new Dictionary<string, List<Transform>> ();
	
	private List<Transform> _npcPosList = new List<Transform>();
	
	public List<Transform> NPCPosList {
		get {
			return _npcPosList;
		}
	}
	
	private List<Transform> _pathPointList = new List<Transform>();

	public List<Transform> PathPointList 
	{
		get {
			return _pathPointList;
		}
	}
	
	private ActionController _player;

	private List<TownPlayerInfo> _playerInfoList = new List<TownPlayerInfo> ();
	
	private GameObject cameraObject;
	
	/// <summary>
	/// Together with _curPlayerLastIndex, this marks an inclusive, wrapping range of shown players.
	/// With 12 players and a cap of 10, the range starts as 0..9. One change makes it 1..10, and
	/// three changes make it 3..0, because 12 % 12 wraps the last index to 0.
	/// </summary>
	private int _curPlayerFirstIndex = 0;
	
	private int _curPlayerLastIndex = 0;
	
	/// <summary>
	/// Linear search; returns the first entry whose avatar is ac, or null if there is none.
	/// </summary>
	public TownPlayerInfo GetPlayerInfo (ActionController ac)
	{
		TownPlayerInfo player = null;
		for (int i = 0; i < _playerInfoList.Count; i++) 
		{
			TownPlayerInfo temp = _playerInfoList [i];
			if (temp._ac == ac) 
			{
				player = temp;
				break;
			}
		}
		
		return player;
	}
	
	public TownPlayerInfo GetPlayerInfo (string playerID)
	{
		TownPlayerInfo player = null;
		for (int i = 0; i < _playerInfoList.Count; i++) 
		{
			TownPlayerInfo temp = _playerInfoList [i];
			if (temp._playerID == playerID) 
			{
				player = temp;
				break;
			}
		}
		
		return player;
	}

	/// <summary>
	/// InitCoro clears the point collections when it starts, so only points reported after that
	/// clear are used. OnDestroy unregisters these same delegates.
	/// </summary>
	private void Awake ()
	{
		Inst = this;
		
		ManagerEventDispatcher.RegCommon ("AddNpc", AddNpcPoint);
		
		ManagerEventDispatcher.RegCommon ("AddPathPoint", AddPathPoint);
	}
	
	private void OnDestroy ()
	{
		Inst = null;
		
		if (cachePoolMgr != null) 
		{
			// Destroys every pooled object along with the manager.
			cachePoolMgr.DestroyAllPool ();
		}
		
		
		ManagerEventDispatcher.UnRegCommon ("AddNpc", AddNpcPoint);
		ManagerEventDispatcher.UnRegCommon ("AddPathPoint", AddPathPoint);
	}
	
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		// Players rotate only after InitCoro has finished and enabled rotation. The refresh
		// cooldown counts down regardless.
		if (initialized) 
		{
			if (_changePlayerEnabled) 
			{
				UpdateChangePlayer ();
			}
		}
		
		UpdateUpdatePlayer ();
	}
	
	private void UpdateUpdatePlayer ()
	{
		// Counts down to zero or below, then stops. RequestPlayersInfo is ignored while this value
		// is positive.
		if (_updatePlayerTimer > 0) 
		{
			_updatePlayerTimer -= Time.deltaTime;
		}
	}
	
	private void UpdateChangePlayer ()
	{
		// A timer of zero means rotation is not armed. When the countdown crosses zero, one change
		// happens and the timer restarts at the config interval.
		if (_changePlayerTimer > 0)
		{
			_changePlayerTimer -= Time.deltaTime;
			if (_changePlayerTimer <= 0)
			{
				ChangePlayer ();
				_changePlayerTimer = _townConfig._changePlayerInterval;
			}
		}
	}
	
	private void ChangePlayer ()
	{
		// Rotation only happens when more players are known than the cap allows. In that case the
		// oldest shown avatar is destroyed, and the player after the current last index gets a new
		// one.
		if (_townConfig._playerMaxCount < _playerInfoList.Count) 
		{
			TownPlayerInfo firstPlayer = _playerInfoList [_curPlayerFirstIndex];
			
			if (firstPlayer._ac != null)
			{
				Destroy (firstPlayer._ac.gameObject);
				
				firstPlayer._ac = null;
			}
			
			_curPlayerFirstIndex++;
			_curPlayerFirstIndex %= _playerInfoList.Count;
			
			_curPlayerLastIndex++;
			_curPlayerLastIndex %= _playerInfoList.Count;
			
			TownPlayerInfo lastPlayer = _playerInfoList [_curPlayerLastIndex];
			
			ActorInfo actorInfo = _actorList.GetActorInfo (lastPlayer.GetTownAIActorID ());
			
			// A cloned config is used, so setting this player's ID and gears leaves the shared
			// asset unchanged.
			ACDataConfig newACConfig = Instantiate (actorInfo._acConfig) as ACDataConfig;
			newACConfig.PlayerID = lastPlayer._playerID;
			newACConfig.gearIdList = lastPlayer._gearList;
			
			CreateAC (newACConfig, 0, true);
		}
	}

	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init ()
	{
		// Loaded once from fixed cache paths; a later Init reuses the loaded objects.
		if (_townConfig == null) 
		{
			_townConfig = EWDataManager.Instance.GetObjFromCache<TownConfig> ("Assets/Town/town_config.asset");
		}
		
		if (_actorList == null)
		{
			_actorList = EWDataManager.Instance.GetObjFromCache<ActorList> ("Assets/Data/Actor/ActorList.asset");
		}
		
		StartCoroutine (InitCoro ());
	}
	
	/// <summary>
	/// Inits the coro.
	/// </summary>
	/// <returns>
	/// The coro.
	/// </returns>
	public IEnumerator InitCoro ()
	{
		// Resets the window, rotation and point collections, so that running this coroutine again
		// starts fresh.
		initialized = false;
		_curPlayerFirstIndex = 0;
		_curPlayerLastIndex = 0;
		_changePlayerTimer = 0f;
		_changePlayerEnabled = false;
		
		_npcPosList.Clear ();
		
		_pathPointList.Clear ();
		
		_npcPointsDic.Clear ();
		
		CreateCamera ();
		
		CreateTexBuilder ();
		
		ImportTrigger ();
		
		GetSpawnPos ();
		
		CreateNpc ();
		
		// Sent after every NPC's own ATSpawn message.
		ManagerEventDispatcher.SendCommonMsg ("OpenNpcBar", null, 0f, "closeAll", false);
		
		yield return null;
		
		ManagerEventDispatcher.SendCommonMsg ("TOWNMGR_READY");
		
		// The local player is built with spawnInStart false. Its coroutine sets _player before its
		// first yield, so _player is already assigned here, and the player is spawned explicitly
		// by ACToSpawn further down.
		CreateLocalPlayer ();

		while (!_playerInfoRetrieved) 
		{
			yield return null;
		}
		
		CreateTownPlayers ();
		
		// Wait for ten frames
		int counter = 0;
		while (counter < 10) 
		{
			yield return null;
			counter++;
		}
		
		// For example, a cap of 10 with 8 known players leaves rotation off, while 11 players
		// turns it on.
		if (_townConfig._changePlayers && _playerInfoList.Count > 0 && 
			_townConfig._playerMaxCount < _playerInfoList.Count) 
		{
			_changePlayerEnabled = true;
			_changePlayerTimer = _townConfig._changePlayerInterval;
		}
		
		_player.ACToSpawn ();
		
		initialized = true;
	}
	
	private void CreateLocalPlayer ()
	{
		ActorInfo actorInfo = _actorList.GetActorInfo (PlayerAccountManager.Instance.accountInfo.curRoleInfo.roleTownActorID);
		
		ACDataConfig acConfig = Object.Instantiate (actorInfo._acConfig) as ACDataConfig;
		acConfig.gearIdList = PlayerAccountManager.Instance.accountInfo.curRoleInfo.GetCurrentEquipedGearIds ();
		
		CreateAC (acConfig, 0, false);
	}
	
	private void CreateTownPlayers ()
	{
		// Shows the first min(cap, count) players and resets the window to 0..n-1. With no
		// players, nothing is created and the last index becomes -1.
		int townPlayerToCreate = Mathf.Min(_townConfig._playerMaxCount, _playerInfoList.Count);
		_curPlayerFirstIndex = 0;
		_curPlayerLastIndex = townPlayerToCreate - 1;
		for (int i = 0; i < townPlayerToCreate; i++)
		{
			TownPlayerInfo player = _playerInfoList[i];
			
			ActorInfo actorInfo = _actorList.GetActorInfo (player.GetTownAIActorID ());
			
			ACDataConfig acConfig = Object.Instantiate (actorInfo._acConfig) as ACDataConfig;
			acConfig.PlayerID = player._playerID;
			acConfig.gearIdList = player._gearList;

			CreateAC (acConfig, 0, true);
		}
	}
	
	/// <summary>
	/// Does nothing before the local player exists. Otherwise it reapplies the account's current
	/// gear and releases unused materials afterwards.
	/// </summary>
	public void UpdateGears ()
	{
		if (_player == null) 
		{
			return;
		}
		
		_player.ACDataConfig.gearIdList = PlayerAccountManager.Instance.accountInfo.curRoleInfo.GetCurrentEquipedGearIds ();
		
		_player.ToEquipAllEquipments ();
		
		MaterialManager.Instance.ReleaseUnusedMaterialUnit ();
	}

	private void SpawnNpc (NpcConfig.NpcConfigDetail ncd)
	{
		// Only runs for entries that have reported points and have _beActive set. The model is
		// loaded once for all copies.
		if (_npcPointsDic.ContainsKey (ncd._nameID) && ncd._beActive) 
		{
			GameObject npcPrefab = EWDataManager.Instance.LoadData(ncd._modelPath) as GameObject;
			for (int i = 0; i < ncd._count; i++) 
			{
				GameObject npcObj = Object.Instantiate (npcPrefab) as GameObject;

				ActorTown at = npcObj.AddComponent<ActorTown> ();

				npcObj.transform.position = _npcPointsDic [ncd._nameID] [i].position;
				npcObj.transform.rotation = _npcPointsDic [ncd._nameID] [i].rotation;

				// Called after the object is placed, so the message carries the final transform.
				at.ATSpawn (ncd._nameID, ncd._action);
				
				npcObj.layer = 14;

				// The root keeps the layer set above, while every child holding a mesh or skinned
				// renderer moves to the unstatic layer.
				MeshRenderer[] rendererArray = npcObj.GetComponentsInChildren<MeshRenderer> ();
				for (int j = 0; j < rendererArray.Length; j++) 
				{
					rendererArray[j].gameObject.layer = EW_CONST.LAYER_UNSTATIC_OBJ;
				}

				SkinnedMeshRenderer[] skinRendererArray = npcObj.GetComponentsInChildren<SkinnedMeshRenderer> ();
				for (int j = 0; j < skinRendererArray.Length; j++) 
				{
					skinRendererArray[j].gameObject.layer = EW_CONST.LAYER_UNSTATIC_OBJ;
				}
			}
			
			npcPrefab = null;
		}
	}
	
	private void CreateCamera()
    {
		GameObject cameraPrefab = EWDataManager.Instance.LoadData(_townConfig.cameraPrefabPath) as GameObject;
		Object.Instantiate (cameraPrefab);
    }

    private void CreateTexBuilder()
    {
		GameObject texPrefab = EWDataManager.Instance.LoadData(_townConfig.texBuilderPrefabPath) as GameObject;
		Object.Instantiate (texPrefab);
    }

    private void ImportTrigger()
    {
		TextAsset textAsset = EWDataManager.Instance.LoadData(_townConfig.triggerPath) as TextAsset;
        // The trigger asset is JSON text, decoded into a Hashtable and handed to TriggerAnalyse.
        TriggerAnalyse.Instance.UnzipData(UtilsJson.jsonDecode(textAsset.text) as Hashtable);
    }

    private void GetTownUI()
    {
		GameObject townUIPrefab = EWDataManager.Instance.LoadData(_townConfig.townUIPath) as GameObject;
        townUIPrefab = Instantiate (townUIPrefab, Vector3.zero, Quaternion.identity) as GameObject;
	}
	
	void GetSpawnPos ()
	{
		// Left empty if there is no "heroPoint" object. GetSpawnPos(config) reads element 0 for
		// every actor that is not an AI player.
		spawnListPlayer = new List<Transform> ();
		GameObject heroPoint = GameObject.Find( "heroPoint");
		if( heroPoint != null )
		{
			spawnListPlayer.Add(heroPoint.transform);
			return ;
		}
	}
	
	/// <summary>
	/// Creates the AC.
	/// </summary>
	/// <returns>
	/// The AC.
	/// </returns>
	/// <param name='acConfig'>
	/// Ac config.
	/// </param>
	/// <param name='count'>
	/// Count.
	/// </param>
	public void CreateAC (ACDataConfig acConfig, int count, bool spawnInStart = true)
	{
		// The part of the coroutine before its first yield runs during this call.
		StartCoroutine (CreateACCachedPool (acConfig, count, spawnInStart));
	}
	
	/// <summary>
	/// options[0] is the NPC name ID and options[1] is the point's Transform. The point is also
	/// appended to the flat NPC list.
	/// </summary>
	private object[] AddNpcPoint (object[] options)
	{
		if ( !_npcPointsDic.ContainsKey( (string)options[0])) 
		{
			_npcPointsDic.Add( (string)options[0], new List<Transform>());
		}
		_npcPointsDic[ (string)options[0]].Add((Transform)options[1]);
		_npcPosList.Add( (Transform) options[1]);
		return null;
	}

	private object[] AddPathPoint (object[] options)
	{
		_pathPointList.Add( (Transform)options[0]);
		return null;
	}
	
	private void CreateNpc()
    {
		NpcConfig npcConfig = EWDataManager.Instance.LoadData(_townConfig.npcDataPath) as NpcConfig;
		
		for(int i=0; i<npcConfig._configs.Length ; i++)
        {
			SpawnNpc (npcConfig._configs [i]);
		}
    }

    private IEnumerator CreateACCachedPool(ACDataConfig acConfig, int count, bool spawnInStart = true)
    {
        // Takes a pooled object of this type first, and builds a new one only when the pool
        // returns none.
        GameObject acObj = cachePoolMgr.GetOneObjectFromPool<CacheACInfo>(acConfig.typeName) as GameObject;

        if (acObj == null)
        {
            GameObject acPrefab = null;

            // Either combines the skinned asset data with the logic prefab, or pairs a separate
            // model prefab with the logic prefab.
            if (acConfig._basicConfig._combineSkinnedObj)
            {
				
				ACAssetData assetData = EWDataManager.Instance.LoadData(acConfig._basicConfig._skinnedObjDataPath) as ACAssetData;
				
				GameObject logicPrefab = EWDataManager.Instance.LoadData(acConfig._basicConfig._logicPath) as GameObject;
				
				acPrefab = ActionController.CreateACSkinnedObject (assetData, logicPrefab);
            }
            else
            {
                GameObject modelPrefab = EWDataManager.Instance.LoadData(acConfig._basicConfig._modelPath) as GameObject;
				
				GameObject logicPrefab = EWDataManager.Instance.LoadData(acConfig._basicConfig._logicPath) as GameObject;
				
				acPrefab = ActionController.CreateACObject (modelPrefab, logicPrefab);
            }

            if (acPrefab != null)
            {
                ActionController ac = acPrefab.GetComponent<ActionController>();
                ac.ACDataConfig = acConfig;
				ac.ACDataConfig._isPrefab = true;
                ac._logEnabled = ac.ACDebugConfig._enableLogAtStart;
                ac.ACSpawnConfig._delayBorn = ac.ACDebugConfig._delayBorn;
				
				// AI players start at a random path point and everyone else at the hero point.
				// Facing is taken from this manager's Y rotation.
				ac.spawnLocation = GetSpawnPos (ac.ACDataConfig).position;
                ac.spawnOrientationY = transform.eulerAngles.y;
				
				ac.ACSpawnConfig._spawnInStart = spawnInStart;
				
				ac.InTown = true;
				
				// Links the new controller to _player or to the matching TownPlayerInfo. The link
				// is made before the yield, so it is visible as soon as CreateAC returns.
				if (acConfig._basicConfig._configType == AC_BASECONF_TYPE.TOWN_PLAYER_LOCAL) 
				{
					_player = ac;
				}
				else if (acConfig._basicConfig._configType == AC_BASECONF_TYPE.TOWN_AI_PLAYER) 
				{
					TownPlayerInfo info = GetPlayerInfo (ac.ACDataConfig.PlayerID);
					if (info != null) 
					{
						info._ac = ac;
					}
				}
				
                yield return null;

                acObj = ac.gameObject;
            }
        }
    }
	
	private Transform GetSpawnPos (ACDataConfig config)
	{
		if (config._basicConfig._configType == AC_BASECONF_TYPE.TOWN_AI_PLAYER) 
		{
			// Random.Range with int arguments excludes the upper bound, so any index from 0 to
			// Count-1 can be chosen.
			return _pathPointList [Random.Range (0, _pathPointList.Count)];
		}
		else 
		{
			return spawnListPlayer [0];
		}
	}
	
	public void RequestPlayersInfo ()
	{
		// Ignored while the refresh cooldown set by the last response is still running.
		if (_updatePlayerTimer > 0) 
		{
			return;
		}
		
		if (_townConfig == null)
		{
			// Loaded here as well, because the response handler reads the refresh interval even
			// when Init has not run.
			_townConfig = EWDataManager.Instance.GetObjFromCache<TownConfig> ("Assets/Town/town_config.asset");
		}
		
		SydanoClient.Instance ().SendBnMessage (CGSGenerator.GetTownPlayerInfo (), OnResponsePlayersInfo, true);
		
		_playerInfoRetrieved = false;
	}
	
	private void OnResponsePlayersInfo (BnMessage msg)
	{
		// On success, every shown avatar is destroyed and the list is replaced by the new data. On
		// failure, an error box is shown and the list is kept. Both paths mark the response as
		// received and restart the cooldown.
		if (msg.IsMessageSuccess ()) 
		{
			bool hadAvatars = false;
			for (int i = 0; i < _playerInfoList.Count; i++) 
			{
				if (_playerInfoList [i]._ac != null) 
				{
					Destroy (_playerInfoList [i]._ac.gameObject);
					_playerInfoList [i]._ac = null;
					hadAvatars = true;
				}
			}
			
			_playerInfoList.Clear ();
			
			Hashtable data = msg.GetRecvPayloadHash ();
			
			// "return_data" is read as an ArrayList of per-player hashtables.
			ArrayList playerInfoALs = data ["return_data"] as ArrayList;
			
			for (int i = 0; i < playerInfoALs.Count; i++) 
			{
				Hashtable playerHashtable = playerInfoALs[i] as Hashtable;
				
				TownPlayerInfo info = new TownPlayerInfo ();
				
				info._basicData = playerHashtable;

				info.ParseBasicData ();
				
				_playerInfoList.Add (info);
			}
			
			// Rebuilds the shown window from the new list, which also resets its indices.
			if (hadAvatars) 
			{
				CreateTownPlayers ();
			}
		}
		else
		{
			UIMessageBoxManager.Instance.ShowCGSErrorMessageBox (msg.ErrorCode, UIMessageBoxManager.CGSErrorType.RETRY_OK, msg);
		}
		
		_playerInfoRetrieved = true;
		
		_updatePlayerTimer = _townConfig._updatePlayerInterval;
	}
	
	private void OnLevelWasLoaded (int level)
	{
		// Leaving the town clears initialized and sets both camera smoothing factors to 1;
		// entering the town sets them to 0.
		if (Application.loadedLevelName != "Town_Castle")
		{
			initialized = false;
			
			CameraController._smoothFactorPos = 1f;
			CameraController._smoothFactorFocus = 1f;
		}
		else
		{
			CameraController._smoothFactorPos = 0f;
			CameraController._smoothFactorFocus = 0f;
		}
	}
	
}

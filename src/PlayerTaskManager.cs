/*
 * Loads mission, story, event, daily dungeon and chapter configuration from local JSON into lookup
 * collections on a single MonoBehaviour instance, then overlays entries from the current mod JSON.
 * Each record is built by SerializableHashtable.LoadFromHashtable from a mapping table that Awake
 * fills, so Reload (run from Start) depends on Awake having run first. Reload rebuilds mission
 * display data, then stories, events, daily dungeons and chapters, registers each task under its
 * mission id, and ends with UpdateForModData. InitMission and InitPvPMission ask the server to
 * start a mission and store the decoded MissionConfig, which StartMission hands to LevelManager.
 * The nested MissionConfig turns quest data into per-scene configs walked by an index.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

/// <summary>
/// This manager holds all configs from PlayerTask document
/// </summary>
public class PlayerTaskManager : MonoBehaviour
{
	public delegate void VOID_FUNCTION();
	/// <summary>
	/// Assigned in Awake; a second instance logs an error but still replaces the first.
	/// </summary>
	protected static PlayerTaskManager _instance = null;
	
	public static PlayerTaskManager Instance
	{
		get { return _instance; }
	}
	
	/// <summary>
	/// Mapping tables pair each member name with a source key and are handed to
	/// SerializableHashtable.LoadFromHashtable; they are static, so every instance shares them and
	/// each Awake rebuilds them.
	/// </summary>
	protected static Hashtable _dailyDungeonTable;
	protected static Hashtable _storyTable;
	protected static Hashtable _eventTable;
	protected static Hashtable _chapterTable;
	protected static Hashtable _missionTable;
	
	/// <summary>
	/// Set only in the success callbacks of InitMission and InitPvPMission; null until one of them
	/// succeeds.
	/// </summary>
	private PlayerTaskManager.MissionConfig _currentMission;
	public PlayerTaskManager.MissionConfig CurrentMission
	{
		get
		{
			return _currentMission;
		}
	}
	
	private PlayerStory _curSelectedPlayerStory;
	public PlayerStory CurSelectedPlayerStory
	{
		get { return _curSelectedPlayerStory; }
		set { _curSelectedPlayerStory = value; }
	}
	
	protected List<PlayerChapter> _chapterList = new List<PlayerChapter>();
	protected ItemDisplayDataList _itemDisplayDataList;
	protected CurrencyDisplayDataList _currencyDisplayData;
	/// <summary>
	/// Keyed by chapter id; LoadDate files records without a chapter id under their type name, e.g.
	/// "PlayerEvent".
	/// </summary>
	protected Dictionary<string, List<PlayerStory>> _storyDic;
	protected Dictionary<string, List<PlayerDailyDungeon>> _dailyDungeonDic;
	protected Dictionary<string, List<PlayerEvent>> _eventDic;
	protected Dictionary<string, MissionDisplayData> _missionDic;
    /// <summary>
    /// Kept sorted by _id with string.Compare so GetPlayerStory and UpdateForModData can binary
    /// search it.
    /// </summary>
    private List<PlayerStory> _allPlayerStoryList = new List<PlayerStory>();
	
	/// <summary>
	/// One task per mission id; when ids collide the last registered wins, and Reload registers
	/// stories, then events, then daily dungeons.
	/// </summary>
	protected Dictionary<string, PlayerTaskBase> _missionTaskDict = new Dictionary<string, PlayerTaskBase>();
	
	void Awake()
	{
		if(_instance != null)
		{
			Debug.LogError("a instance already exist!");
		}
		_instance = this;
		
		_dailyDungeonTable = new Hashtable();
		_dailyDungeonTable.Add("_id", "DailyDungeonId");
		_dailyDungeonTable.Add("_type", "Type");
		_dailyDungeonTable.Add("_enableLevel", "EnableLevel");
		_dailyDungeonTable.Add("_disableLevel", "DisableLevel");
		_dailyDungeonTable.Add("_cooldownTime", "CooldownTime");
		_dailyDungeonTable.Add("_cooldownHc", "CooldownHc");
		_dailyDungeonTable.Add("_dailyLimits", "DailyLimits");
		_dailyDungeonTable.Add("_missionID", "MissionId");
		_dailyDungeonTable.Add("_openWeekDays", "OpenWeekDays");
		_dailyDungeonTable.Add("_bgPath", "BgPath");
		_dailyDungeonTable.Add("_prefabPath", "PrefabPath");
		_dailyDungeonTable.Add("_assetName", "AssetName");
		
		_storyTable = new Hashtable();
		_storyTable.Add("_id", "StoryId");
		_storyTable.Add("_chapterID", "Chapter");
		_storyTable.Add("_order", "Order");
		_storyTable.Add("_unlockLevel", "UnlockLevel");
		_storyTable.Add("_unlockStoryID", "UnlockStory");
		_storyTable.Add("_missionID", "MissionId");
		_storyTable.Add("_rankReward", "RankReward");
		
		_eventTable = new Hashtable();
		_eventTable.Add("_id", "Id");
		_eventTable.Add("_order", "Order");
		_eventTable.Add("_unlockEventID", "UnlockEventID");
		_eventTable.Add("_missionID", "MissionId");
		_eventTable.Add("_eventID", "EventId");
		_eventTable.Add("_vpReward", "VPReward");
		_eventTable.Add("_powerCost", "BPCost");
		_eventTable.Add("_bgPath", "BgPath");
		_eventTable.Add("_fgPath", "FgPath");
		
		_chapterTable = new Hashtable();
		_chapterTable.Add("_id", "ChapterId");
		_chapterTable.Add("_order", "ChapterOrder");
		_chapterTable.Add("_nameId", "ChapterIDS");
		_chapterTable.Add("_prefabPath", "ChapterPrefab");
		_chapterTable.Add("_refreshHc", "RefreshHC");
		_chapterTable.Add("_assetName", "AssetName");
		
		_missionTable = new Hashtable();
		_missionTable.Add("_id", "MissionID");
		_missionTable.Add("_mapNameId", "MapMissionIDS");
		_missionTable.Add("_nameId", "MissionNameIDS");
		_missionTable.Add("_iconPath", "MissionIcon");
		_missionTable.Add("_questId", "QuestConfigID");
		_missionTable.Add("_hc", "RewardHC");
		_missionTable.Add("_sc", "RewardSC");
		_missionTable.Add("_exp", "RewardExp");
		_missionTable.Add("_energyCost", "EnergyCost");
		_missionTable.Add("_descriptionIDS", "DescriptionIDS");
		_missionTable.Add("_suggestPs", "SuggestPS");
		_missionTable.Add("_requestPs", "RequestPS");
		_missionTable.Add("_introMenuBgPath", "IntroMenuBgPath");
		_missionTable.Add("_kontangentId", "KontagentId");
		_missionTable.Add("_kontagentTier", "KontagentTier");
		_missionTable.Add("_kontagentType", "KontagentMt");
		// The loot list maps to a nested table rather than a single key;
		// SerializableHashtable.LoadFromHashtable decides how it is read.
		Hashtable loot = new Hashtable();
		loot.Add("class","chaseloot");
		loot.Add("_itemID","loot");
		loot.Add("_charactor","class");
		_missionTable.Add("_lootList", loot);
	}
	
	public List<PlayerChapter>  ChapterList
	{
		get{ return _chapterList;}
	}
	
	/// <summary>
	/// Returns null for any chapterID; per-chapter stories come from
	/// GetListByChapter&lt;PlayerStory&gt;.
	/// </summary>
	public List<PlayerStory> GetPlayerStorys( string chapterID)
	{
		return null;
	}
	
	public List<PlayerDailyDungeon> GetAllPlayerDailyDungeon()
	{
		// Throws KeyNotFoundException when no daily dungeon record was filed under the type name,
		// since records with a chapter id are grouped under that chapter instead.
		return _dailyDungeonDic["PlayerDailyDungeon"];
	}
	
	public PlayerDailyDungeon GetPlayerDailyDungeon(string dailyDungeonId)
	{
		// Linear search; returns null when no id matches.
		return _dailyDungeonDic["PlayerDailyDungeon"].Find((pdd) =>
		{
			return pdd._id == dailyDungeonId;
		});
	}
	
	public PlayerEvent GetPlayerEvent(string id)
	{
		return _eventDic["PlayerEvent"].Find((pdd) =>
		{
			return pdd._id == id;
		});
	}
	
	/// <summary>
	/// Returns an empty list, not null, when no event has that event id.
	/// </summary>
	public List<PlayerEvent> GetPlayerEventsByEventID(string eventID)
	{
		return _eventDic["PlayerEvent"].FindAll((pe) =>
		{
			return pe._eventID == eventID;
		});
	}
	
	public PlayerStory GetPlayerStory(string storyId)
	{
        // The comparer ignores its first argument and compares storyId with the _id of the second,
        // so the null search value is never used; this only finds a match while the list stays
        // sorted with the same string.Compare order.
        int idx = UIUtils.BinarySearch( _allPlayerStoryList, null, ( x, y ) => {
            return string.Compare( storyId, y._id );
        } );
        return idx >= 0 ? _allPlayerStoryList[ idx ] : null;
    }
    
	public List<PlayerStory> GetPlayerStoryList()
	{
		return _allPlayerStoryList;
	}
	
	/// <summary>
	/// Runs after every Awake, so the mapping tables exist when Reload uses them.
	/// </summary>
	void Start()
	{
		Reload();
	}
	
	public object LoadData()
	{
		return null;
	}
	
	/// <summary>
	/// Builds one record per entry and groups them by chapter id, falling back to the type name;
	/// e.g. a story with chapter "c1" goes under "c1", an event with no chapter id under
	/// "PlayerEvent". Hashtable enumeration order is unspecified, so list order does not follow the
	/// data.
	/// </summary>
	private Dictionary<string, List<T>> LoadDate<T>(Hashtable hashTable, Hashtable reflection) where T: PlayerTaskBase
	{
		Dictionary<string, List<T>> reten = new Dictionary<string, List<T>>();
		foreach(DictionaryEntry entry in hashTable)
		{
			PlayerTaskBase item = SerializableHashtable.LoadFromHashtable(entry.Value as Hashtable, reflection, typeof(T)) as PlayerTaskBase;
			// The entry key becomes the record id, overriding any _id the mapping loaded.
			item._id = (string)entry.Key;
			string mapKey = String.Empty;
			
			// The event and daily dungeon tables map no _chapterID, which is why Reload and the
			// getters look those records up under their type name.
			if(item._chapterID != null)
			{
				mapKey = item._chapterID;
			}
			else
			{
				mapKey = typeof(T).Name;
			}
			
			if(!reten.ContainsKey(mapKey))
			{
				reten[mapKey] = new List<T>();
			}
			
			reten[mapKey].Add(item as T);
		}
		return reten;
	}
	
	/// <summary>
	/// index points into _chapterList, which Reload sorts by descending _order. Out-of-range
	/// indexes and chapters without an entry throw; a T other than the three task types returns
	/// null.
	/// </summary>
	public List<T> GetListByChapter<T>(int index) where T: PlayerTaskBase
	{
		string key = _chapterList[index]._id;
		Type t = typeof(T);
		if(t == typeof(PlayerStory))
		{
			return _storyDic[key] as List<T>;
		}
		else if(t == typeof(PlayerEvent))
		{
			return _eventDic[key] as List<T>;
		}
		else if(t == typeof(PlayerDailyDungeon))
		{
			return _dailyDungeonDic[key] as List<T>;
		}
		
		return null;
	}
	
	
	public Dictionary<string, MissionDisplayData> GetMissionsDictionary()
	{
		return _missionDic;
	}
	
	/// <summary>
	/// Returns null for an unknown mission id instead of throwing.
	/// </summary>
	public MissionDisplayData GetMissionDisplayData(string missionID)
	{
		if(_missionDic.ContainsKey(missionID))
		{
			return _missionDic[missionID];
		}
		return null;
	}
	
    /// <summary>
    /// The game category is set before the request is sent. On failure an error box is shown and
    /// onInited is never called.
    /// </summary>
    public void InitPvPMission(string playerId, string playerRoleTypeId, bool isRevenge, 
        string pvpEventId, VOID_FUNCTION onInited)
    {
		LevelManager.Instance.CurrentGameCategorys = LevelManager.Categorys.PVPAsync;
        SydanoClient.Instance().SendBnMessage(CGSGenerator.MissionPvPStart(playerId, 
            playerRoleTypeId, isRevenge, pvpEventId), delegate(BnMessage bnMessage) 
        {
            if (bnMessage.IsMessageSuccess()) 
            {
                _currentMission = EWDataManager.Instance.GetDataFromCGS<MissionConfig>(bnMessage.RecvPayload);
                onInited();
            } 
            else 
            {
                int errorCode = bnMessage.ErrorCode;
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY); 
            }
            return;
        }, true);
    }
	
	/// <summary>
	/// Requires a success payload with a "return_data" table holding "aibro_data"; if "return_data"
	/// is missing, indexing the null cast throws. onInited runs before the analytics ids are set
	/// and the start event is traced.
	/// </summary>
	public void InitMission(LevelManager.Categorys category, string chapterId, string storyOrLikeThisId, string missionId, string aiBroId, string aiBroRoleType, VOID_FUNCTION onInited)
	{
		SydanoClient.Instance().SendBnMessage(CGSGenerator.MissionStart(category, chapterId, storyOrLikeThisId, missionId, aiBroId, aiBroRoleType), delegate(BnMessage bnMessage) 
		{
			Hashtable msgSendPayloadHash = null;
			if(bnMessage.IsMessageSuccess())
			{
				msgSendPayloadHash = bnMessage.GetRecvPayloadHash();
				_currentMission = EWDataManager.Instance.GetDataFromCGS<MissionConfig>(bnMessage.RecvPayload);
				LevelManager.Instance.AiBroBattleData = (((Hashtable)msgSendPayloadHash["return_data"])["aibro_data"]) as Hashtable;
				onInited();
				
				// _displayData comes from GetMissionDisplayData in DecodeData and is null when the
				// quest id is unknown, which would throw here.
				PluginManagerConst.MissionID = _currentMission._displayData._kontangentId;
				PluginManagerConst.MissionIDString = missionId;
				
				PluginManager.Instance.TraceMissionEvents("MISSION_STARTED", "MISSION_STARTED", _currentMission._displayData, 
							LevelManager.Instance.CurrentAiBroId);
			}
			else
			{
				int errorCode = bnMessage.ErrorCode;
				UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY);
			}
		}, true);	
	}
	
	/// <summary>
	/// Must follow a successful InitMission or InitPvPMission; otherwise it passes null or the
	/// previous mission.
	/// </summary>
	public void StartMission()
	{
		LevelManager.Instance.StartQuest(_currentMission);
	}
	
	/// <summary>
	/// Rebuilds every table from local JSON. _missionTaskDict is never cleared, so its entries are
	/// only overwritten by matching mission ids.
	/// </summary>
	public void Reload()
	{
		_currencyDisplayData = EWDataManager.Instance.GetDataFromCache<CurrencyDisplayDataList>("JsonData/CurrencyData");
		_itemDisplayDataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
		
		Hashtable missionHash = SydanoJson.jsonDecode((EWDataManager.Instance.LoadDataFromLocal("JsonData/MissionData") as TextAsset).text) as Hashtable;

		// Reuses the existing dictionary, so references already returned by GetMissionsDictionary
		// see the new contents.
		if(_missionDic == null)
		{
			_missionDic = new Dictionary<string, MissionDisplayData>();
		}
		else
		{
			_missionDic.Clear();
		}
		
		foreach(DictionaryEntry mission in missionHash)
		{
			MissionDisplayData missionDisplayData = SerializableHashtable.LoadFromHashtable(mission.Value as Hashtable, _missionTable, typeof(MissionDisplayData)) as MissionDisplayData;
			missionDisplayData._id = (string)mission.Key;
			foreach(ItemReward item in missionDisplayData._lootList)
			{
				item.UpdateInfo();
			}
			
			// Hashtable keys are unique, so no duplicate ids arise from one file; the check keeps
			// the first entry anyway.
			if(!_missionDic.ContainsKey(missionDisplayData._id))
			{
				_missionDic.Add(missionDisplayData._id, missionDisplayData);
			}
		}

        _allPlayerStoryList.Clear();
				
		missionHash = SydanoJson.jsonDecode( ( EWDataManager.Instance.LoadDataFromLocal( "JsonData/StoryData" ) as TextAsset ).text ) as Hashtable;
		_storyDic = LoadDate<PlayerStory>(missionHash, _storyTable);
		foreach (KeyValuePair<string, List<PlayerStory>> pair in _storyDic)
		{
			foreach (PlayerStory ps in pair.Value)
			{
				// Every story starts Locked after a reload, whatever state it had before.
				ps._state = PlayerStory.States.Locked;
				SetMissionTaskDic(ps._missionID, ps);
			}
            _allPlayerStoryList.AddRange(pair.Value);
        }
        // Sorting is required before any GetPlayerStory binary search.
        _allPlayerStoryList.Sort((x, y) => string.Compare( x._id, y._id ) );
		
		missionHash = SydanoJson.jsonDecode((EWDataManager.Instance.LoadDataFromLocal("JsonData/EventData") as TextAsset).text) as Hashtable;
		_eventDic = LoadDate<PlayerEvent>(missionHash, _eventTable);
		// Events are guarded against a missing "PlayerEvent" group; the daily dungeon pass below
		// is not, and GetAllPlayerDailyDungeon throws if that group is absent.
		if(_eventDic.ContainsKey("PlayerEvent"))
		{
			foreach(PlayerEvent playerEvent in _eventDic["PlayerEvent"])
			{
				SetMissionTaskDic(playerEvent._missionID, playerEvent);
			}
		}
		
		missionHash = SydanoJson.jsonDecode((EWDataManager.Instance.LoadDataFromLocal("JsonData/DailyDungeonData") as TextAsset).text) as Hashtable;
		_dailyDungeonDic = LoadDate<PlayerDailyDungeon>(missionHash,  _dailyDungeonTable);
		foreach(PlayerDailyDungeon playerDailyDungeon in GetAllPlayerDailyDungeon())
		{
			SetMissionTaskDic(playerDailyDungeon._missionID, playerDailyDungeon);
		}
		
		
		missionHash = SydanoJson.jsonDecode((EWDataManager.Instance.LoadDataFromLocal("JsonData/ChapterData") as TextAsset).text) as Hashtable;
		_chapterList.Clear();
		foreach(DictionaryEntry chapter in missionHash)
		{
			PlayerChapter playerChapter = SerializableHashtable.LoadFromHashtable(chapter.Value as Hashtable, _chapterTable, typeof(PlayerChapter)) as PlayerChapter;
			playerChapter._id = (string)chapter.Key;
			_chapterList.Add(playerChapter); 
		}
		
		// Descending by _order: orders 1, 3, 2 become 3, 2, 1.
		_chapterList.Sort((x, y) => y._order - x._order);
		UpdateForModData();
	}
	
	/// <summary>
	/// Null or empty mission ids are skipped; a repeated id replaces the earlier task.
	/// </summary>
	private void SetMissionTaskDic(string missionId, PlayerTaskBase baseData)
	{
		if(!String.IsNullOrEmpty(missionId))
		{
			_missionTaskDict[missionId] = baseData;
		}
	}
	
	public Dictionary<string, PlayerTaskBase> GetMissionTaskDict()
	{
		return _missionTaskDict;
	}
	
	/// <summary>
	/// Overlays mod JSON on the loaded data. Missions are replaced whole; stories, dungeons, events
	/// and chapters already present are updated in place, keeping fields the mod omits, and unknown
	/// ids are added. If the mod JSON does not decode to a table, nothing changes.
	/// </summary>
	public void UpdateForModData()
	{	
		Hashtable modHash = SydanoJson.jsonDecode(EWDataManager.Instance.CurDataModJson) as Hashtable;
		if(modHash != null)
		{
			if(modHash.ContainsKey("MissionData"))
			{
				Hashtable missionHash = modHash["MissionData"] as Hashtable;
				foreach(DictionaryEntry mission in missionHash)
				{
					MissionDisplayData missionDisplayData = SerializableHashtable.LoadFromHashtable(mission.Value as Hashtable, _missionTable, typeof(MissionDisplayData)) as MissionDisplayData;
					missionDisplayData._id = (string)mission.Key;
					foreach(ItemReward item in missionDisplayData._lootList)
					{
						item.UpdateInfo();
					}
					
					// The whole record is replaced, so objects taken earlier from _missionDic keep
					// the old data.
					if(_missionDic.ContainsKey(missionDisplayData._id))
					{
						_missionDic[missionDisplayData._id] = missionDisplayData;
					}
					else
					{
						_missionDic.Add(missionDisplayData._id, missionDisplayData);
					}
				}
			}
			
			if(modHash.ContainsKey("StoryData"))
			{
				Hashtable missionHash = modHash["StoryData"] as Hashtable;
                foreach (DictionaryEntry mission in missionHash)
                {
                    string storyId = mission.Key.ToString();

                    int idx = UIUtils.BinarySearch(_allPlayerStoryList, null, (x, y) => {
                        return string.Compare(storyId, y._id);
                    });
                    if (idx >= 0)
                    {
                        // This overload fills the existing story object, so its state and any
                        // fields the mod omits are kept.
                        SerializableHashtable.LoadFromHashtable(_allPlayerStoryList[idx], mission.Value as Hashtable, _storyTable, typeof(PlayerStory));
                    }
                    else
                    {
                        PlayerStory playerStory = SerializableHashtable.LoadFromHashtable(mission.Value as Hashtable, _storyTable, typeof(PlayerStory)) as PlayerStory;
                        playerStory._id = storyId;
                        _allPlayerStoryList.Add(playerStory);
                        // A new story is added to its chapter's list, but not to _missionTaskDict.
                        if (!_storyDic.ContainsKey(playerStory._chapterID))
                        {
                            _storyDic.Add(playerStory._chapterID, new List<PlayerStory>());
                        }
                        _storyDic[playerStory._chapterID].Add(playerStory);
                    }
                    // Re-sorting after each entry lets the next entry's binary search find a story
                    // added by an earlier one.
                    _allPlayerStoryList.Sort((x, y) => string.Compare(x._id, y._id));
				}
			}
			if(modHash.ContainsKey("DailyDungeonData"))
			{
				Hashtable missionHash = modHash["DailyDungeonData"] as Hashtable;
				foreach(DictionaryEntry mission in missionHash)
				{
					string dailyDungeonDataId = mission.Key.ToString();
					
					// Throws KeyNotFoundException if Reload left no "PlayerDailyDungeon" group;
					// new dungeons join that group whatever their chapter id.
					PlayerDailyDungeon playerDailyDungeon = GetPlayerDailyDungeon(dailyDungeonDataId);
					if(playerDailyDungeon != null)
					{
						SerializableHashtable.LoadFromHashtable(playerDailyDungeon, mission.Value as Hashtable, _dailyDungeonTable, typeof(PlayerDailyDungeon));
					}
					else
					{
						playerDailyDungeon = SerializableHashtable.LoadFromHashtable(mission.Value as Hashtable, _dailyDungeonTable, typeof(PlayerDailyDungeon)) as PlayerDailyDungeon;
						playerDailyDungeon._id = dailyDungeonDataId;
						_dailyDungeonDic["PlayerDailyDungeon"].Add(playerDailyDungeon);
					}
				}
			}
			
			if(modHash.ContainsKey("EventData"))
			{
				Hashtable missionHash = modHash["EventData"] as Hashtable;
				foreach(DictionaryEntry mission in missionHash)
				{
					string eventDataId = mission.Key.ToString();
					
					PlayerEvent playerEvent = GetPlayerEvent(eventDataId);
					if(playerEvent != null)
					{
						SerializableHashtable.LoadFromHashtable(playerEvent, mission.Value as Hashtable, _eventTable, typeof(PlayerEvent));
					}
					else
					{
						playerEvent = SerializableHashtable.LoadFromHashtable(mission.Value as Hashtable, _eventTable, typeof(PlayerEvent)) as PlayerEvent;
						playerEvent._id = eventDataId;
						_eventDic["PlayerEvent"].Add(playerEvent);
					}
				}
			}
			
			if(modHash.ContainsKey("ChapterData"))
			{
				Hashtable missionHash = modHash["ChapterData"] as Hashtable;
				foreach(DictionaryEntry mission in missionHash)
				{
					string chapterId = mission.Key.ToString();
					
					PlayerChapter chapter = _chapterList.Find((pdd) =>
					{
						return pdd._id == chapterId;
					});
					if(chapter != null)
					{
						SerializableHashtable.LoadFromHashtable(chapter, mission.Value as Hashtable, _chapterTable, typeof(PlayerChapter));
					}
					else
					{
						chapter = SerializableHashtable.LoadFromHashtable(mission.Value as Hashtable, _chapterTable, typeof(PlayerChapter)) as PlayerChapter;
						chapter._id = chapterId;
						_chapterList.Add(chapter);
					}
					
					// Sorting after each addition keeps GetListByChapter indexes in descending
					// _order.
					_chapterList.Sort((x, y) => y._order - x._order);
				}
			}
		}
	}
	
	/// <summary>
	/// Server-side mission data: LoadBasicData fills the scene list from the start-mission payload,
	/// and callers step through it with CurrentSceneIndex, Data and NextSceneConfig.
	/// </summary>
	[Serializable]
	public class MissionConfig : DataObject
	{
		public ulong _randSeed = 0;
		public MissionDisplayData _displayData;
		
		protected int _currentSceneIndex = 0;
		protected List<PlayerTaskManager.MissionConfig.SceneConfig> _scenesConfig = new List<PlayerTaskManager.MissionConfig.SceneConfig>();
		
		public List<PlayerTaskManager.MissionConfig.SceneConfig> SceneConfigList
		{
			get
			{
				return _scenesConfig;
			}
		}
		
		public int CurrentSceneIndex
		{
			get
			{
				return _currentSceneIndex;
			}
			set
			{
				_currentSceneIndex = value;
			}
		}
		
		/// <summary>
		/// Throws ArgumentOutOfRangeException when there are no scenes.
		/// </summary>
		public PlayerTaskManager.MissionConfig.SceneConfig Data
		{
			get
			{
				return _scenesConfig[_currentSceneIndex];
			}
		}
		
		/// <summary>
		/// Reading this advances the index: with 3 scenes it goes 0→1 (true), 1→2 (true), then
		/// returns false and stays at 2.
		/// </summary>
		public bool NextSceneConfig
		{
			get
			{
				if(_currentSceneIndex < (_scenesConfig.Count - 1))
				{
					_currentSceneIndex++;
					return true;
				}
				
				return false;
			}
		}
		
		/// <summary>
		/// Decodes only when both "role_profile" and "quest_data" are present; a payload carrying
		/// only an error code is logged. A resData that is not a Hashtable makes the ContainsKey
		/// calls throw.
		/// </summary>
		public override void LoadBasicData(object resData)
		{
			Hashtable msgSendPayloadHash  = (resData)as Hashtable;
			
			if(msgSendPayloadHash.ContainsKey ("role_profile") &&
				msgSendPayloadHash.ContainsKey ("quest_data"))
			{
				PlayerAccountManager.Instance.TryRetrieveAccountRoleData(msgSendPayloadHash);
				DecodeData(msgSendPayloadHash["quest_data"] as Hashtable, msgSendPayloadHash ["role_profile"] as Hashtable);
			}
			else if(msgSendPayloadHash.ContainsKey("code"))
			{
				string errorCode = "N/A";
				string message = "N/A";
				
				if(msgSendPayloadHash.ContainsKey("code"))
				{
					errorCode = msgSendPayloadHash["code"].ToString();
				}
				if(msgSendPayloadHash.ContainsKey("msg"))
				{
					message = msgSendPayloadHash["msg"].ToString();
				}
				
				PlayerAccountManager.LogGUI("error code: " + errorCode + " message: " + message);
			}
		}

		public override void AppendData(object resData)
		{
		}
		
		public override void LoadModData()
		{
		}
		
		/// <summary>
		/// Rebuilds the scene list from the quest table. RandomSeed must parse as UInt64 or this
		/// throws. Every scene shares the same player_attrs table. EnableFollower is true when its
		/// text contains "1", so "1" and "10" are true and "0" is false. Loot rarity is collected
		/// only when MissionConfigID exists, and the index is reset to the first scene.
		/// </summary>
		private void DecodeData(Hashtable missinTable, Hashtable roleTable)
		{
			_scenesConfig.Clear();
			_displayData = PlayerTaskManager.Instance.GetMissionDisplayData(missinTable["QuestID"] as string);
			
			if(missinTable.Contains("RandomSeed"))
			{
				_randSeed = UInt64.Parse(missinTable["RandomSeed"].ToString());
			}
			
			//MissionConfigID Base data
			if(missinTable.Contains("MissionConfigID"))
			{
				ArrayList missionConfigIDList = missinTable["MissionConfigID"] as ArrayList;
				foreach(Hashtable scene in missionConfigIDList)
				{
					PlayerTaskManager.MissionConfig.SceneConfig sceneConfig = new PlayerTaskManager.MissionConfig.SceneConfig();
					sceneConfig._sceneName = scene["SceneName"] as string;
					Hashtable taggerData = scene["TriggerGroupID"] as Hashtable;
					sceneConfig._triggerData = taggerData["TriggerConfig"] as Hashtable;
					sceneConfig._enemyData = taggerData["EnemyTrigger"] as Hashtable;
					sceneConfig._playerData = roleTable["player_attrs"] as Hashtable;
					sceneConfig._enableFollower = taggerData["EnableFollower"].ToString().Contains("1");
					_scenesConfig.Add(sceneConfig);
				}

				LootManager.Instance.CollectAllLootsRareLevel( missinTable );
			}			
			
			_currentSceneIndex = 0;
		}
		
		/// <summary>
		/// Per-scene data: the scene name, trigger and enemy tables from TriggerGroupID, the shared
		/// player attributes, and the follower flag.
		/// </summary>
		public class SceneConfig
		{
			public string _sceneName;		//SceneName
			public Hashtable _triggerData;		//TriggerConfig
			public Hashtable _enemyData;		//EnemyTrigger
			public Hashtable _playerData;
			
			public bool _enableFollower;
		}
	}
}

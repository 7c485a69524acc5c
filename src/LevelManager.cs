/*
 * Runs one battle mission from scene loading to result reporting, and also loads the town between
 * missions. StartQuest stores the mission config and seeds the shared random generator. LoadLevel
 * then drives DoLoadLevel, which loads the battle scene and the battle UI, builds object pools for
 * the player, the follower, enemies and summons, parses triggers and spawns the player before
 * setting LevelState to InLevel. Triggers call SpawnEnemyTrigger, and the watchdog dictionaries
 * track each spawned enemy until EnemyDown. FinishLevel either reloads into the mission's next
 * scene or calls EndLevel, which reports to the server and handles the reply. Clear,
 * ClearImmediately and the town loaders tear down the level objects afterwards.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// LevelState is the main guard: LoadLevel sets Loading, StartSubLevel sets InLevel and EndLevel
/// sets OutLevel. FinishLevel and EndLevel return at once when the state is OutLevel, so a second
/// end request for the same mission is ignored. Update only advances the timers while the state is
/// InLevel.
/// </summary>
public class LevelManager : MonoBehaviour
{
	/// <summary>
	/// Nested logger singleton that tags its output with the manager's name; every Logger.Debug
	/// call in this class goes through it.
	/// </summary>
	private class Logger : LoggerSingleton<Logger>
	{
		public Logger()
		{
			SetLoggerName("LevelManager");
		}
	}

	/// <summary>
	/// Loading covers the async scene and pool work, InLevel is the playable phase, and OutLevel is
	/// set as the first step of EndLevel.
	/// </summary>
	public enum LevelStates
	{
		OutLevel,
		Loading,
		InLevel,
		LockPlayer
	}
	/// <summary>
	/// CurrentGameCategorys selects the EndLevel path: PVPAsync uses its own server request and
	/// reply handling, RandomMission victories remove the played story, and TutorialMission
	/// victories end the tutorial.
	/// </summary>
	public enum Categorys
	{
		PlayerStory,
		RandomMission,
		DailyDungeon,
		BossEvent,
		TutorialMission,
		PVPAsync,
	}
	/// <summary>
	/// EndLevel maps Victory to isVictory and Quit to isQuit, so Failed is the case where both are
	/// false; Quit also skips the mission-over UI message and the result music.
	/// </summary>
	public enum EndLevelResult
	{ 
		Victory,
		Failed,
		Quit,
	}
	/// <summary>
	/// Each value is an index into _totalCounter, which has MAX (100) slots, so the gaps between
	/// groups are just unused slots; any new entry must stay below MAX or indexing the array
	/// throws.
	/// </summary>
	public enum VarNeedCount
	{
		ENERGY_CURRENT = 0,
		ENERGY_GAIN_TOTAL = 1,
		ENERGY_COST = 2,
		ENERGY_GAIN_BY_POTION = 3,
		ENERGY_GAIN_BY_OTHER = 4,
		ENERGY_MAX = 5,
		SKILL_1_UES_TIMES = 15,
		SKILL_2_UES_TIMES = 16,
		SKILL_3_UES_TIMES = 17,
		SKILL_4_UES_TIMES = 18,
		SKILL_5_UES_TIMES = 19,
		SKILL_6_UES_TIMES = 20,
		SKILL_7_UES_TIMES = 21,
		SKILL_8_UES_TIMES = 22,
		SKILL_9_UES_TIMES = 23,
		SKILL_10_UES_TIMES = 24,
		SKILL_1_CD_MIN_TIME = 30,
		SKILL_2_CD_MIN_TIME = 31,
		SKILL_3_CD_MIN_TIME = 32,
		SKILL_4_CD_MIN_TIME = 33,
		SKILL_5_CD_MIN_TIME = 34,
		SKILL_6_CD_MIN_TIME = 35,
		SKILL_7_CD_MIN_TIME = 36,
		SKILL_8_CD_MIN_TIME = 37,
		SKILL_9_CD_MIN_TIME = 38,
		SKILL_10_CD_MIN_TIME = 39,
		SKILL_1_ENG_COST = 40,
		SKILL_2_ENG_COST = 41,
		SKILL_3_ENG_COST = 42,
		SKILL_4_ENG_COST = 43,
		SKILL_5_ENG_COST = 44,
		SKILL_6_ENG_COST = 45,
		SKILL_7_ENG_COST = 46,
		SKILL_8_ENG_COST = 47,
		SKILL_9_ENG_COST = 48,
		SKILL_10_ENG_COST = 49,
		HIT_POINT = 50,
		HIT_TOTAL = 55,
		HIT_INVALID_HITID = 56,
		HIT_INVALID_SELF = 57,
		HIT_INVALID_DEAD = 58,
		HIT_INVALID_GOD = 59,
		HIT_INVALID_AU = 60,
		HIT_VALID = 61,
		HIT_VALID_HANDLEBYOTHER = 62,
		HIT_VALID_HPNOTCHANGE = 63,
		HIT_VALID_HPCHANGE = 64,
		ATTACK_MAX_POINT = 65,
		ATTACK_MAX_POINT_FD = 66,
		CC_MAX_FD = 67,
		CP_MAX_FD = 68,
		DEFENCE_MAX_POINT_FD = 69,
		AC_START = 80,
		AC_HP = 81,
		AC_ATT = 82,
		AC_DEF = 83,
		AC_CSC = 84,
		AC_CSD = 85,
		AC_XPA = 86,
		AC_SCA = 87,
		AC_MF = 88,
		AC_RE = 89,
		AC_ATTM = 90,
		AC_DEFM = 91,
		MAX = 100,
	}

    private const float FollowerOffsetMin = 2.0f;
    private const float FollowerOffsetMax = 5.0f;
    protected ActorList _actorList;
    protected PlayerTaskManager.MissionConfig _missionConfig;
    private int _curLevelIndex = -1;
    /// <summary>
    /// Set the first time the player is taken from its pool in SpawnAC and kept across scene loads
    /// with DontDestroyOnLoad. Later SpawnAC calls re-spawn this same object instead of pooling a
    /// new one. The teardown coroutines set it back to null.
    /// </summary>
    private ActionController _curLocalPlayerAC = null;
    private ActionController _curFollowerAC = null;
    public static bool _spawnLimitNeedDisappear = false;
    /// <summary>
    /// Static, so it outlives a single quest: StartQuest only replaces it when the new seed is
    /// non-zero, and a zero seed leaves the previous generator in use by GetRandom01.
    /// </summary>
    private static MersenneTwister.MT19937_32 _curRandGen;
    
	/// <summary>
	/// Loaded through EWDataManager.LoadData in CreateCamera for every level load; the resulting
	/// CameraController is destroyed again during teardown.
	/// </summary>
	public string _cameraControllerPath = "Assets/Camera/CameraController.prefab"; 
	/// <summary>
	/// Makes the bundle download and the server news step in OnEnterTown run only on the first town
	/// entry of the session.
	/// </summary>
	private bool _isFirstEnterTown = true;	
	/// <summary>
	/// When true, DoLoadLevel builds enemy pools for every scene of the mission at once instead of
	/// rebuilding them for each scene.
	/// </summary>
	private static bool _poolForAll = false;
    /// <summary>
    /// Both flags are reset by StartQuest and set by the pool coroutines, so the player and
    /// follower pools are built once per quest and survive its later scenes.
    /// </summary>
    private bool _poolPlayerAndFollowerReady = false;
    private bool _poolEnemyReady = false;
	
	// asset
	private AsyncOperation _asyncLoadScene = null;
	private AsyncOperation _asyncLoadUI = null;
	
    // Boss战胜利和失败次数
    public int LastestMissionVictoryCount;
    public int LastestMissionLoseCount;

	public int CurLevelIndex { get { return _curLevelIndex;} }
    public int LevelLoadingProgress{ get; set; }
    //数值类用于构建数据标签
    public string _texBuilderPrebPath = "TexBuilder/TexBuilder2";
    /// <summary>
    /// LoadLevel replaces this array with a new one, so every counter starts at zero for each level
    /// load, including each scene of a multi-scene mission.
    /// </summary>
    protected float[] _totalCounter = new float[(int)VarNeedCount.MAX];
    public float[] TotalCounter{ get { return _totalCounter; } }

    public LevelStates LevelState {get; set;}
    /// <summary>
    /// ElapsedTime is reset only by StartLevel, which runs for the first scene, so it spans the
    /// whole mission; SubElapsedTime is reset in StartSubLevel for each scene.
    /// </summary>
    public float ElapsedTime { get; set; }
    public float SubElapsedTime { get; set; }
	
	/// <summary>
	/// Assigned in Awake; if several LevelManager components wake, Instance refers to whichever
	/// woke last.
	/// </summary>
	protected static LevelManager _instance = null;
	public static LevelManager Instance { get { return _instance; } }
	
    // summon object
    private List<SummonACInfo> summInfoList = new List<SummonACInfo>();
    private List<ActionController> summPrefabList = new List<ActionController>();

    private CacheObjectPoolManager cachePoolMgr { get { return CacheObjectPoolManager.Inst; } }

    // trigger watchdog
    protected Dictionary<int, List<int>> _watchDogForEnemy = new Dictionary<int, List<int>>();
    protected Dictionary<int, List<int>> _watchDogForTrigger = new Dictionary<int, List<int>>();
    protected Dictionary<int, TriggerDetector> _enemyIDTriggerMap = new Dictionary<int, TriggerDetector>();

    // blur test
    public int hSliderValueBlurLv = 4;
    public float hSliderValueSpreadLv = 0.2f;
    /// <summary>
    /// One entry per actor ID while pools are planned: total count over all groups, the largest
    /// count inside any single group (used as the pool size), and the prefab built for that actor.
    /// </summary>
    private class EnemyInfo
    {
        public string _actorID;
        public int _countTotal;
        public int _countMaxEachGroup;
        public ActionController _acPrefab;
    }

    /// <summary>
    /// Actor IDs that got enemy pools; ReturnAllEnemyCacheObject and DestroyAllEnemyPool act on
    /// exactly these names.
    /// </summary>
    private List<string> _curSceneEnemyTypeNameList = new List<string>();

    /// <summary>
    /// Set from the reply's "return_data" in EndLevel and then parsed into the account and role
    /// info.
    /// </summary>
    public Hashtable BattleEndHashTable { get; set; }
    public bool ProcessEquipTex { get; set; }
    public bool IsOpenMip { get; set; }
    /// <summary>
    /// These ids are sent with result reports and used to update the role's last mission in
    /// EndLevel.
    /// </summary>
    public string CurrentChapterId { get; set; }
    public string CurrentStoryOrLikeThisId { get; set; }
    public string CurrentMissionId { get; set; }
    public Categorys CurrentGameCategorys { get; set; }

    /// <summary>
    /// Uses the mission's seeded MT19937 generator when one exists, so runs with the same seed draw
    /// the same sequence; without a seed it falls back to Unity's Random.Range, whose float form
    /// can return both 0 and 1.
    /// </summary>
    public static float GetRandom01()
    {
        if (_curRandGen != null)
        {
            return (float)_curRandGen.RandomReal();
        }
        return UnityEngine.Random.Range(0f, 1f);
    }

    /// <summary>
    /// Registers the AC_SUMMON handler; OnDestroy removes it so the dispatcher no longer calls into
    /// a destroyed component.
    /// </summary>
    private void Awake()
    {
        _instance = this;
        ProcessEquipTex = true;
		CurrentStoryOrLikeThisId = string.Empty;
        ManagerEventDispatcher.RegCommon("AC_SUMMON", OnEventACSummon);
    }

    private void OnDestroy()
    {
        ManagerEventDispatcher.UnRegCommon("AC_SUMMON", OnEventACSummon);
    }

    /// <summary>
    /// Only clears the follower data; level objects and pools are left to Clear or
    /// ClearImmediately.
    /// </summary>
    public void ResetManager()
	{
		ClearAiBroData();
	}

    /// <summary>
    /// Expects options as [summoner ActionController, SummonACInfo, SummonInfo, boxed int count];
    /// the cast of options[3] throws if that entry is not an int. One coroutine is started per
    /// summon, and the return value is always null.
    /// </summary>
    private object[] OnEventACSummon(object[] options)
    {
        ActionController ac = options[0] as ActionController;
        SummonACInfo info = options[1] as SummonACInfo;
        SummonInfo summInfo = options[2] as SummonInfo;
        int summCount = (int)options[3];

        for (int i = 0; i < summCount; ++i)
        {
            StartCoroutine(ACSummonSingleCoro(ac, info, summInfo));
        }

        return null;
    }

    /// <summary>
    /// Takes an object from the pool keyed by the summon's type name, so that pool must already
    /// exist; the pool coroutines create it from summInfoList.
    /// </summary>
    private IEnumerator ACSummonSingleCoro(ActionController ac, SummonACInfo acInfo, SummonInfo info)
    {
        string actorID = acInfo._acConfig.typeName;
        GameObject summACObj = cachePoolMgr.GetOneObjectFromPool<CacheACInfo>(actorID) as GameObject;
        ActionController summAC = summACObj.GetComponent<ActionController>();
        
        // set some attr
        summAC.ACAttrConfig._hitPoint = (int)(ac.ACAttrConfig._hitPoint * acInfo._HPPerc);
        summAC.ACAttrConfig._attack = (int)(ac.ACAttrConfig._attack * acInfo._attackPerc);
        summAC.ACAttrConfig._defense = (int)(ac.ACAttrConfig._defense * acInfo._defensePerc);

        // Waits one frame after the pool hand-out and stat changes before the master is linked and
        // the summon spawns.
        yield return null;
        summAC.agtAI.SummonMaster = ac;

        // SPT_ON_SELF spawns at the summoner's current position; any other type uses the
        // summoner's own spawn location.
        Vector3 spawnPos = info._posType == SUMM_POS_TYPE.SPT_ON_SELF ? ac.ThisTransform.position : ac.spawnLocation;
        Vector3 offset = Vector3.zero;
        // The offset is applied only when both radii are positive and max exceeds min. X and Z are
        // drawn separately from [min, max], so both are positive: min 1 and max 3 place the summon
        // between (1,0,1) and (3,0,3) from the base point.
        if (info._randomRadiusMin > 0.0f && info._randomRadiusMax > 0.0f && info._randomRadiusMax > info._randomRadiusMin)
        {
            offset = new Vector3(UnityEngine.Random.Range(info._randomRadiusMin, info._randomRadiusMax), 0.0f, UnityEngine.Random.Range(info._randomRadiusMin, info._randomRadiusMax));
        }
        summAC.spawnLocation = spawnPos + offset;
        summAC._logEnabled = summAC.ACDataConfig._debugConfig._enableLogAtStart;
        summAC.ACToSpawn();
        // Tells the summoner's AI about the new minion after it has been spawned.
        ac.agtAI.OnSummonMinionSpawned(summAC);
    }

	private void Update()
	{
		if(LevelState == LevelStates.InLevel)
		{
			ElapsedTime += Time.deltaTime;
			SubElapsedTime += Time.deltaTime;
		}
	}

    /// <summary>
    /// Switches the game mode to battle, stores the config and seeds the generator only for a
    /// non-zero seed. It resets loot and clears both pool-ready flags so the new quest rebuilds its
    /// pools. It then records LoadLevel as NextLoadType before loading the loadingLevel scene
    /// synchronously.
    /// </summary>
    public void StartQuest(PlayerTaskManager.MissionConfig mc)
    {
		GameManager.Instance.CurPlayerModeStatus = GameManager.PlayerModStatus.PMS_BATTLE;
        _missionConfig = mc;

        if (_missionConfig._randSeed != 0)
        {
            _curRandGen = new MersenneTwister.MT19937_32(_missionConfig._randSeed);
        }

		LootManager.Instance.ResetLoot();
       
        _poolPlayerAndFollowerReady = false;
        _poolEnemyReady = false;

        LoadingLevel.NextLoadType = LoadingLevel.LoadType.LoadLevel;
        Application.LoadLevel("loadingLevel");
    }
	
	/// <summary>
	/// Prepares the state for DoLoadLevel: town marked not loaded, Loading state, progress 0, fresh
	/// counters, and the nav layer mask reset to -1 before DoLoadLevel may change it for a
	/// particular scene.
	/// </summary>
	public void LoadLevel()
	{
        IsTownLoaded = false;
        LevelState = LevelStates.Loading;
        LevelLoadingProgress = 0;
        _totalCounter = new float[(int)VarNeedCount.MAX];
		ActionControllerManager.Instance.CurNavLayerMask = -1;
        StartCoroutine(DoLoadLevel());
    }

    public void LoadTown(string defaultOpenNode = "")
    {
        StartCoroutine(DoLoadTown(defaultOpenNode));
    }
    
    /// <summary>
    /// Requests the players' info and then branches. When the tutorial mission is still required it
    /// forces that mission, ends loading and stops. Otherwise it loads Town_Castle asynchronously,
    /// polling once per frame, and waits for TownManager to report initialized before opening any
    /// UI.
    /// </summary>
    IEnumerator DoLoadTown(string defaultOpenNode = "")
    {
        TownManager.Inst.RequestPlayersInfo();

        if (Singleton<TutorialManager>.Instance.IsNeedEnterTutorialMission())
        {
            Singleton<TutorialManager>.Instance.ForceEnterTutorialMission();
            LoadingLevel.LoadingFinished();
            yield break;
        }

        AsyncOperation isloadFinished = Application.LoadLevelAsync("Town_Castle");
        while (!isloadFinished.isDone)
        {
            yield return null;
        }

        // Activating and then deactivating the HUD leaves it inactive, but the brief activation
        // lets Unity run the object's enable callbacks (and Awake on first activation) before the
        // town UI is opened.
        Singleton<TutorialManager>.Instance.GetTownHud().gameObject.SetActive(true);
        Singleton<TutorialManager>.Instance.GetTownHud().gameObject.SetActive(false);

        TownManager.Inst.Init();

        while (!TownManager.initialized)
        {
            yield return null;
        }
        UIManager.Instance.OpenCurrencyBar();

		yield return null;

		// A requested node is only opened when the tutorial does not need to check the town UI and
		// the name is not empty; in every other case the Login node of the town HUD is opened.
		if (!Singleton<TutorialManager>.Instance.IsNeedCheckTownUI() &&
		    !string.IsNullOrEmpty(defaultOpenNode))
		{
			UIManager.Instance.OpenUINode(defaultOpenNode);
			// Only the world map node sends the extra plugin request, and the town HUD's pad
			// manager is re-registered after any requested node opens.
			if (defaultOpenNode == "UIWorldMap")
			{
				PluginManager.Instance.MoPubRequest("WorldMapAfterMission");
			}
			UITownHUD townHud = UIManager.Instance.transform.FindChild("Camera/TownHUD").GetComponent<UITownHUD>();
			townHud._townPadManager.RegCommon();
		}
		else
		{
			UIManager.Instance.OpenTownhudUINode("Login");
		}

        yield return null;

        SoundManager.Instance.PlayBGM("bgm_town");
       
        UICurrencyBar.NeedRefresh = true;
		OnEnterTown();
        yield return null;
        // IsTownLoaded turns true only here, after the town UI, music and OnEnterTown have run,
        // and just before the loading screen is told it has finished.
        IsTownLoaded = true;

        // loading complete
        LoadingLevel.LoadingFinished();
    }
	//进入城镇成功事件
	private void OnEnterTown()
	{
		// The bundle auto-download starts only when no tutorial mission is pending, and server
		// news only after all normal tutorials are done; both are skipped on later entries once
		// the flag is cleared.
		if(_isFirstEnterTown)
		{
			if(!Singleton<TutorialManager>.Instance.IsNeedEnterTutorialMission())
			{
				AssetBundlesManager.Instance.StartLoadAutoDownload(onAutoLoadSuccess, onAutoLoadFailed);
			}
            //新的服务器公告
            if (ServerpostUtil.IsServerNews && Singleton<TutorialManager>.Instance.IsCompleteAllNormalTutorial())
            {
                string downloadurl = AssetBundlesConfig.ProcessBaseURL(ServerpostUtil.ServerNewsAddressRoot, AssetBundlesConfig.CurrentDebugMode);
                // The "<Language>" placeholder in the news address is replaced with the current
                // localization language before the web view opens full screen.
                downloadurl = downloadurl.Replace("<Language>", Localization.instance.currentLanguage);
                NativeUI.ShowNativeBoundWebView(downloadurl, "Manager", "OnCloseServerNews", 0f, 0f, Screen.width, Screen.height);
            }
           
			
			_isFirstEnterTown = false;
		}

		PluginManager.Instance.OnEnterTown();
	}

    private void onAutoCheckSuccess(string taskId)
    {
        Logger.Debug("onAutoCheckSuccess");
        PluginManager.Instance.TraceOnEvent(ServerpostUtil.GetNetWorkType(), "APP", "BUNDLE_DWNLD_FINISH", string.Empty, true, PluginManagerConst.MissionID);
    }

    private void onAutoCheckStart(string taskId)
    {
        Logger.Debug("onAutoCheckStart");
        PluginManager.Instance.TraceOnEvent(ServerpostUtil.GetNetWorkType(), "APP", "BUNDLE_DWNLD_START", string.Empty, true, PluginManagerConst.MissionID);
    }

    /// <summary>
    /// Reports the failure and then re-queues the same bundle list under the same taskId with the
    /// same three callbacks, so each failure schedules another attempt at that list.
    /// </summary>
    private void onAutoCheckFailed(string taskId)
    {
        PluginManager.Instance.TraceOnEvent(ServerpostUtil.GetNetWorkType(), "APP", "BUNDLE_DWNLD_FAIL", string.Empty, true, PluginManagerConst.MissionID);
        AssetBundlesManager.AutoDownloadInfo info = AssetBundlesManager.Instance.GetAutoDownloadInfo(taskId);
        AssetBundlesManager.Instance.CleanDownloadList();
        AssetBundlesManager.Instance.AddDownloadTask((string[])info.bundleNameList.ToArray(typeof(string)), 
        onAutoCheckStart, onAutoCheckSuccess, onAutoCheckFailed, false, taskId);
    }

    /// <summary>
    /// Clears Unity's asset bundle cache before the check step; both load outcomes, success or
    /// failure, continue with StartAutoCheckDownload.
    /// </summary>
    private void onAutoLoadFailed(string taskId)
    {
        LoggerSingleton<AppLogger>.Info("Auto Load Failed On " + taskId);
        Caching.CleanCache();
        AssetBundlesManager.Instance.StartAutoCheckDownload(onAutoCheckStart, onAutoCheckSuccess, onAutoCheckFailed);
    }

    private void onAutoLoadSuccess(string taskId)
    {
        Logger.Debug("onAutoLoadSuccess");
        AssetBundlesManager.Instance.StartAutoCheckDownload(onAutoCheckStart, onAutoCheckSuccess, onAutoCheckFailed);
    }
	
    /// <summary>
    /// Ends one scene of the mission. It completes the TimeUp task and clears objects and
    /// indicators. With a next scene configured it disables the player and follower, returns
    /// enemies to their pools and reloads through the loading scene; the player and follower
    /// persist through DontDestroyOnLoad. Otherwise it grants the coins and ends the level as a
    /// victory.
    /// </summary>
    public void FinishLevel()
    {
        // 避免出现一些无法预期的问题
        if (LevelState == LevelStates.OutLevel) return;

        Singleton<UITaskTips>.Instance.CompleteTask(ConditionData.EndLevelConditions.TimeUp);

        ObjectManager.Instance.Clear();
        // 清空指示器
        if (Singleton<UIIndicatorManager>.Instance != null)
        {
            Singleton<UIIndicatorManager>.Instance.Cleanup();
        }
       
        if(_missionConfig.NextSceneConfig)
        {
			LootManager.Instance.ClearLootObject();
			BattleHudManager.Instance.transform.root.GetComponent<BattleUIRootAdaption>().GoBackToTownUiNode();
			
            //primary side effects of first stage
            if (_curLocalPlayerAC != null)
            {
                // Collider and navigation are switched off so the persistent player does nothing
                // during the scene change; SpawnAC turns both back on when it re-spawns the
                // player.
                _curLocalPlayerAC.ACEnableCollider(false);
                _curLocalPlayerAC.agtMove.NavEnabled = false;
            }
            if (_curFollowerAC != null)
            {
                _curFollowerAC.ACEnableCollider(false);
                _curFollowerAC.agtMove.NavEnabled = false;
            }
            ReturnAllEnemyCacheObject();
			
			//go to next stage
            LoadingLevel.NextLoadType = LoadingLevel.LoadType.LoadLevel;
            Application.LoadLevel("loadingLevel");
        }
        else
        {
			LootManager.Instance.LootCoins();
            EndLevel(EndLevelResult.Victory);
        }
    }

    /// <summary>
    /// Unity calls this after each scene load; fog is turned off for low graphics quality whatever
    /// scene was loaded.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        if (GraphicQualityManager.graphicQuality == GraphicsQuality.Low)
        {
            RenderSettings.fog = false;
        }
    }

    /// <summary>
    /// Order matters here: scene, then battle UI, camera and tex builder, pools, triggers, then the
    /// player, and only then the InLevel state. Triggers and spawning rely on pools that already
    /// exist.
    /// </summary>
    private IEnumerator DoLoadLevel()
    {
        string sceneName = _missionConfig.Data._sceneName;
        // Only this scene name sets the nav layer mask to 1; every other scene keeps the -1 that
        // LoadLevel set.
        if (sceneName == "Boss3_Round_Medusa")
        {
            ActionControllerManager.Instance.CurNavLayerMask = 1;
        }
        Hashtable triggerData = _missionConfig.Data._triggerData;

        Logger.Debug("now loading scene " + sceneName);
        // The battle scene replaces the current scene, and battleui is then added on top of it
        // additively; each wait polls once at the end of a frame.
        _asyncLoadScene = Application.LoadLevelAsync(sceneName);
        while (!_asyncLoadScene.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        Logger.Debug("now loading scene: battleui");
        _asyncLoadUI = Application.LoadLevelAdditiveAsync("battleui");
        while (!_asyncLoadUI.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
		// Moves the battle UI root to its battle node; FinishLevel, EndLevel and
		// ForceDestroyAllLevelObjectCoro move it back to the town node.
		BattleHudManager.Instance.transform.root.GetComponent<BattleUIRootAdaption>().MoveToBattleUiNode();

        Logger.Debug("all scenes loaded.");

        CreateCamera();
        CreateTexBuilder();    
        
        // disable modern scene effect in low quality
        if (GraphicQualityManager.graphicQuality == GraphicsQuality.Low)
        {
            // In low quality the scene's particle root is only deactivated, while the
            // higher-detail object root is deactivated and destroyed.
            GameObject scene_particles = GameObject.Find("particle_effects");
            if (scene_particles) scene_particles.SetActive(false);
            GameObject scene_object_better = GameObject.Find("scene_objs_better");
            if (scene_object_better)
            {
                scene_object_better.SetActive(false);
                Destroy(scene_object_better);
            }
        }

        // 预备记忆池
        Logger.Debug("creating cache ac pool");

        // Player and follower pools are built once per quest; later scenes of the same quest skip
        // this step because the flag stays true.
        if (!_poolPlayerAndFollowerReady)
        {
            yield return(StartCoroutine(CreateCacheObjectPoolForPlayerAndFollower()));
        }

        // The all-scenes pool is built only when _poolForAll is set and it is not built yet. When
        // that condition is false, the pools named in _curSceneEnemyTypeNameList are destroyed and
        // new ones are built from this scene's enemy data.
        if (_poolForAll && !_poolEnemyReady)
        {
            yield return(StartCoroutine(CreateCacheObjectPoolForEnemyAll()));
        }
        else
        {
            DestroyAllEnemyPool();
            yield return (StartCoroutine(CreateCacheObjectPoolForEnemyCurScene(_missionConfig.Data._enemyData)));
        }

		yield return null;
        // Runs after the pools exist so materials the new prefabs use are not released.
        Singleton<MaterialManager>.Instance.ReleaseUnusedMaterialUnit();


        // 清空trigger watchdog
        _watchDogForEnemy.Clear();
        _watchDogForTrigger.Clear();
        _enemyIDTriggerMap.Clear();

        // 构造level级别的trigger
        TriggerAnalyse.Instance.UnzipData(triggerData);
        TriggerAnalyse.Instance.AddKillAllEnemyTrigger();

        // 初始化indicatoer
        if (Singleton<UIIndicatorManager>.Instance != null)
        {
            // 因为总有怪出生不及时的情况，所以这里提前点
            Singleton<UIIndicatorManager>.Instance.InitIndicatorPool(5);
        }
        if (Singleton<UITaskTips>.Instance != null)
        {
            // InitAllTask is called by name after 0.3 seconds, so renaming that method on
            // UITaskTips breaks this call without a compile error.
            Singleton<UITaskTips>.Instance.Invoke("InitAllTask", 0.3f);
        }

        Logger.Debug("loading complete");

		// StartLevel runs only for the first scene, so ElapsedTime and the player's hurt total
		// keep accumulating across later scenes.
		if(_missionConfig.CurrentSceneIndex == 0)
		{
			StartLevel();
		}

        // SpawnPlayer includes a half-second wait before the follower appears; StartSubLevel runs
        // only after it completes.
        yield return StartCoroutine(SpawnPlayer());
        
		StartSubLevel();

		yield return null;

        // loading complete
        LoadingLevel.LoadingFinished();
    }
    
    /// <summary>
    /// Resets the mission-wide timer and damage total and sets EWSkill's flag to init skill data
    /// from JSON.
    /// </summary>
    public void StartLevel()
    {
		ElapsedTime = 0;
		PlayerSelfHurtSumInBattle = 0;
        EWSkill._initDataFromJson = true;
    }
    
    IEnumerator SpawnPlayer()
    {
        // The player is spawned with a zero position and rotation because SpawnAC places any
        // "_player" actor at hero point 0 itself.
        Hashtable player = _missionConfig.Data._playerData;
  
        //spawn player
        SpawnAC(PlayerAccountManager.Instance.accountInfo.curRoleInfo.roleBattleActorID, Vector3.zero, 0.0f, player, null, false);

        yield return new WaitForSeconds(0.5f);
        //spawn follower
        if (_missionConfig.Data._enableFollower && !string.IsNullOrEmpty(CurrentAiBroId))
        {            
            // 跟随者初始位置放到玩家初始位置的中心的后面一点
            Transform bpoint = TriggerAnalyse.Instance.GetHeroPoint(0);

            // The follower starts 1.5 units behind hero point 0 and 1 unit to its left: with the
            // point at the origin facing +Z (right = +X), it lands at (-1, 0, -1.5).
            Vector3 followerPostion = (bpoint.position - bpoint.forward * 1.5f - bpoint.right);
            float followerOrientationY = bpoint.eulerAngles.y;
            string followerActorId = RoleInfo.ConvertToFollowerActorId(CurrentAiBroData["role"].ToString());

            SpawnAC(followerActorId, followerPostion, followerOrientationY, AiBroBattleData["aibro_attrs"] as Hashtable, null, false);
        }
    }

    /// <summary>
    /// Makes the scene playable: skill icons, InLevel state, async references dropped, the HP
    /// change handler registered (EndLevel unregisters it), ACTIVE_PAUSE sent and the per-scene
    /// timer reset.
    /// </summary>
    private void StartSubLevel()
    {
        PadManager.Instance.InitSkillIcons();
        LevelState = LevelStates.InLevel;
        _asyncLoadScene = null;
        _asyncLoadUI = null;
        ManagerEventDispatcher.RegUI(MSGTYPE_UI.AC_HP_CHANGE, OnACHPChanged);
		ManagerEventDispatcher.SendCommonMsg("ACTIVE_PAUSE", true);
		SubElapsedTime = 0;
        
        if (!EWCheat._isShowBattleHud && BattleHudManager.Instance != null)
        {
            // When the battle HUD cheat is off, the HUD's root panel alpha is set close to zero
            // instead of disabling it.
            BattleHudManager.Instance.transform.root.GetComponent<UIPanel>().alpha = 0.0011f;
        }
    }

    /// <summary>
    /// Sets OutLevel before anything else, so a repeated call returns at the top. It unregisters
    /// the HP handler, restores the UI camera, resets the battle HUD and skill buttons, and resets
    /// the player's form. It then sends the mission end to the server, and the reply callback does
    /// the result handling.
    /// </summary>
    public void EndLevel(EndLevelResult result)
    {
        // 避免出现一些无法预期的问题
        if (LevelState == LevelStates.OutLevel) return;

        Logger.Debug("PlayerSelfHurtSumInBattle  : " + PlayerSelfHurtSumInBattle.ToString("F2"));
      
        LevelState = LevelStates.OutLevel;
        ManagerEventDispatcher.UnRegUI(MSGTYPE_UI.AC_HP_CHANGE, OnACHPChanged);

        //恢复battleMenu下的Camera
        UIManager.Instance.transform.FindChild("Camera").gameObject.SetActive(true);

		bool isVictory = (result == EndLevelResult.Victory);
		bool isQuit = (result == EndLevelResult.Quit);

		BattleHudManager.Instance.transform.root.GetComponent<BattleUIRootAdaption>().GoBackToTownUiNode();
		BattleHudManager.Instance.ResetRageEffects();
        PadManager.Instance.DisableAllSkillButtons();
        Singleton<UIIndicatorManager>.Instance.Cleanup();

        ManagerEventDispatcher.SendCommonMsg("ENABLE_BUTTON", 5, 0, false);
		// _curLocalPlayerAC must already be set by a spawn here; it is dereferenced without a
		// check.
		_curLocalPlayerAC.agtAI.HandleInnerCmd(EWCommand.CMD.ACTION_RESETFORM, null);

        // PVP sends no loot table; on success it parses energy and PVP results and forwards
        // pvp_result to the PVP UI. The result music waits for that reply.
        if (CurrentGameCategorys == Categorys.PVPAsync)
        {
            SydanoClient.Instance().SendBnMessage(
                CGSGenerator.MissionEnd(CurrentGameCategorys, isVictory, null), msg =>
                {
                    if (msg.IsMessageSuccess())
                    {
                        Hashtable ret = msg.GetRecvReturnData();
                        PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForEnergy(ret);
                        PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForPVP(ret);
                        Hashtable pvp_result = ret["pvp_result"] as Hashtable;
                        ManagerEventDispatcher.SendCommonMsg("UIPVPCOMBATOVER", pvp_result);
                        SoundManager.Instance.PlayBGM( isVictory ? "bgm_battle_win":"bgm_battle_lose", 0.1f, false);
                    }
                    else
                    {
                        UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(msg.ErrorCode, UIMessageBoxManager.CGSErrorType.RETRY_OK, msg);
                    }
                }, true);
        }
        else
        {
            // For other categories, the mission-over UI and music start before the server replies,
            // but not on Quit; the request carries the loot gathered in the level.
            if (!isQuit)
            {
                ManagerEventDispatcher.SendCommonMsg("UIBATTLESHOWMISSIONOVER", isVictory);
                SoundManager.Instance.PlayBGM( isVictory ? "bgm_battle_win":"bgm_battle_lose", 0.1f, false);
            }
           
            MissionDisplayData mdd = PlayerTaskManager.Instance.GetMissionDisplayData(CurrentMissionId);
            SydanoClient.Instance().SendBnMessage(
                CGSGenerator.MissionEnd(CurrentGameCategorys, isVictory, LootManager.Instance.GetLootHashtable()),
                msg => {
                    Hashtable inResult = null;
                    if (msg.IsMessageSuccess())
                    {
                        inResult = msg.GetRecvPayloadHash();
                        if (result == EndLevelResult.Victory && CurrentGameCategorys == Categorys.RandomMission)
                        {
                            PlayerAccountManager.Instance.accountInfo.curRoleInfo.RemoveRandomStory(CurrentChapterId, CurrentMissionId);
                        }

                        // parse result
                        PlayerAccountManager.Instance.accountInfo.curRoleInfo.lastMissionId = CurrentMissionId;
                        PlayerAccountManager.Instance.accountInfo.curRoleInfo.lastMissionIdResult = isVictory;

                        // Everything after this reads from return_data; the role, item, account
                        // and constellation parsers each pick their own parts of it.
                        BattleEndHashTable = inResult["return_data"] as Hashtable;

                        // Currency Report
                        PluginManager.Instance.TraceCurrencyEvents(BattleEndHashTable, "loot", "GAME", string.Empty, string.Empty, string.Empty, 0);

                        // A level-up is inferred only from the presence of a "level" key in
                        // role_info, and that value is parsed from its string form.
                        bool isLevelUp = false;
                        if (BattleEndHashTable.ContainsKey("role_info"))
                        {
                            PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(BattleEndHashTable);
                            Hashtable role_info = BattleEndHashTable["role_info"] as Hashtable;
                            if (role_info.ContainsKey("level"))
                            {
                                isLevelUp = true;
                                int curRoleLevel = int.Parse(role_info["level"].ToString());
                                // The play mode reported depends only on whether a follower id is
                                // set.
                                PluginManager.Instance.TraceOnEvent("PLAYER", "PROG", "LEVEL_UP",
                                    "PLAYER", true, PluginManagerConst.MissionID, curRoleLevel,
                                    "rec_ps",
                                    PlayerAccountManager.Instance.accountInfo.curRoleInfo.TotalPowerScore.ToString(),
                                    "playmode",
                                    string.IsNullOrEmpty(CurrentAiBroId)? "MISSION_SOLO_MODE" : "MISSON_MULTIPLAYER_MODE");
                            }
                        }

                        List<int> newItems = null;
                        PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForPVP(BattleEndHashTable);
                        PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForPVPConfig(BattleEndHashTable);
                        PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(BattleEndHashTable, ref newItems);
                        PlayerAccountManager.Instance.accountInfo.curRoleInfo.Retrieve(BattleEndHashTable);
                        PlayerAccountManager.Instance.accountInfo.ParseCgsResultForAccount(inResult);
                        PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForConstellation(BattleEndHashTable);
                        // ---- end of parse ---
                        UIMissionResult.IsVictory = isVictory;
                        UIMissionResult.IsQuit = isQuit;
                        UIMissionResult.IsLevelUp = isLevelUp;

                        //set var for mission end report
                        Int32 victoryCount = 0;
                        Int32 loseCount = 0;
                        GetBattleResult(BattleEndHashTable, out victoryCount, out loseCount);
                        LastestMissionLoseCount = loseCount;
                        LastestMissionVictoryCount = victoryCount;

                        PluginManagerConst.MissionIDString = CurrentMissionId;
                        if (isVictory)
                        {
                            PluginManagerConst.MissionResult = "success";
                        }
                        else
                        {
                            PluginManagerConst.MissionResult = "fail";
                        }
						
                        // Victory opens the result menu by name after 6 seconds and runs the
                        // tutorial checks. Quit with a follower opens the result menu at once, and
                        // Quit without one goes straight to the world map in town. A plain failure
                        // opens nothing from this callback.
                        if (isVictory)
                        {
                            Invoke("OpenMissionResultMenu", 6f);
                            Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.MissionComplete, CurrentGameCategorys,CurrentStoryOrLikeThisId);
                            //tutorial end
                            if (CurrentGameCategorys == Categorys.TutorialMission)
                            {
                                Singleton<TutorialManager>.Instance.EndTutorialMission();
                            }
                        }
                        else if (isQuit)
                        {
							//more quit
							if(!string.IsNullOrEmpty(CurrentAiBroId))
							{
								OpenMissionResultMenu();
							}
							else
							{
								ClearAndGoToTownForNode(LoadingLevel.LoadType.LoadTownForWorldmap);
							}
                        }

                        // Victory and defeat both report a mission event, with the failure reason
                        // set to Quit or Fail.
                        if (isVictory)
                        {
                            PluginManager.Instance.TraceMissionEvents("MISSION_COMPLETED", "MISSION_COMPLETED", mdd, CurrentAiBroId);
                        }
                        else
                        {
                            PluginManager.Instance.TraceMissionEvents(isQuit?"Quit":"Fail", "MISSION_FAILED", mdd, CurrentAiBroId);
                        }
                    }
                    else
                    {
                        // On a failed request the error box offers retry and passes along the
                        // original message.
                        int crc = msg.ErrorCode;
                        UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(crc, UIMessageBoxManager.CGSErrorType.RETRY_OK, msg);
                    }
                }, true);
        }
    }

    /// <summary>
    /// Reads param["mission"]["mission_result"] as an array whose positions come from
    /// PluginManagerConst indices. Counts and the mission id are parsed from their string forms, so
    /// a non-numeric entry throws FormatException. The rating is read only when the "rating" key
    /// exists.
    /// </summary>
    private void GetBattleResult(Hashtable param, out Int32 victoryCount, out Int32 loseCount)
    {
        ArrayList missionResultArray = (param["mission"] as Hashtable)["mission_result"] as ArrayList;
        victoryCount = Int32.Parse(missionResultArray[PluginManagerConst.BATTLE_END_INFO_INDEX_VICTORY_COUNT].ToString());
        loseCount = Int32.Parse(missionResultArray[PluginManagerConst.BATTLE_END_INFO_INDEX_LOSE_COUNT].ToString());
        PluginManagerConst.MissionID = Int32.Parse(missionResultArray[PluginManagerConst.BATTLE_END_INFO_INDEX_MISSION_ID].ToString());
        PluginManagerConst.MissionType = missionResultArray[PluginManagerConst.BATTLE_END_INFO_INDEX_MISSION_TYPE].ToString();
        PluginManagerConst.MissionRegion = missionResultArray[PluginManagerConst.BATTLE_END_INFO_INDEX_MISSION_REGION].ToString();

        if (param.ContainsKey("rating"))
        {
            PluginManagerConst.MissionRate = (param["rating"] as Hashtable)["rate"].ToString();
        }
    }
    
    /// <summary>
    /// A new camera is instantiated on each level load; the teardown methods destroy the
    /// CameraController instance.
    /// </summary>
    public void CreateCamera()
    {
		GameObject cameraRes = EWDataManager.Instance.LoadData(_cameraControllerPath) as GameObject;
        Instantiate(cameraRes);
    }

    public void CreateTexBuilder()
    {
        GameObject texbuilerRes = EWDataManager.Instance.LoadDataFromLocal(_texBuilderPrebPath) as GameObject;
        Instantiate(texbuilerRes);
    }

    /// <summary>
    /// Builds an actor prefab in one of two ways: a combined skinned object from asset data plus
    /// the logic object, or separate model and logic objects. The data config is instantiated as a
    /// copy, so changes to it do not touch the shared config asset. actorID, when given, becomes
    /// typeName, which is also the pool key used by ReturnAC and the summon pools.
    /// </summary>
    public ActionController CreateACObject(ACDataConfig acConfig, Hashtable attrTable, string actorID = null)
    {
        GameObject go = null;

        if (acConfig._basicConfig._combineSkinnedObj)
        {
            ACAssetData asset = EWDataManager.Instance.LoadData(acConfig._basicConfig._skinnedObjDataPath) as ACAssetData;
            GameObject logicO = EWDataManager.Instance.LoadData(acConfig._basicConfig._logicPath) as GameObject;
            go = ActionController.CreateACSkinnedObject(asset, logicO);
        }
        else
        {
            GameObject modelO = EWDataManager.Instance.LoadData(acConfig._basicConfig._modelPath) as GameObject;
            GameObject logicO = EWDataManager.Instance.LoadData(acConfig._basicConfig._logicPath) as GameObject;
            go = ActionController.CreateACObject(modelO, logicO);
        }

        ActionController ac = go.GetComponent<ActionController>();
        ac.ACDataConfig = Instantiate(acConfig) as ACDataConfig;
        if(!string.IsNullOrEmpty(actorID))
            ac.ACDataConfig.typeName = actorID;
        
        // Init runs before ParseData, and the attribute table is applied with no loot table.
        ac.ACDataConfig.Init();
        ac.ACDataConfig._isPrefab = true;

        ac.ACDataConfig.ParseData(attrTable, null);

        return ac;
    }

    /// <summary>
    /// 获得后还部有相关的Object,容易进入错误状态,请在外面调用DestroyObject
    /// </summary>
    /// <param name="actorID"></param>
    /// <param name="attrTable"></param>
    /// <returns></returns>
    public ActionController CreateACObject(string actorID, Hashtable attrTable)
    {
        // The actor list is loaded from the cache on first use and then kept. An unknown actor ID,
        // or one without a config, returns null and creates no object.
        if (_actorList == null)
        {
            // optimaze
            _actorList = EWDataManager.Instance.GetObjFromCache<ActorList>("Assets/Data/Actor/ActorList.asset");
        }
        ActorInfo info = _actorList.GetActorInfo(actorID);
        if (info == null || info._acConfig == null)
        {
            return null;
        }
        return CreateACObject(info._acConfig, attrTable, actorID);
    }

	/// <summary>
	/// Same construction as CreateACObject, but skills and gear are written into the copied config
	/// before Init and ParseData. Each skillTable entry maps skill id to level, so {"s1": 3} adds
	/// skill "s1" at level 3. gearList replaces gearIdList with the string form of each element.
	/// </summary>
	public ActionController CreateACObjectWithSkillAndGear(ACDataConfig acConfig, Hashtable attrTable, Hashtable skillTable, ArrayList gearList, string actorID = null)
	{
		GameObject go = null;
		
		if (acConfig._basicConfig._combineSkinnedObj)
		{
			ACAssetData asset = EWDataManager.Instance.LoadData(acConfig._basicConfig._skinnedObjDataPath) as ACAssetData;
			GameObject logicO = EWDataManager.Instance.LoadData(acConfig._basicConfig._logicPath) as GameObject;
			go = ActionController.CreateACSkinnedObject(asset, logicO);
		}
		else
		{
			GameObject modelO = EWDataManager.Instance.LoadData(acConfig._basicConfig._modelPath) as GameObject;
			GameObject logicO = EWDataManager.Instance.LoadData(acConfig._basicConfig._logicPath) as GameObject;
			go = ActionController.CreateACObject(modelO, logicO);
		}
		 
		ActionController ac = go.GetComponent<ActionController>();
		ac.ACDataConfig = Instantiate(acConfig) as ACDataConfig;

		//set skill list
		if (skillTable != null)
		{
			foreach(DictionaryEntry skill in skillTable)
			{
				RoleInfo.SkillInfo skillInfo = new RoleInfo.SkillInfo();

				skillInfo.skillId = System.Convert.ToString(skill.Key);
				skillInfo.skillLv = System.Convert.ToInt32(skill.Value);
				ac.ACDataConfig._skillDataList.Add(skillInfo);
			}
		}
		
		//set equipment list
		if (gearList != null)
		{
            ac.ACDataConfig.gearIdList = new string[gearList.Count];
			for (int k = 0; k < gearList.Count; ++k)
			{
				object o = gearList[k];
				string gearID = o.ToString();
                ac.ACDataConfig.gearIdList[k] = gearID;
			}
		}
		
		if(!string.IsNullOrEmpty(actorID))
			ac.ACDataConfig.typeName = actorID;
		 
		ac.ACDataConfig.Init();
		ac.ACDataConfig._isPrefab = true;
		 
		ac.ACDataConfig.ParseData(attrTable, null);
		 
		return ac;
	}
	
	public ActionController CreateACObjectWithSkillAndGear(string actorID, Hashtable attrTable, Hashtable skillTable, ArrayList gearList)
	{
		// Resolves the actor through the same lazily loaded ActorList; a missing actor or config
		// returns null.
		if (_actorList == null)
		{
			// optimaze
			_actorList = EWDataManager.Instance.GetObjFromCache<ActorList>("Assets/Data/Actor/ActorList.asset");
		}
		ActorInfo info = _actorList.GetActorInfo(actorID);
		if (info == null || info._acConfig == null)
		{
			return null;
		}
		return CreateACObjectWithSkillAndGear(info._acConfig, attrTable, skillTable, gearList,actorID);
	}
    
    
    /*
     * 1. 判断是否有对应池,
     * 2. 如果有池, 则直接生成, 记运行时-池
     * 3. 如果无池, 则先创建池, 记创建池+运行时	
    */
    private IEnumerator CreateACAnsyc(string actorID, Vector3 position, float rot, Hashtable attrTable, Hashtable lootTable)
    {
        // Builds the prefab, then on the next frame creates a pool of 5 from it, and one frame
        // later calls SpawnAC again, which now finds the pool. The SpawnAC call that started this
        // coroutine returns null, and the actor spawned here is not passed back to that caller.
        ActionController enemyAC = CreateACObject(actorID, attrTable);
        yield return null;
        cachePoolMgr.CreatePoolForObject<CacheACInfo>(actorID, 5, enemyAC.ThisObject);
        yield return null;
        SpawnAC(actorID, position, rot, attrTable, lootTable,false);
    }

    public ActionController SpawnAC(string actorID, Vector3 position, float rot, Hashtable attrTable, Hashtable lootTable, bool delayBorn)
    {
      
		bool isPlayer = false;
        ActionController playerAC = null;

        // A "_player" or "_ai_follower" suffix selects the persistent actors; an existing one is
        // re-spawned in place instead of being taken from a pool. The player always uses hero
        // point 0 and ignores position and rot, while the follower uses the given values.
        if (actorID.EndsWith("_player"))
        {
            if (_curLocalPlayerAC != null)
            {
				isPlayer = true;
                playerAC = _curLocalPlayerAC;
				Transform bpoint = TriggerAnalyse.Instance.GetHeroPoint(0);
				playerAC.spawnLocation = bpoint.position;
				playerAC.spawnOrientationY = bpoint.eulerAngles.y;
				ManagerEventDispatcher.SendCommonMsg("ON_PLAYER_BORN", _curLocalPlayerAC);
            }
        }
        else if (actorID.EndsWith("_ai_follower"))
        {
            if (_curFollowerAC != null)
            {
				isPlayer = true;
                playerAC = _curFollowerAC;
                playerAC.spawnLocation = position;
                playerAC.spawnOrientationY = rot;
            }
        }

        // Re-spawn path: turns back on the collider and navigation that FinishLevel turned off,
        // refreshes HUD and display, sets the AI to idle and clears all key presses (argument -1).
        if (isPlayer && playerAC != null)
        {
            /*Player从频繁创建到只创建一次的改变处*/
            playerAC.ACSpawn();
            
            AINormalWarrior ai = playerAC.agtAI as AINormalWarrior;
            // The changed-form visual effect is reapplied when the warrior AI reports that its
            // form had changed before the re-spawn.
            if (ai.IsFormChanged)
            {
                playerAC.agtAvatar.MatFXChageForm(true);
            }

            playerAC.ACEnableCollider(true);
            playerAC.agtMove.NavEnabled = true;

            playerAC.ACUpdateHUD();
            playerAC.ACDisplay(true);

            playerAC.agtAI.SetNextState(AIAgent.STATE.IDLE);
			playerAC.agtAI.agtKey.ClearKeyPress(-1);

            return playerAC;
        }
        else
        {
            GameObject go = cachePoolMgr.GetOneObjectFromPool<CacheACInfo>(actorID) as GameObject;
            
            // A missing pool gives null; CreateACAnsyc then builds the pool and spawns later, and
            // this call returns null.
            if(go == null)
            {
                StartCoroutine(CreateACAnsyc(actorID, position, rot, attrTable, lootTable));
                return null;
            }

            ActionController ac = go.GetComponent<ActionController>();
            ac.ACSpawnConfig._delayBorn = delayBorn;

            // A first-time player or follower from a pool is kept across scene loads and stored
            // for re-spawn. Only the player announces ON_PLAYER_BORN. The follower's data is
            // parsed with no loot, while the player and enemies get the loot table.
            if (actorID.EndsWith("_player"))
            {
				Transform bpoint = TriggerAnalyse.Instance.GetHeroPoint(0);
				ac.ACDataConfig.ParseData(attrTable, lootTable);
				ac.spawnLocation = bpoint.position;
				ac.spawnOrientationY = bpoint.eulerAngles.y;
                DontDestroyOnLoad(ac.ThisObject);
                _curLocalPlayerAC = ac;
                ManagerEventDispatcher.SendCommonMsg("ON_PLAYER_BORN", ac);
            }
            else if (actorID.EndsWith("_ai_follower"))
            {
                ac.ACDataConfig.ParseData(attrTable, null);
                ac.spawnLocation = position;
                ac.spawnOrientationY = rot;
                DontDestroyOnLoad(ac.ThisObject);
                _curFollowerAC = ac;
            }
            else
            {
                ac.ACDataConfig.ParseData(attrTable, lootTable);
                ac.spawnLocation = position;
                ac.spawnOrientationY = rot;
            }

            // assign layer to some collision obj
            ActorCollisionData col = go.GetComponent<ActorCollisionData>();
            if (col != null)
            {
                foreach (ActorCollisionInfo info in col._collisionInfo)
                {
                    info._collision.gameObject.layer = (int)ac.ACBasicConfig._faction;
                }
            }

            ac.ACToSpawn();
            return ac;
        }
    }

    /// <summary>
    /// Walks enemyData, whose values are arrays of groups with Attrs.ActorId and Amount, and builds
    /// one prefab per actor ID, with skills and gear when both SkillList and Equipment are present.
    /// Each pool is sized to the largest count of that actor within one group. Example: one group
    /// holding goblins twice with Amount 3 and 2, and another with 4, gives total 9 and pool size
    /// 5.
    /// </summary>
    public IEnumerator CreateCacheObjectPoolForEnemyCurScene(Hashtable enemyData)
    {
        summInfoList.Clear();
        summPrefabList.Clear();

        Dictionary<string, EnemyInfo> _enemyInfoDict = new Dictionary<string, EnemyInfo>();
        //单组怪物的计数统计，统计一个preb在一组里出现的个数
        Dictionary<string, int> _enemyCountOneGroupDict = new Dictionary<string, int>();

        _curSceneEnemyTypeNameList.Clear();

        foreach (object groupObj in enemyData.Values)
        {
            ArrayList enemygroup =  groupObj as ArrayList;
            // Per-group counts start over for each group, so the same actor in different groups
            // never adds up toward the pool size.
            _enemyCountOneGroupDict.Clear();

            foreach (object obj in enemygroup)
            {
                Hashtable table = obj as Hashtable;
                Hashtable attrTable = (table["Attrs"] as Hashtable);
                string actorID = attrTable["ActorId"].ToString();
                int count = Convert.ToInt32(table["Amount"]);

                //准备统计结构
                if (_enemyInfoDict.ContainsKey(actorID))
                {
                    _enemyInfoDict[actorID]._countTotal += count;
                }
                else
                {
                    _enemyInfoDict[actorID] = new EnemyInfo();
                    _enemyInfoDict[actorID]._actorID = actorID;
                    _enemyInfoDict[actorID]._countTotal = count;
                    
                    ActionController enemyAC = null;

                    if (table.ContainsKey("SkillList") && table.ContainsKey("Equipment"))
                    {
                        Hashtable skillTable = (table["SkillList"] as Hashtable);
                        ArrayList gearList = (table["Equipment"] as ArrayList);
                        enemyAC = CreateACObjectWithSkillAndGear(actorID, attrTable, skillTable, gearList);
                    }
                    else
                    {
                        enemyAC = CreateACObject(actorID, attrTable);
                    }

                    //进行Summon信息的记录
                    if (enemyAC.ACSummonConfig != null)
                    {
                        foreach (SummonACInfo info in enemyAC.ACSummonConfig._summonACInfoList)
                        {
                            ActionController summonAC = CreateACObject(info._acConfig, null);
                            summInfoList.Add(info);
                            summPrefabList.Add(summonAC);
                        }
                    }

                    _enemyInfoDict[actorID]._acPrefab = enemyAC;
                    _curSceneEnemyTypeNameList.Add(actorID);
                }

                if (_enemyCountOneGroupDict.ContainsKey(actorID))
                {
                    _enemyCountOneGroupDict[actorID] += count;
                }
                else
                {
                    _enemyCountOneGroupDict[actorID] = count;
                }

                if (_enemyInfoDict[actorID]._countMaxEachGroup < _enemyCountOneGroupDict[actorID])
                {
                    _enemyInfoDict[actorID]._countMaxEachGroup = _enemyCountOneGroupDict[actorID];
                }
            }
        }

        //让游戏跑一两桢以免长时间卡顿
        yield return null;

        foreach (KeyValuePair<string, EnemyInfo> pair in _enemyInfoDict)
        {
            EnemyInfo info = pair.Value;
            cachePoolMgr.CreatePoolForObject<CacheACInfo>(info._actorID, info._countMaxEachGroup, info._acPrefab.ThisObject);

            // ACAgentVisualGhost
            if (info._acPrefab.agtVisualGhost != null && info._acPrefab.agtVisualGhost._visualGhostEnabled)
            {
                // Actors with an enabled visual ghost start building it in a separate coroutine;
                // pool creation does not wait for it.
                StartCoroutine(info._acPrefab.agtVisualGhost.CreateGhost());
            }
        }
        //创建Summon的池子
        {
            for (int i = 0; i < summInfoList.Count; ++i)
            {
                ActionController summAC = summPrefabList[i];
                // A summon type that already has a pool is skipped, so when a type repeats, the
                // _maxCount of its first entry sets the pool size.
                if (summAC != null && !cachePoolMgr.CheckHasPool(summAC.ACDataConfig.typeName))
                {
                    cachePoolMgr.CreatePoolForObject<CacheACInfo>(summAC.ACDataConfig.typeName, summInfoList[i]._maxCount, summAC.ThisObject);
                }
            }
            summInfoList.Clear();
            summPrefabList.Clear();
        }
    }

    /// <summary>
    /// Builds the player prefab from the role's battle actor ID and the mission's player data, then
    /// gear and skills from the account. When a follower id is set it does the same for the
    /// follower, using its role, attributes and equipment, with skills chosen by intimacy level.
    /// Both pools are created with a size argument of 0, and summon pools are built as for enemies.
    /// </summary>
    private IEnumerator CreateCacheObjectPoolForPlayerAndFollower()
    {
        summInfoList.Clear();
        summPrefabList.Clear();

        ActionController playerAC = CreateACObject(PlayerAccountManager.Instance.accountInfo.curRoleInfo.roleBattleActorID, _missionConfig.Data._playerData);
        if (playerAC.ACSummonConfig != null)
        {
            foreach (SummonACInfo info in playerAC.ACSummonConfig._summonACInfoList)
            {
                ActionController summonAC = CreateACObject(info._acConfig, null);
                summInfoList.Add(info);
                summPrefabList.Add(summonAC);
            }
        }
        // Gear and skills are assigned after CreateACObject has already run Init and ParseData on
        // the player's config.
        playerAC.ACDataConfig.gearIdList = PlayerAccountManager.Instance.accountInfo.curRoleInfo.GetCurrentEquipedGearIds();        
        playerAC.ACDataConfig._skillDataList = PlayerAccountManager.Instance.accountInfo.curRoleInfo.GetSkillDataList();

        ActionController followerAC = null;
        if (!string.IsNullOrEmpty(CurrentAiBroId))
        {
            EW_CONST.ROLETYPE followerRoleType = RoleInfo.ConvertRoleTypeFromStrToEnum(CurrentAiBroData["role"].ToString());
            string followerActorId = RoleInfo.ConvertToFollowerActorId(followerRoleType);
            followerAC = CreateACObject(followerActorId, AiBroBattleData["aibro_attrs"] as Hashtable);
            if (followerAC.ACSummonConfig != null)
            {
                foreach (SummonACInfo info in followerAC.ACSummonConfig._summonACInfoList)
                {
                    ActionController summonAC = CreateACObject(info._acConfig, null);
                    summInfoList.Add(info);
                    summPrefabList.Add(summonAC);
                }
            }

            followerAC.ACBasicConfig._class = CurrentAiBroData["role"].ToString();
            ArrayList gearArrayList = AiBroBattleData["equipment"] as ArrayList;
            List<string> gearList = new List<string>();

            // The foreach casts every element of the equipment list to string, so a non-string
            // entry throws InvalidCastException.
            foreach(string id in gearArrayList)
            {
                gearList.Add(id);
            }

            followerAC.ACDataConfig.gearIdList = gearList.ToArray();

            //查看当前等级是否有对应的技能和怒气技能配置信息
            AIBroDataObject abdo = EWDataManager.Instance.GetDataFromCache<AIBroDataObject>("JsonData/AIBroData");
            // The intimacy value must be a boxed double (other types fail to unbox) and is then
            // truncated, so 3.9 becomes level 3.
            int intimacy = (int)(double)CurrentAiBroData["intimacy"];
            AIBroData abd = abdo.GetAIBroDataByAILevel(intimacy);
            if(abd != null)
            {
                //读取技能
                List<string> satisfySkillList = new List<string>(abd.GetSkills(followerRoleType).Split(','));
                
                //判断是否开启怒气，开启则在添加到SkillList必须 在后面
                AiNormalFollower anf = followerAC._agent.GetComponent<AiNormalFollower>();
                anf._changeFormConfig._enabled = abd._rageMode;

                followerAC.ACDataConfig._skillDataList = new List<RoleInfo.SkillInfo>();
                foreach(string skillID in satisfySkillList)
                {
                    RoleInfo.SkillInfo skillInfo = new RoleInfo.SkillInfo();
                    skillInfo.skillId = skillID;
                    skillInfo.skillLv = 1;

                    followerAC.ACDataConfig._skillDataList.Add(skillInfo);
                }
                
               
            }
        }

        yield return null;

        cachePoolMgr.CreatePoolForObject<CacheACInfo>(playerAC.ACDataConfig.typeName, 0, playerAC.ThisObject);

        // ACAgentVisualGhost
        if (playerAC.agtVisualGhost != null && playerAC.agtVisualGhost._visualGhostEnabled)
        {
            StartCoroutine(playerAC.agtVisualGhost.CreateGhost());
        }

        if (followerAC != null)
        {
            cachePoolMgr.CreatePoolForObject<CacheACInfo>(followerAC.ACDataConfig.typeName, 0, followerAC.ThisObject);
        }
        
        //创建Summon的池子
        {
            for (int i = 0; i < summInfoList.Count; ++i)
            {
                ActionController summAC = summPrefabList[i];
                if (summAC != null && !cachePoolMgr.CheckHasPool(summAC.ACDataConfig.typeName))
                {
                    cachePoolMgr.CreatePoolForObject<CacheACInfo>(summAC.ACDataConfig.typeName, summInfoList[i]._maxCount, summAC.ThisObject);
                }
            }
            summInfoList.Clear();
            summPrefabList.Clear();
        }

        _poolPlayerAndFollowerReady = true;
    }

    /// <summary>
    /// Same planning as the per-scene version, but over every scene config of the mission. Here
    /// skills and gear come from SkillList and GearList rather than Equipment.
    /// _curSceneEnemyTypeNameList is not cleared first, so new actor IDs are appended to it.
    /// Per-group counts reset for each group in each scene.
    /// </summary>
    private IEnumerator CreateCacheObjectPoolForEnemyAll()
    {
        summInfoList.Clear();
        summPrefabList.Clear();

        Dictionary<string, EnemyInfo> _enemyInfoDict = new Dictionary<string, EnemyInfo>();
        //单组怪物的计数统计，统计一个preb在一组里出现的个数
        Dictionary<string, int> _enemyCountOneGroupDict = new Dictionary<string, int>();

        foreach (PlayerTaskManager.MissionConfig.SceneConfig sceneConfig in _missionConfig.SceneConfigList)
        {
            foreach (object groupObj in sceneConfig._enemyData.Values)
            {
                ArrayList enemygroup = groupObj as ArrayList;
                _enemyCountOneGroupDict.Clear();

                foreach (object obj in enemygroup)
                {
                    Hashtable table = obj as Hashtable;
                    Hashtable attrTable = (table["Attrs"] as Hashtable);
                    string actorID = attrTable["ActorId"].ToString();
                    int count = Convert.ToInt32(table["Amount"]);

                    //准备统计结构
                    if (_enemyInfoDict.ContainsKey(actorID))
                    {
                        _enemyInfoDict[actorID]._countTotal += count;
                    }
                    else
                    {
                        _enemyInfoDict[actorID] = new EnemyInfo();
                        _enemyInfoDict[actorID]._actorID = actorID;
                        _enemyInfoDict[actorID]._countTotal = count;
                        ActionController enemyAC = null;
                        if (table.ContainsKey("SkillList") && table.ContainsKey("GearList"))
                        {
                            Hashtable skillTable = (table["SkillList"] as Hashtable);
                            ArrayList gearList = (table["GearList"] as ArrayList);
                            enemyAC = CreateACObjectWithSkillAndGear(actorID, attrTable, skillTable, gearList);
                        }
                        else
                        {
                            enemyAC = CreateACObject(actorID, attrTable);
                        }

                        //进行Summon信息的记录
                        if (enemyAC.ACSummonConfig != null)
                        {
                            foreach (SummonACInfo info in enemyAC.ACSummonConfig._summonACInfoList)
                            {
                                ActionController summonAC = CreateACObject(info._acConfig, null);
                                summInfoList.Add(info);
                                summPrefabList.Add(summonAC);
                            }
                        }

                        _enemyInfoDict[actorID]._acPrefab = enemyAC;
                        _curSceneEnemyTypeNameList.Add(actorID);
                    }

                    if (_enemyCountOneGroupDict.ContainsKey(actorID))
                    {
                        _enemyCountOneGroupDict[actorID] += count;
                    }
                    else
                    {
                        _enemyCountOneGroupDict[actorID] = count;
                    }

                    if (_enemyInfoDict[actorID]._countMaxEachGroup < _enemyCountOneGroupDict[actorID])
                    {
                        _enemyInfoDict[actorID]._countMaxEachGroup = _enemyCountOneGroupDict[actorID];
                    }
                }
            }
        }

        //让游戏跑一两桢以免长时间卡顿
        yield return null;

        foreach (KeyValuePair<string, EnemyInfo> pair in _enemyInfoDict)
        {
            EnemyInfo info = pair.Value;
            cachePoolMgr.CreatePoolForObject<CacheACInfo>(info._actorID, info._countMaxEachGroup, info._acPrefab.ThisObject);

            // ACAgentVisualGhost
            if (info._acPrefab.agtVisualGhost != null && info._acPrefab.agtVisualGhost._visualGhostEnabled)
            {
                StartCoroutine(info._acPrefab.agtVisualGhost.CreateGhost());
            }
        }

        //创建Summon的池子
        {
            for (int i = 0; i < summInfoList.Count; ++i)
            {
                ActionController summAC = summPrefabList[i];
                if (summAC != null && !cachePoolMgr.CheckHasPool(summAC.ACDataConfig.typeName))
                {
                    cachePoolMgr.CreatePoolForObject<CacheACInfo>(summAC.ACDataConfig.typeName, summInfoList[i]._maxCount, summAC.ThisObject);
                }
            }
            summInfoList.Clear();
            summPrefabList.Clear();
        }

        _poolEnemyReady = true;
    }

    /// <summary>
    /// Enemies are returned to their pools rather than destroyed, so the pools can be reused or
    /// destroyed later by DoLoadLevel.
    /// </summary>
    private void ReturnAllEnemyCacheObject()
    {
        cachePoolMgr.ReturnAllBackToPool(_curSceneEnemyTypeNameList);
    }

    /// <summary>
    /// The name list itself is not cleared here; the per-scene pool coroutine clears and refills
    /// it.
    /// </summary>
    private void DestroyAllEnemyPool()
    {
        cachePoolMgr.DestroyPool(_curSceneEnemyTypeNameList);
    }

    /// <summary>
    /// 角色返回到池子里
    /// </summary>
    /// <param name="ac"></param>
    public void ReturnAC(ActionController ac)
    {
        //使用缓冲池
        cachePoolMgr.ReturnOneBackToPool(ac.ACDataConfig.typeName, ac.ThisObject);
    }

    private void DestroyAllLevelObject()
    {
        StartCoroutine(DestroyAllLevelObjectCoro());
    }

    /// <summary>
    /// Drops the player and follower references, destroys all pools and waits one frame before
    /// releasing materials. Unity finishes Destroy calls at the end of the frame, so the pooled
    /// objects are gone first. It then removes the interactive elements, warning node, camera,
    /// battle HUD root and level_root.
    /// </summary>
    private IEnumerator DestroyAllLevelObjectCoro()
    {
        _curLocalPlayerAC = null;
        _curFollowerAC = null;
        cachePoolMgr.DestroyAllPool();
        yield return null;
        Singleton<MaterialManager>.Instance.ReleaseAll();
        
        // destory scene ui            
        InteractiveElementsManager.Instance.ClearAll();
        if (ActionController._warningObjNode != null)
        {
            Destroy(ActionController._warningObjNode);
            ActionController._warningObjNode = null;
        }
        if (CameraController.Instance != null)
        {
            CameraController.Instance.gameObject.SetActive(false);
            Destroy(CameraController.Instance.gameObject);
        }
        if (BattleHudManager.Instance != null)
        {
            // 隐藏BattleHud取消用ByeBye隐藏的逻辑很好,但由于手机性能不足,所以影响跳转所以取消,改由直接销毁BattleHud本身
            Destroy(BattleHudManager.Instance.transform.root.gameObject);
        }

        //清空level_root
        GameObject sceneRoot = GameObject.Find("level_root");
        Destroy(sceneRoot);
    }

    /// <summary>
    /// Same teardown without the frame wait, so materials are released in the same frame as the
    /// pools. It also re-enables the UI camera and moves the battle UI root back to the town node
    /// before destroying the HUD root.
    /// </summary>
    private void ForceDestroyAllLevelObjectCoro()
    {
        //恢复battleMenu下的Camera
        UIManager.Instance.transform.FindChild("Camera").gameObject.SetActive(true);

        _curLocalPlayerAC = null;
        _curFollowerAC = null;
        cachePoolMgr.DestroyAllPool();
        Singleton<MaterialManager>.Instance.ReleaseAll();
        
        // destory scene ui            
        InteractiveElementsManager.Instance.ClearAll();
        if (ActionController._warningObjNode != null)
        {
            Destroy(ActionController._warningObjNode);
            ActionController._warningObjNode = null;
        }
        if (CameraController.Instance != null)
        {
            CameraController.Instance.gameObject.SetActive(false);
            Destroy(CameraController.Instance.gameObject);
        }
        if (BattleHudManager.Instance != null)
        {
            // 隐藏BattleHud取消用ByeBye隐藏的逻辑很好,但由于手机性能不足,所以影响跳转所以取消,改由直接销毁BattleHud本身
            //recycle battle hud root，which is needed for further battle hud display
			BattleHudManager.Instance.transform.root.GetComponent<BattleUIRootAdaption>().GoBackToTownUiNode();
            Destroy(BattleHudManager.Instance.transform.root.gameObject);
        }

        //清空level_root
        GameObject sceneRoot = GameObject.Find("level_root");
        Destroy(sceneRoot);
    }

    /// <summary>
    /// Resets the trigger's counters and returns when no mission is configured; nothing spawns
    /// unless the scene's enemy data has an entry under this trigger's name. The first pass adds
    /// one -1 slot and one _totalCount step per enemy, with cheat settings applied. The second pass
    /// starts one coroutine per group.
    /// </summary>
    public void SpawnEnemyTrigger(string triggerName, TriggerDetector trigger)
    {
        trigger._curSpawnCount = 0;
        trigger._totalCount = 0;
        trigger._finishCount = 0;

        Hashtable _curLevelBorns = null;

		if (_missionConfig == null) { return; }
		
        _curLevelBorns = _missionConfig.Data._enemyData;

        if (_curLevelBorns.ContainsKey(triggerName))
        {
            TriggerAnalyse.BornPoint[] bornpnts = TriggerAnalyse.Instance.GetBornPoint(trigger._id);

            ArrayList bornGroupArray = _curLevelBorns[triggerName] as ArrayList;

            // fill watchdogTrigger
            List<int> _watchdogForTrigger = new List<int>();
            for (int i = 0; i < bornGroupArray.Count; ++i)
            {
                Hashtable table = (Hashtable)bornGroupArray[i];
                int amount = Convert.ToInt32(table["Amount"]);

                if (EWCheat._setEnemyCountNextTrigger)
                {
                    amount *= EWCheat._enemyCountNextTrigger;
                }
                if (EWCheat._setEnemyTotalCountNextTrigger)
                {
                    amount = EWCheat._enemyTotalCountNextTrigger;
                }
				
                for (int j = 0; j < amount; ++j)
                {
                    _watchdogForTrigger.Add(-1);
                    trigger._totalCount += 1;
                }
            }
            // A list already stored for this trigger id is kept, so a repeated call reuses the
            // first list.
            if (!_watchDogForTrigger.ContainsKey(trigger._id))
            {
                _watchDogForTrigger.Add(trigger._id, _watchdogForTrigger);
                Logger.Debug("trgger[" + trigger._id + "] total " + _watchdogForTrigger.Count);
            }

            // bornGroup
            int triggerStartIndex = 0;
            // triggerStartIndex offsets each group into the watchdog list: groups of 3 and 2 start
            // at 0 and 3, using slots 0-2 and 3-4. With the total-count cheat only the first group
            // is started.
            for (int i = 0; i < bornGroupArray.Count; ++i)
            {
                Hashtable table = (Hashtable)bornGroupArray[i];
                int amount = Convert.ToInt32(table["Amount"]);

                StartCoroutine (SpawnEnemyGroupCoroutine(trigger, bornpnts, table, triggerStartIndex));
                triggerStartIndex += amount;
                if(EWCheat._setEnemyTotalCountNextTrigger)
                {
                    break;
                }
            }
            
        }
    }

    /// <summary>
    /// Reads one group's actor, amount, per-enemy delay range, born point level and optional loot
    /// list, then starts one delayed spawn per enemy.
    /// </summary>
    private IEnumerator SpawnEnemyGroupCoroutine(TriggerDetector trigger, TriggerAnalyse.BornPoint[] bornpnts, Hashtable table, int startIdx)
    {
        string enemyName = Convert.ToString((table["Attrs"] as Hashtable)["ActorId"]);
        int amount = Convert.ToInt32(table["Amount"]);
        if (EWCheat._setEnemyCountNextTrigger)
        {
            amount *= EWCheat._enemyCountNextTrigger;
        }
        if (EWCheat._setEnemyTotalCountNextTrigger)
        {
            amount *= EWCheat._enemyTotalCountNextTrigger;
        }
        float delayThisGroup = 0.0f;
        float delayMinEach = (float)Convert.ToDouble(table["DelayMin"]);
        float delayMaxEach = (float)Convert.ToDouble(table["DelayMax"]);
        int level = Convert.ToInt32(table["BornPoint"]);
        ArrayList lootList = null;
        if (table.ContainsKey("Loot"))
        {
            lootList = table["Loot"] as ArrayList;
        }

        // find the first born point at same level
        int bornStart = 0;
        int bornEnd = 0;
        for (int j = 0; j < bornpnts.Length; ++j)
        {
            if (bornpnts[j]._level <= level)
            {
                bornStart = j;
                break;
            }
        }
        bornEnd = bornStart + 1;
        for (int j = bornStart; j < bornpnts.Length; ++j)
        {
            if (bornpnts[j]._level < bornpnts[bornStart]._level) break;
            bornEnd =j+1;
        }

        // delay before spawn
        float timer = 0.0f;
        while (timer < delayThisGroup)
        {
            yield return null;
            timer += Time.deltaTime;
        }

        // spawn every enemy
        for (int i = 0; i < amount; ++i)
        {
            // find proper born point at proper level
            int bornpntIdx = 0;
            // Enemies cycle through the range, offset by the group's start index: range 1-2,
            // startIdx 3 and two enemies give points 1+(3%2)=2 and 1+(4%2)=1.
            bornpntIdx = bornStart + (i + startIdx) % (bornEnd - bornStart);

            Hashtable lootTable = null;
            // Loot is assigned per enemy by index only when no count cheat is active, because
            // cheated amounts no longer match the loot list.
            if (!EWCheat._setEnemyCountNextTrigger&&!EWCheat._setEnemyTotalCountNextTrigger&&lootList != null)
            {
                lootTable = lootList[i] as Hashtable;
            }
            Hashtable attrTable = (table["Attrs"] as Hashtable);
            // Each enemy gets its own random delay within the group's DelayMin and DelayMax.
            float delayThisOne = UnityEngine.Random.Range(delayMinEach, delayMaxEach);

            StartCoroutine(WaitForSpawnOneEnemy(enemyName, trigger, lootTable, attrTable, bornpnts, bornpntIdx, startIdx, delayThisOne, i));
        }
    }

    /// <summary>
    /// Waits the delay, then waits frame by frame while the trigger is at its spawn limit (a limit
    /// of 0 means no limit); EnemyDown lowers the live count. After spawning, the object id fills
    /// slot startIdx+i and is mapped to the list and the trigger. Dictionary.Add throws if that id
    /// is already tracked.
    /// </summary>
    private IEnumerator WaitForSpawnOneEnemy(string enemyName, TriggerDetector trigger, Hashtable lootTable, Hashtable attrTable, TriggerAnalyse.BornPoint[] bornpnts, int bornpntIdx, int startIdx, float delay, int i)
    {
        yield return new WaitForSeconds(delay);
        
        while (trigger._spawnLimit != 0 && trigger._curSpawnCount >= trigger._spawnLimit)
            yield return null;

        // spawn
        ActionController actionCtrl = SpawnAC(enemyName, bornpnts[bornpntIdx]._targetPoint.position, bornpnts[bornpntIdx]._targetPoint.eulerAngles.y, attrTable, lootTable, trigger._delayBorn);
        int acObjID = (int)actionCtrl.ObjectID;
        List<int> ids = _watchDogForTrigger[trigger._id];
        ids[startIdx + i] = acObjID;
        _watchDogForEnemy.Add(acObjID, ids);
        _enemyIDTriggerMap.Add(acObjID, trigger);

        // enlarge spawn count
        trigger._curSpawnCount++;
        Logger.Debug("trigger[" + trigger._id + "] enemy spawn " + trigger._curSpawnCount + "/" + trigger._spawnLimit);

        // add indicator
        if (Singleton<UIIndicatorManager>.Instance != null)
        {
            Singleton<UIIndicatorManager>.Instance.ActiveEnemyIndicator(actionCtrl.ThisTransform);
        }
    }

    // detect if every enemy is down to create new enemies
    public void EnemyDown(int enemyID)
    {
        if (_watchDogForEnemy.ContainsKey(enemyID))
        {
            List<int> ids = _watchDogForEnemy[enemyID];
            _watchDogForEnemy.Remove(enemyID);
            if (_enemyIDTriggerMap.ContainsKey(enemyID))
            {
                TriggerDetector trigger = _enemyIDTriggerMap[enemyID];
                trigger._curSpawnCount--;
                _enemyIDTriggerMap.Remove(enemyID);
                trigger._finishCount++;
                Logger.Debug("trigger[" + trigger._id + "] enemy down, spawn limit: " + trigger._curSpawnCount + "/" + trigger._spawnLimit + " total: " + trigger._finishCount + "/" + trigger._totalCount);
            }
        }
    }

    // detect if all triggers are finish to end the mission
    public void FinishTrigger(int triggerID)
    {
        // Removes the trigger's watchdog list; enemy entries that point at the same list stay
        // until EnemyDown removes them.
        if (_watchDogForTrigger.ContainsKey(triggerID))
        {
            _watchDogForTrigger.Remove(triggerID);
        }
    }
    

	/// <summary>
	/// Hides battle UI, starts level teardown and opens the result UI. EndLevel also calls this by
	/// name through Invoke, so renaming it silently breaks the delayed victory path.
	/// </summary>
	public void OpenMissionResultMenu()
	{
        Singleton<UIIndicatorManager>.Instance.Cleanup();
		Singleton<UITaskTips>.Instance.gameObject.SetActive(false);
		PadManager.Instance.gameObject.SetActive(false);
		DestroyAllLevelObject();
		BattleHudManager.Instance.gameObject.SetActive(false);
		ManagerEventDispatcher.SendCommonMsg("UIBATTLEMISSIONOVER");
		UIManager.Instance.OpenUINode("UIMissionResult");
	}

    /// <summary>
    /// True whenever a follower object is cached, even while HideBroInCurrentScene has it
    /// deactivated.
    /// </summary>
    public bool IsUsingBro()
    {
        return _curFollowerAC != null;        
    }

    public void HideBroInCurrentScene()
    {
        if (_curFollowerAC != null)
            _curFollowerAC.ThisObject.SetActive(false);
    }

    public string CurrentAiBroId { get; set; }
    public Hashtable AiBroBattleData { get; set; }
    public Hashtable AiBroListHashTable{ get; set; }
    /// <summary>
    /// Looks up the current follower's entry by id. It throws NullReferenceException after
    /// ClearAiBroData nulls the list, so callers check that CurrentAiBroId is set first.
    /// </summary>
    public Hashtable CurrentAiBroData
    {
        get
        {
            return AiBroListHashTable[CurrentAiBroId] as Hashtable;
        }
    }

    public bool IsTownLoaded{ get; private set;}
    public float PlayerSelfHurtSumInBattle
    {
        get;
		set;
    }

    /// <summary>
    /// For the local player only, adds args[0] minus args[1] whenever args[1] is lower: 1000 and
    /// 850 add 150 to the battle's hurt total.
    /// </summary>
    private void OnACHPChanged(ActionController ac, params float[] args)
    {
        float max = args[0];
        float changeNow = args[1];
        if (ac.IsLocalPlayer)
        {
            if (changeNow < max)
            {
                PlayerSelfHurtSumInBattle += (max - changeNow);
            }
        }
    }

    /// <summary>
    /// The scene load counts for 75% and the UI load for 25%: a finished scene (1.0) and the UI at
    /// 0.5 give 0.75 + 0.125 = 0.875.
    /// </summary>
    public float GetProgressOfDownloading()
    {
        float progress1 = (_asyncLoadScene != null) ? _asyncLoadScene.progress * 0.75f : 0;
        float progress2 = (_asyncLoadUI != null) ? _asyncLoadUI.progress * 0.25f : 0;

        return progress1 + progress2;
    }

    public void ClearAiBroData()
    {
        // An empty id makes the follower checks in SpawnPlayer, pool creation and EndLevel treat
        // the next battle as solo.
        CurrentAiBroId = string.Empty;
        AiBroBattleData = null;
        AiBroListHashTable = null;
    }

	/// <summary>
	/// Uses the coroutine teardown, which finishes a frame later; ClearImmediately does the same
	/// work in one frame and also switches the mode status to town.
	/// </summary>
	public void Clear()
	{
        if(ActionControllerManager.Instance != null)
        {
            ActionControllerManager.Instance.CurNavLayerMask = -1;
            ActionControllerManager.Instance.ClearLevitate();
        }
	    DestroyAllLevelObject();
        ClearAiBroData();      
        UIManager.Instance.CloseAllUIs();
    }

    public void ClearImmediately()
    {
        if (ActionControllerManager.Instance != null)
        {
            ActionControllerManager.Instance.CurNavLayerMask = -1;
            ActionControllerManager.Instance.ClearLevitate();
        }
        ForceDestroyAllLevelObjectCoro();
        ClearAiBroData();
        UIManager.Instance.CloseAllUIs();

        GameManager.Instance.CurPlayerModeStatus = GameManager.PlayerModStatus.PMS_TOWN;
    }

    /// <summary>
    /// Clears the level and records the requested load type before loading the loading scene.
    /// </summary>
    public void ClearAndGoToTownForNode(LoadingLevel.LoadType loadType)
    {
        Clear();
        LoadingLevel.NextLoadType = loadType;
        Application.LoadLevel("loadinglevel");
    }
}

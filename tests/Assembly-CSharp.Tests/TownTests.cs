using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// Entering the town: the town.enter_town reply of the edge stand-in (stubs/Server) names the players
// around, whom the town shows in turn beside the local player, its NPCs and its triggers.
public class TownTests : System.IDisposable
{
	/// <summary>EngineHost.Reset ends objects without OnDestroy: the town's handlers leave the dispatcher here.</summary>
	public void Dispose()
	{
		Leave();
	}

	/// <summary>The player signed in by SignIn (EnterTown), until the test ends.</summary>
	internal static ServerWorld World;

	internal static void Leave()
	{
		if (World != null)
			World.Dispose();
		World = null;
		BattleKit.End();
	}

	/// <summary>The managers of GlobalManager that the role's info and the town reach.</summary>
	static readonly string[] Managers =
	{
		"LootManager", "PlayerTaskManager", "TutorialManager", "LevelManager", "ConstellationManager",
	};

	/// <summary>
	/// A warrior signed in to the stand-ins (World), with the screens that screens makes under the UI root; its level, story
	/// progress (story id -> -1 unlocked, 0 new, 1..4 rating C..S) and finished tutorials as the server keeps
	/// them. tables, when given, registers further tables after the story tables.
	/// </summary>
	internal static ServerWorld SignIn(int level, Hashtable progress, Hashtable tutorial, System.Action tables, System.Func<UINodeDelegate[]> screens)
	{
		Leave();
		WorldMapTests.StoryTables();
		if (tables != null)
			tables();
		GameTables.Energies();
		WorldKit.Table("JsonData/ConstellationData", "{}");
		// Analytics off (their device getters are native calls); a fresh UI event registry.
		EWCheat._enableTraceEvent = false;
		new UIEventManager();
		World = new ServerWorld(EW_CONST.ROLETYPE.WARRIOR, nodes =>
		{
			GameObject global = GameObject.Find("GlobalManager");
			foreach (string manager in Managers)
				global.AddComponent(manager);
			// the ui scene's node root, which the tutorials find by its name
			nodes.name = "Camera";
			foreach (UINodeDelegate screen in screens())
				screen.transform.parent = nodes;
		});
		GameTables.Serve(World.Servers);
		JsonObject role = (JsonObject)World.Player["roles"]["warrior"];
		role["role_info"]["level"] = level;
		role["role_info"]["tutorial"] = JsonNode.Parse(SydanoJson.jsonEncode(tutorial ?? new Hashtable()));
		role["mission"]["mission_progress"] = JsonNode.Parse(SydanoJson.jsonEncode(progress));
		World.SignInAs(EW_CONST.ROLETYPE.WARRIOR);
		return World;
	}

	/// <summary>n new players on the server (the test.add_friend_by_num cheat: a warrior, then an assassin ...); their ids.</summary>
	static string[] Others(int n)
	{
		World.Send(CGSGenerator.TestAddFriend(n.ToString()));
		return World.Servers.Data.Players(ServerWorld.ServerName).Skip(1).Select(p => (string)p["player_id"]).ToArray();
	}

	static TownManager Town()
	{
		WorldKit.Tutorials();
		TownConfig config = ScriptableObject.CreateInstance<TownConfig>();
		config._updatePlayerInterval = 120f;
		Resources.RegisterPrefab("Assets/Town/town_config.asset", config);
		SignIn(12, new Hashtable(), null, null, () => new UINodeDelegate[] { WorldKit.CurrencyBar() });
		TownManager town = new GameObject("TownManager").AddComponent<TownManager>();
		EngineHost.Step(0.02f);
		return town;
	}

	/// <summary>The requests of a route that reached the edge stand-in, as sent.</summary>
	internal static List<Hashtable> Received(string messageType)
	{
		return World.Servers.Edge.Received.Select(r => SydanoJson.jsonDecode(r.Payload) as Hashtable)
			.Where(sent => sent != null && (string)sent["messageType"] == messageType).ToList();
	}

	[Fact]
	public void EnteringTownAsksTheServerWhoIsAroundAndKnowsThemByTheirId()
	{
		TownManager town = Town();
		string[] others = Others(2);

		town.RequestPlayersInfo();
		Assert.True(ServerWorld.StepUntil(() => town.GetPlayerInfo(others[1]) != null));

		TownPlayerInfo first = town.GetPlayerInfo(others[0]);
		Assert.Equal((string)World.Servers.Data.Player(ServerWorld.ServerName, others[0])["game_info"]["nickname"], first._nickname);
		Assert.Empty(first._gearList);
		Assert.Equal("warrior_townai", first.GetTownAIActorID());
		Assert.Equal("assassin_townai", town.GetPlayerInfo(others[1]).GetTownAIActorID());
		Assert.Null(town.GetPlayerInfo(PlayerAccountManager.Instance.accountInfo.curPlayerID));
	}

	[Fact]
	public void PlayersAreAskedForAgainOnlyAfterTheCooldownThatTheReplyStarts()
	{
		TownManager town = Town();
		string[] others = Others(1);
		town.RequestPlayersInfo();
		Assert.True(ServerWorld.StepUntil(() => town.GetPlayerInfo(others[0]) != null));

		town.RequestPlayersInfo();
		EngineHost.Step(0.02f);
		Assert.Single(Received("town.enter_town"));

		EngineHost.Step(121f);
		town.RequestPlayersInfo();
		Assert.True(ServerWorld.StepUntil(() => Received("town.enter_town").Count == 2));
	}

	/// <summary>An actor of the town as the actor list holds it: model (with collider and nav agent) and logic prefabs.</summary>
	static ActorInfo TownActor(string id, AC_BASECONF_TYPE type)
	{
		ActorInfo info = MissionTests.Actor(id, (EW_AC_FACTIOH_TYPE)EW_CONST.LAYER_FRIENT);
		info._acConfig._basicConfig._configType = type;
		info._acConfig._debugConfig = new ACDebugConfig();
		info._acConfig._spawnConfig = ScriptableObject.CreateInstance<ACSpawnConfig>();
		info._acConfig._attributeConfig = ScriptableObject.CreateInstance<ACAttributeConfig>();
		info._acConfig._attributeConfig.ParseData(WorldKit.H("Hp", 100));
		((GameObject)Resources.Load("Assets/Actor/" + id + ".prefab")).AddComponent<NavMeshAgent>();
		GameObject logic = (GameObject)Resources.Load("Assets/Actor/" + id + "_logic.prefab");
		logic.AddComponent<MoveAgent>();
		if (type == AC_BASECONF_TYPE.TOWN_AI_PLAYER)
		{
			Object.DestroyImmediate(logic.GetComponent<AINormalWarrior>());
			logic.AddComponent<AITownPlayer>();
		}
		return info;
	}

	/// <summary>The town HUD as its prefab holds it, under the UI root's "Camera": its buttons and one NPC bar ("gacha").</summary>
	static UITownHUD TownHud()
	{
		return WorldKit.Screen<UITownHUD>("TownHUD", hud =>
		{
			List<BoxCollider> buttons = new List<BoxCollider>();
			foreach (string name in new[] { "world_map_button", "inventory_button", "gacha_button", "friends_button", "foldout_button" })
			{
				BoxCollider b = WorldKit.Child<BoxCollider>(hud.transform, name);
				b.gameObject.AddComponent<UIButton>();
				buttons.Add(b);
			}
			hud._allButtons = buttons.ToArray();
			UITownHUD.NpcBarInfo bar = new UITownHUD.NpcBarInfo();
			bar._npcHUD = WorldKit.Child<UIWidget>(hud.transform, "npcHud").gameObject;
			bar._npcBar = WorldKit.Child<UIWidget>(bar._npcHUD.transform, "gacha").gameObject;
			bar._name = WorldKit.Child<UIWidget>(bar._npcHUD.transform, "name");
			bar._occupation = WorldKit.Child<UIWidget>(bar._npcHUD.transform, "occupation");
			hud._npcBarInfos = new[] { bar };
			hud._aboutContent = WorldKit.Child<UILabel>(hud._aboutSV.transform, "AboutLabel");
			hud._avatars = new GameObject[4];
			for (int i = 0; i < 4; i++)
				hud._avatars[i] = EconomyKit.Child(hud.transform, "avatar" + i);
			Transform rename = hud.changeNickname.transform;
			EconomyKit.Child(rename, "Frame/CharacterCountLabel").AddComponent<UILabel>();
			UIInput input = EconomyKit.Child(rename, "Frame/Input").AddComponent<UIInput>();
			input.label = EconomyKit.Child(input.transform, "Label").AddComponent<UILabel>();
			EconomyKit.Child(rename, "Frame/Input/ErrorSprite").AddComponent<UISprite>();
			EconomyKit.Child(rename, "Frame/Input/ErrorSprite/ErrorHintLabel").AddComponent<UILabel>();
			EconomyKit.Child(rename, "Hint");
			PadManager pad = hud._townPadManager;
			pad._buttons = new UIEventTrigger[7];
			for (int i = 0; i < 7; i++)
				pad._buttons[i] = WorldKit.Child<UIEventTrigger>(pad.transform, "button" + i);
			pad._skillButtonCdAgents = new PadManager.SkillButtonCdAgent[0];
			pad._skillButtonCdAgents2 = new PadManager.SkillButtonCdAgent[0];
		});
	}

	/// <summary>
	/// A signed-in warrior entering the town from the loading scene, as after the character select:
	/// the town's assets (config showing one other player at a time, the actors, camera, trigger table,
	/// NPC table, tutorial highlight), the UI root with the currency bar and the town HUD, and the
	/// Town_Castle scene (TriggerAnalyse, level_root, StoryManager, the message boxes' camera).
	/// </summary>
	internal static UITownHUD EnterTown(Hashtable tutorial, params TutorialData[] steps)
	{
		return EnterTown(TownTriggers(), tutorial, steps);
	}

	/// <summary>The town's trigger table: the hero point, an NPC point (gacha_npc) and a path point.</summary>
	internal static Hashtable TownTriggers()
	{
		return WorldKit.H(
			"TRHPD", WorldKit.A(WorldKit.H("HPPos", WorldKit.A(5.0, 0.0, 7.0), "HPRot", 90.0)),
			"TRTD", new ArrayList(), "TRCT", new ArrayList(),
			"TRNPD", WorldKit.A(WorldKit.H("NPKey", "gacha_npc", "NPPos", WorldKit.A(1.0, 0.0, 1.0), "NPRot", 0.0)),
			"TRPPD", WorldKit.A(WorldKit.H("PPName", "p1", "PPPos", WorldKit.A(10.0, 0.0, 0.0), "PPRot", 0.0)));
	}

	static UITownHUD EnterTown(Hashtable triggers, Hashtable tutorial, params TutorialData[] steps)
	{
		return EnterTown(triggers, tutorial, LoadingLevel.LoadType.LoadTown, null, steps);
	}

	/// <summary>load: what the loading scene is asked to do; screen: one more screen of the UI root;
	/// tables: further tables, registered as the sign-in registers them.</summary>
	internal static UITownHUD EnterTown(Hashtable triggers, Hashtable tutorial, LoadingLevel.LoadType load, System.Func<UINodeDelegate> screen, TutorialData[] steps,
		System.Action tables = null, Hashtable progress = null)
	{
		WorldKit.Tutorials(steps);
		System.Action townTables = () =>
		{
			if (tables != null)
				tables();
			GameTables.Set("JsonData/PlayerLevelAttributesData", "{\"12\":{\"XP\":1000}}");
			WorldKit.Table("JsonData/PlayerBasicData", "{\"pvp_unlock_level\":{\"Value\":15}}");
			WorldKit.Table("JsonData/SkillData", "{}");
			WorldKit.Table("JsonData/SkillLevelData", "{}");
			foreach (string table in new[] { "SetGearShopData", "LiveOpsData", "EventSetGearShopData" })
				WorldKit.Table("JsonData/" + table, "{}");
			GameTables.Set("JsonData/GlobalConfigData", "{\"time_break_point\":{\"type\":\"int\",\"value\":300},\"unlock_daily_dungeon_level\":{\"type\":\"int\",\"value\":10}}");
		};
		UITownHUD hud = null;
		SignIn(12, progress ?? new Hashtable(), tutorial, townTables, () =>
		{
			hud = TownHud();
			return screen == null ? new UINodeDelegate[] { WorldKit.CurrencyBar(), hud } : new UINodeDelegate[] { WorldKit.CurrencyBar(), hud, screen() };
		});
		GameObject global = GameObject.Find("GlobalManager");
		global.AddComponent<TownManager>();
		global.AddComponent<CacheObjectPoolManager>();
		global.AddComponent<MaterialManager>();
		global.AddComponent<InteractiveElementsManager>();
		global.AddComponent<UIChatManager>();
		global.AddComponent<UILoginRewardManager>();
		global.AddComponent<SkillUpgradeManager>();
		global.AddComponent<GlobalConfigManager>();
		global.AddComponent<AssetBundlesManager>();
		global.AddComponent<GearSetDataManager>();
		global.AddComponent<GeneralTipsManager>();

		TownConfig config = ScriptableObject.CreateInstance<TownConfig>();
		config.cameraPrefabPath = "Assets/Camera/TownCamera.prefab";
		config.texBuilderPrefabPath = "TexBuilder/TexBuilder2";
		config.triggerPath = "Assets/Town/town_trigger.txt";
		config.npcDataPath = "Assets/Town/town_npc.asset";
		config._playerMaxCount = 1;
		Resources.RegisterPrefab("Assets/Town/town_config.asset", config);
		ActorList actors = ScriptableObject.CreateInstance<ActorList>();
		actors._actors = new[] { TownActor("warrior_town", AC_BASECONF_TYPE.TOWN_PLAYER_LOCAL), TownActor("warrior_townai", AC_BASECONF_TYPE.TOWN_AI_PLAYER),
			TownActor("assassin_townai", AC_BASECONF_TYPE.TOWN_AI_PLAYER) };
		Resources.RegisterPrefab("Assets/Data/Actor/ActorList.asset", actors);
		GameObject camera = EngineHost.CreatePrefab("TownCamera");
		CameraController cameraController = camera.AddComponent<CameraController>();
		cameraController._coreCamera = camera.AddComponent<Camera>();
		cameraController._focusPoint = new GameObject("focus").transform;
		cameraController._focusPoint.parent = camera.transform;
		cameraController._cameraSpeedCurve = AnimationCurve.Linear(0f, 0f, 100f, 100f);
		cameraController._targetSpeedCurve = AnimationCurve.Linear(0f, 0f, 100f, 100f);
		Resources.RegisterPrefab(config.cameraPrefabPath, camera);
		Resources.RegisterPrefab(config.texBuilderPrefabPath, EngineHost.CreatePrefab("TexBuilder"));
		Resources.RegisterPrefab("Assets/UI/UINodes/LoadingPref.prefab", EngineHost.CreatePrefab("LoadingPref"));
		HighlightPrefab();
		WorldKit.Table(config.triggerPath, SydanoJson.jsonEncode(triggers));
		NpcConfig npcs = ScriptableObject.CreateInstance<NpcConfig>();
		npcs._configs = new[] { new NpcConfig.NpcConfigDetail { _nameID = "gacha_npc", _modelPath = "Assets/Town/npc_gacha.prefab", _action = "gacha" } };
		Resources.RegisterPrefab(config.npcDataPath, npcs);
		GameObject npc = EngineHost.CreatePrefab("npc_gacha");
		npc.AddComponent<BoxCollider>();
		npc.AddComponent<NavMeshAgent>().height = 2.5f;
		Resources.RegisterPrefab(config.npcDataPath.Replace("town_npc.asset", "npc_gacha.prefab"), npc);

		Transform ui = UIManager.Instance._uiNodeRoot;
		ui.parent.gameObject.AddComponent<UIRoot>();
		ui.gameObject.AddComponent<Camera>();
		ui.gameObject.AddComponent<UICamera>();

		Loaded.Clear();
		EngineHost.SceneBuilder = name =>
		{
			Loaded.Add(name);
			if (name == "loadinglevel")
				new GameObject("LoadingLevel").AddComponent<LoadingLevel>();
			else if (name == "Town_Castle")
			{
				new GameObject("level_root");
				new GameObject("TriggerAnalyse").AddComponent<TriggerAnalyse>();
				new GameObject("StoryManager").AddComponent<StoryManager>();
				MessageBoxCamera boxes = new GameObject("MessageBoxCamera").AddComponent<MessageBoxCamera>();
				boxes._uiCamera = boxes.gameObject.AddComponent<Camera>();
			}
		};
		LoadingLevel.NextLoadType = load;
		Application.LoadLevel("loadinglevel");
		EngineHost.Step(0.02f);
		Assert.True(EngineHost.LastException == null, "" + EngineHost.LastException);
		return hud;
	}

	/// <summary>The highlight prefab: arrows of four sides, the glow, and the tips the steps name.</summary>
	static void HighlightPrefab()
	{
		GameObject highlight = EngineHost.CreatePrefab("TutorialHighlight");
		highlight.AddComponent<UIPanel>();
		foreach (string arrow in new[] { "Down", "Up", "Left", "Right" })
			EconomyKit.Child(highlight.transform, "Arrows/" + arrow);
		EconomyKit.Child(highlight.transform, "Highlight");
		foreach (string tips in new[] { "EnterMission1_1_1", "Equip_1", "Gacha_1" })
			EconomyKit.Child(highlight.transform, "tips/" + tips);
		Resources.RegisterPrefab("Assets/UI/UINodes/TutorialHighlight.prefab", highlight);
	}

	static readonly List<string> Loaded = new List<string>();

	/// <summary>EnterTown with no tutorial left and n other players on the server (their ids), and frames until the town is loaded.</summary>
	static string[] InTown(out UITownHUD hud, int n)
	{
		hud = EnterTown(WorldKit.H());
		string[] others = Others(n);
		Arrive();
		return others;
	}

	/// <summary>Frames until the town has loaded (the edge stand-in names the players around).</summary>
	internal static void Arrive()
	{
		Assert.True(ServerWorld.StepUntil(() => LevelManager.Instance.IsTownLoaded), "town not loaded: " + EngineHost.LastException);
		EngineHost.Step(0.1f);
		Assert.True(EngineHost.LastException == null, "" + EngineHost.LastException);
	}

	[Fact]
	public void EnteringTownPlacesThePlayerAtTheHeroPointTheOthersOnThePathsAndTheNpcsAndOpensTheHud()
	{
		UITownHUD hud;
		string[] others = InTown(out hud, 2);

		Assert.True(LevelManager.Instance.IsTownLoaded);
		Assert.Equal(new[] { "loadinglevel", "Town_Castle" }, Loaded);
		Assert.True(hud.gameObject.activeSelf);
		Assert.Equal("TownHUD", UIManager.Instance.GetCurrentOpenNodeName());
		Assert.Null(GameObject.Find("LoadingLevel"));

		ActionController self = ActionControllerManager.Instance.GetSelfPlayer();
		Assert.Equal("warrior_town", self.name);
		Assert.Equal(new Vector3(5f, 0f, 7f), self.spawnLocation);
		Assert.True(self.InTown);
		// One shown at a time (_playerMaxCount 1): the first walks the path, the second waits his turn.
		ActionController first = TownManager.Inst.GetPlayerInfo(others[0])._ac;
		Assert.Equal("warrior_townai", first.name);
		Assert.Equal(new Vector3(10f, 0f, 0f), first.spawnLocation);
		Assert.Null(TownManager.Inst.GetPlayerInfo(others[1])._ac);
		ActorTown npc = Object.FindObjectOfType<ActorTown>();
		Assert.Equal(new Vector3(1f, 0f, 1f), npc.transform.position);
		Assert.True(npc.GetComponent<Collider>().enabled);
		Assert.Same(CameraController.Instance._coreCamera, Object.FindObjectOfType<CameraController>()._coreCamera);
		Assert.True(hud.SelectPlayerEnabled);
		// in town the camera follows without smoothing
		Assert.Equal(0f, CameraController._smoothFactorPos);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void WithMorePlayersAroundThanShownTheShownOneMakesWayForTheNextInTurn()
	{
		UITownHUD hud;
		string[] others = InTown(out hud, 2);
		ActionController first = TownManager.Inst.GetPlayerInfo(others[0])._ac;

		EngineHost.Step(30.5f);
		BattleKit.Steps(3);
		Assert.False(first);
		Assert.Null(TownManager.Inst.GetPlayerInfo(others[0])._ac);
		Assert.Equal(others[1], TownManager.Inst.GetPlayerInfo(others[1])._ac.ACDataConfig.PlayerID);

		// after the last one the list starts again from the first
		EngineHost.Step(30.5f);
		BattleKit.Steps(3);
		Assert.NotNull(TownManager.Inst.GetPlayerInfo(others[0])._ac);
		Assert.Null(TownManager.Inst.GetPlayerInfo(others[1])._ac);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void TheLocalPlayerWalkingIntoAStoryTriggerPlaysItsStoryOnceAndOthersDoNot()
	{
		Hashtable triggers = TownTriggers();
		triggers["TRST"] = WorldKit.A(WorldKit.H("name", "intro", "pos", WorldKit.A(3.0, 0.0, 3.0), "rot", WorldKit.A(0.0, 0.0, 0.0, 1.0),
			"scale", WorldKit.A(1.0, 1.0, 1.0), "center", WorldKit.A(0.0, 0.0, 0.0), "size", WorldKit.A(4.0, 2.0, 4.0),
			"disabledAfterTriggered", true, "story", WorldKit.H("type", "ForceStory")));
		EnterTown(triggers, WorldKit.H());
		string other = Others(1)[0];
		Arrive();
		StoryTrigger trigger = Object.FindObjectOfType<StoryTrigger>();
		Assert.Equal(new Vector3(3f, 0f, 3f), trigger.transform.position);

		trigger.SendMessage("OnTriggerEnter", TownManager.Inst.GetPlayerInfo(other)._ac.GetComponent<Collider>());
		Assert.False(StoryManager.Instance._inStoryMode);

		trigger.SendMessage("OnTriggerEnter", ActionControllerManager.Instance.GetSelfPlayer().GetComponent<Collider>());
		Assert.True(StoryManager.Instance._inStoryMode);
		Assert.False(trigger.GetComponent<Collider>().enabled);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void AnAreaWithItsOwnMusicPlaysItWhileThePlayerStandsInItThenGivesTheTownMusicBack()
	{
		// an interactive element as the level editor exports it: a trigger on the player entering
		// and leaving (persist mode, 2) that plays the shop's music
		Hashtable triggers = TownTriggers();
		triggers["TRIE"] = WorldKit.A(WorldKit.H("name", "shop_area", "TPos", WorldKit.A(2.0, 0.0, 2.0), "TRot", 0.0,
			"TBCCenter", WorldKit.A(0.0, 0.0, 0.0), "TBCSize", WorldKit.A(3.0, 2.0, 3.0), "IESpawnData", new ArrayList(),
			"IEData", WorldKit.H("_ID", "shop", "_type", "Trap", "_faction", "NEUTRAL_2", "_modelPrefabPath", "", "_logicPrefabPath", "", "_HP", "0", "_acitveCount", "1",
				"_triggerList", WorldKit.A(WorldKit.H("_name", "music", "_isEnable", "True",
					"_conditionList", WorldKit.A(WorldKit.H("_conditionType", "TriggerMySelf", "_intA", "2", "_intB", "0", "_floatA", "0", "_compare", "AtLeast",
						"_idOfWho", new ArrayList(), "_stateOfWho", new ArrayList(), "_switchDataList", new ArrayList(), "_tips", "")),
					"_actionList", WorldKit.A(WorldKit.H("_actionType", "PlayMusic", "_strA", "bgm_shop", "_intA", "0", "_floatA", "0", "_isPreserve", "False", "_tips", "",
						"_switchDataList", new ArrayList())))))));
		EnterTown(triggers, WorldKit.H());
		Arrive();
		Assert.Equal("bgm_town", SoundManager.Instance.CurrentPlayingMusicName);
		InteractiveElementTrigger area = Object.FindObjectOfType<InteractiveElementTrigger>();
		Assert.Equal(new Vector3(2f, 0f, 2f), area.transform.position);
		Collider self = ActionControllerManager.Instance.GetSelfPlayer().GetComponent<Collider>();

		area.SendMessage("OnTriggerEnter", self);
		EngineHost.Step(0.02f);
		Assert.Equal("bgm_shop", SoundManager.Instance.CurrentPlayingMusicName);

		area.SendMessage("OnTriggerExit", self);
		EngineHost.Step(0.02f);
		Assert.Equal("bgm_town", SoundManager.Instance.CurrentPlayingMusicName);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void BackFromAMissionForTheInventoryTheTownOpensItUnlessATutorialNeedsTheHud()
	{
		UITownHUD hud = EnterTown(TownTriggers(), WorldKit.H(), LoadingLevel.LoadType.LoadTownForInventory,
			() => new GameObject("UIInventory").AddComponent<UIManagerTests.Screen>(), new TutorialData[0]);
		Arrive();
		Assert.Equal("UIInventory", UIManager.Instance.GetCurrentOpenNodeName());
		Assert.False(hud.gameObject.activeSelf);

		TutorialData equip = new TutorialData { _name = "Equip", _isEnable = true, _needCheckTownUI = true, _nextTutorialName = string.Empty };
		hud = EnterTown(TownTriggers(), WorldKit.H(), LoadingLevel.LoadType.LoadTownForInventory,
			() => new GameObject("UIInventory").AddComponent<UIManagerTests.Screen>(), new[] { equip });
		Arrive();
		Assert.Equal("TownHUD", UIManager.Instance.GetCurrentOpenNodeName());
		Assert.True(hud.gameObject.activeSelf);
	}

	[Fact]
	public void AnNpcsBarShowsWhileTheLocalPlayerStandsByItAndNotForOthers()
	{
		UITownHUD hud;
		string other = InTown(out hud, 1)[0];
		GameObject bar = hud._npcBarInfos[0]._npcBar;
		ActorTown npc = Object.FindObjectOfType<ActorTown>();
		Assert.False(bar.activeSelf);

		npc.SendMessage("OnTriggerEnter", TownManager.Inst.GetPlayerInfo(other)._ac.GetComponent<Collider>());
		Assert.False(bar.activeSelf);
		Collider self = ActionControllerManager.Instance.GetSelfPlayer().GetComponent<Collider>();
		npc.SendMessage("OnTriggerEnter", self);
		Assert.True(bar.activeSelf);
		EngineHost.Step(0.02f);
		npc.SendMessage("OnTriggerExit", self);
		Assert.False(bar.activeSelf);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	/// <summary>The login rewards' screen as its prefab holds it, and the prefab of its day cells.</summary>
	static UILoginRewards LoginRewards()
	{
		WorldKit.Prefab<UILoginRewardItem>("Assets/UI/UINodes/LoginReward/UILoginRewardItem.prefab", cell => cell.gameObject.AddComponent<UISprite>());
		return WorldKit.Screen<UILoginRewards>("UILoginRewards", screen => screen._uiScrollView.gameObject.AddComponent<UIPanel>());
	}

	[Fact]
	public void WithEveryTutorialDoneTheTownShowsTheDaysLoginRewardWhichIsClaimedOnce()
	{
		// the reward of the month's first day of login: the month of now moved on by a day less the
		// break point's 300 minutes, as the login rewards move it
		System.DateTime day = System.DateTime.UtcNow.AddMinutes(24 * 60 - 300);
		UILoginRewards screen = null;
		EnterTown(TownTriggers(), WorldKit.H(), LoadingLevel.LoadType.LoadTown, () => screen = LoginRewards(), new TutorialData[0],
			() => GameTables.Set("JsonData/LoginRewardData", "{\"" + day.Year + "-" + day.Month + "-1\":{\"Reward\":\"hc\",\"Count\":20}}"));
		Arrive();
		Assert.True(ServerWorld.StepUntil(() => screen.gameObject.activeSelf));
		Assert.True(screen._uiClaimButton.isEnabled);
		AccountInfo account = PlayerAccountManager.Instance.accountInfo;
		int hc = account.HCCount;

		screen.SendMessage("Message_Claim_Button");
		Assert.True(ServerWorld.StepUntil(() => account.HCCount == hc + 20));
		Assert.False(screen.gameObject.activeSelf);

		// claimed for today: shown again, the screen says so and asks nothing more
		UILoginRewardManager.Instance.PopLoginRewards();
		Assert.True(screen.gameObject.activeSelf);
		Assert.False(screen._uiClaimButton.isEnabled);
		screen.SendMessage("Message_Claim_Button");
		EngineHost.Step(0.02f);
		Assert.Single(Received("login.get_reward"));
		Assert.True(EngineHost.ExceptionCount == 0, "" + EngineHost.LastException);
	}
}

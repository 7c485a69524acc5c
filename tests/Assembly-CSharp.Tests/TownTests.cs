using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TownTests : System.IDisposable
{
	/// <summary>EngineHost.Reset ends objects without OnDestroy: the town's handlers leave the dispatcher here.</summary>
	public void Dispose()
	{
		BattleKit.End();
	}

	static TownManager Town()
	{
		WorldKit.Tutorials();
		WorldMapTests.SignIn(12, new Hashtable());
		TownConfig config = ScriptableObject.CreateInstance<TownConfig>();
		config._updatePlayerInterval = 120f;
		Resources.RegisterPrefab("Assets/Town/town_config.asset", config);
		WorldKit.UIRoot(WorldKit.CurrencyBar());
		TownManager town = new GameObject("TownManager").AddComponent<TownManager>();
		EngineHost.Step(0.02f);
		return town;
	}

	static Hashtable Player(string id, string nickname, string role, int vip, params object[] gear)
	{
		return WorldKit.H("player_id", id, "nickname", nickname, "role_type", role, "vip", vip,
			"guild_name", "Owls", "equipment", WorldKit.A(gear));
	}

	[Fact]
	public void EnteringTownAsksTheServerWhoIsAroundAndKnowsThemByTheirId()
	{
		TownManager town = Town();

		town.RequestPlayersInfo();
		WorldKit.Reply(WorldKit.Request("town.enter_town"), 0, WorldKit.A(
			Player("p7", "Ann", "mage", 3, "gear_a", "gear_b"),
			Player("p9", "Bo", "warrior", 0)));

		TownPlayerInfo ann = town.GetPlayerInfo("p7");
		Assert.Equal("Ann", ann._nickname);
		Assert.Equal(3, ann._VIP);
		Assert.Equal(new[] { "gear_a", "gear_b" }, ann._gearList);
		Assert.Equal("mage_townai", ann.GetTownAIActorID());
		Assert.Equal("warrior_townai", town.GetPlayerInfo("p9").GetTownAIActorID());
		Assert.Null(town.GetPlayerInfo("p8"));
	}

	[Fact]
	public void PlayersAreAskedForAgainOnlyAfterTheCooldownThatAnyReplyStarts()
	{
		TownManager town = Town();
		town.RequestPlayersInfo();
		WorldKit.Reply(WorldKit.Request("town.enter_town"), 0, WorldKit.A(Player("p7", "Ann", "mage", 3)));

		town.RequestPlayersInfo();
		Assert.Equal(0, WorldKit.Queued("town.enter_town"));

		EngineHost.Step(121f);
		town.RequestPlayersInfo();
		// A refused request keeps the players already known and still starts the cooldown.
		WorldKit.Reply(WorldKit.Request("town.enter_town"), 1203, null);
		Assert.Equal("Ann", town.GetPlayerInfo("p7")._nickname);
		Assert.Single(WorldKit.Boxes());
		town.RequestPlayersInfo();
		Assert.Equal(0, WorldKit.Queued("town.enter_town"));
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
		WorldMapTests.SignIn(12, progress ?? new Hashtable(), tutorial, tables);
		WorldKit.Table("JsonData/PlayerLevelAttributesData", "{\"12\":{\"XP\":1000}}");
		WorldKit.Table("JsonData/PlayerBasicData", "{\"pvp_unlock_level\":{\"Value\":15}}");
		WorldKit.Table("JsonData/SkillData", "{}");
		WorldKit.Table("JsonData/SkillLevelData", "{}");
		WorldKit.Table("JsonData/ConstellationData", "{}");
		foreach (string table in new[] { "SetGearShopData", "LiveOpsData", "EventSetGearShopData" })
			WorldKit.Table("JsonData/" + table, "{}");
		WorldKit.Table("JsonData/GlobalConfigData", "{\"time_break_point\":{\"type\":\"int\",\"value\":300},\"unlock_daily_dungeon_level\":{\"type\":\"int\",\"value\":10}}");
		GameObject global = GameObject.Find("GlobalManager");
		global.AddComponent<TownManager>();
		global.AddComponent<CacheObjectPoolManager>();
		global.AddComponent<MaterialManager>();
		global.AddComponent<InteractiveElementsManager>();
		global.AddComponent<UIChatManager>();
		global.AddComponent<UILoginRewardManager>();
		global.AddComponent<SkillUpgradeManager>();
		global.AddComponent<GlobalConfigManager>();
		global.AddComponent<ConstellationManager>();
		global.AddComponent<AssetBundlesManager>();
		global.AddComponent<MailManager>();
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
		actors._actors = new[] { TownActor("warrior_town", AC_BASECONF_TYPE.TOWN_PLAYER_LOCAL), TownActor("mage_townai", AC_BASECONF_TYPE.TOWN_AI_PLAYER) };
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

		UITownHUD hud = TownHud();
		Transform ui = screen == null ? WorldKit.UIRoot(WorldKit.CurrencyBar(), hud) : WorldKit.UIRoot(WorldKit.CurrencyBar(), hud, screen());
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
		for (int i = 0; i < 5 && WorldKit.Queued("town.enter_town") == 0; i++)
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

	/// <summary>EnterTown with no tutorial left, the server naming these players around, and frames until the town is loaded.</summary>
	static UITownHUD InTown(params Hashtable[] players)
	{
		UITownHUD hud = EnterTown(WorldKit.H());
		Arrive(players);
		return hud;
	}

	/// <summary>The server names the players around; frames until the town has loaded.</summary>
	internal static void Arrive(params Hashtable[] players)
	{
		WorldKit.Reply(WorldKit.Request("town.enter_town"), 0, new ArrayList(players));
		for (int i = 0; i < 40 && !LevelManager.Instance.IsTownLoaded; i++)
			EngineHost.Step(0.1f);
		Assert.True(EngineHost.LastException == null, "" + EngineHost.LastException);
	}

	[Fact]
	public void EnteringTownPlacesThePlayerAtTheHeroPointTheOthersOnThePathsAndTheNpcsAndOpensTheHud()
	{
		UITownHUD hud = InTown(Player("p7", "Ann", "mage", 3), Player("p9", "Bo", "mage", 0));

		Assert.True(LevelManager.Instance.IsTownLoaded);
		Assert.Equal(new[] { "loadinglevel", "Town_Castle" }, Loaded);
		Assert.True(hud.gameObject.activeSelf);
		Assert.Equal("TownHUD", UIManager.Instance.GetCurrentOpenNodeName());
		Assert.Null(GameObject.Find("LoadingLevel"));

		ActionController self = ActionControllerManager.Instance.GetSelfPlayer();
		Assert.Equal("warrior_town", self.name);
		Assert.Equal(new Vector3(5f, 0f, 7f), self.spawnLocation);
		Assert.True(self.InTown);
		// One shown at a time (_playerMaxCount 1): Ann walks the path, Bo waits his turn.
		ActionController ann = TownManager.Inst.GetPlayerInfo("p7")._ac;
		Assert.Equal("mage_townai", ann.name);
		Assert.Equal(new Vector3(10f, 0f, 0f), ann.spawnLocation);
		Assert.Null(TownManager.Inst.GetPlayerInfo("p9")._ac);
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
		InTown(Player("p7", "Ann", "mage", 3), Player("p9", "Bo", "mage", 0));
		ActionController ann = TownManager.Inst.GetPlayerInfo("p7")._ac;

		EngineHost.Step(30.5f);
		BattleKit.Steps(3);
		Assert.False(ann);
		Assert.Null(TownManager.Inst.GetPlayerInfo("p7")._ac);
		Assert.Equal("p9", TownManager.Inst.GetPlayerInfo("p9")._ac.ACDataConfig.PlayerID);

		// after the last one the list starts again from the first
		EngineHost.Step(30.5f);
		BattleKit.Steps(3);
		Assert.NotNull(TownManager.Inst.GetPlayerInfo("p7")._ac);
		Assert.Null(TownManager.Inst.GetPlayerInfo("p9")._ac);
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
		Arrive(Player("p7", "Ann", "mage", 3));
		StoryTrigger trigger = Object.FindObjectOfType<StoryTrigger>();
		Assert.Equal(new Vector3(3f, 0f, 3f), trigger.transform.position);

		trigger.SendMessage("OnTriggerEnter", TownManager.Inst.GetPlayerInfo("p7")._ac.GetComponent<Collider>());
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
		UITownHUD hud = InTown(Player("p7", "Ann", "mage", 3));
		GameObject bar = hud._npcBarInfos[0]._npcBar;
		ActorTown npc = Object.FindObjectOfType<ActorTown>();
		Assert.False(bar.activeSelf);

		npc.SendMessage("OnTriggerEnter", TownManager.Inst.GetPlayerInfo("p7")._ac.GetComponent<Collider>());
		Assert.False(bar.activeSelf);
		Collider self = ActionControllerManager.Instance.GetSelfPlayer().GetComponent<Collider>();
		npc.SendMessage("OnTriggerEnter", self);
		Assert.True(bar.activeSelf);
		EngineHost.Step(0.02f);
		npc.SendMessage("OnTriggerExit", self);
		Assert.False(bar.activeSelf);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}
}

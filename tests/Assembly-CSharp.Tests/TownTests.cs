using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class TownTests : System.IDisposable
{
	/// <summary>EngineHost.Reset ends objects without OnDestroy: the town's handlers leave the dispatcher here.</summary>
	public void Dispose()
	{
		BattleKit.End();
	}

	/// <summary>A signed-in warrior with the town's manager (and the town's config: players asked for every 120 s).</summary>
	static TownManager Town()
	{
		Host.Scenes.RegisterAssets();
		WorldKit.Tutorials();
		WorldMapTests.SignIn(12, new Hashtable());
		HostManagers();
		WorldKit.UIRoot(WorldKit.CurrencyBar());
		EngineHost.Step(0.02f);
		return TownManager.Inst;
	}

	/// <summary>The rest of the managers GlobalManager adds in the host (TownManager among them).</summary>
	static void HostManagers()
	{
		GameObject global = GameObject.Find("GlobalManager");
		EngineHost.BeginBuild();
		foreach (string manager in Host.Scenes.ManagerNames)
			if (global.GetComponent(manager) == null)
				global.AddComponent(manager);
		EngineHost.EndBuild();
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

	/// <summary>
	/// A signed-in warrior entering the town from the loading scene, as after the character select, in
	/// the host's world: the managers GlobalManager adds, the assets the town loads (config, actors,
	/// camera, NPCs, tutorial highlight), the UI root with its screens (the currency bar, the town HUD),
	/// and the scenes loadinglevel and Town_Castle. The trigger table is the town's own (TownTriggers).
	/// </summary>
	internal static UITownHUD EnterTown(Hashtable tutorial, params TutorialData[] steps)
	{
		return EnterTown(TownTriggers(), tutorial, steps);
	}

	/// <summary>The town's trigger table (src/Resources/Assets/Town/town_trigger.txt): the hero point, the
	/// NPC point (goddess) and a path point.</summary>
	internal static Hashtable TownTriggers()
	{
		return (Hashtable)SydanoJson.jsonDecode(File.ReadAllText(Path.Combine(Resources.RootPath, TriggerPath)));
	}

	const string TriggerPath = "Assets/Town/town_trigger.txt";

	static UITownHUD EnterTown(Hashtable triggers, Hashtable tutorial, params TutorialData[] steps)
	{
		return EnterTown(triggers, tutorial, LoadingLevel.LoadType.LoadTown, null, steps);
	}

	/// <summary>triggers: the trigger table the town loads (the town's own, or with more triggers);
	/// load: what the loading scene is asked to do; screen: one more screen of the UI root; steps: the
	/// tutorial's steps; tables: further tables, registered as the sign-in registers them.</summary>
	internal static UITownHUD EnterTown(Hashtable triggers, Hashtable tutorial, LoadingLevel.LoadType load, System.Func<UINodeDelegate> screen, TutorialData[] steps,
		System.Action tables = null, Hashtable progress = null)
	{
		Host.Scenes.RegisterAssets();
		WorldKit.Tutorials(steps);
		WorldMapTests.SignIn(12, progress ?? new Hashtable(), tutorial, tables);
		HostManagers();
		WorldKit.Table(TriggerPath, SydanoJson.jsonEncode(triggers));

		EngineHost.BeginBuild();
		Transform nodes = Host.Scenes.BuildUIRoot();
		if (screen != null)
			screen().transform.parent = nodes;
		EngineHost.EndBuild();
		UITownHUD hud = nodes.Find("TownHUD").GetComponent<UITownHUD>();

		Loaded.Clear();
		Host.Scenes scenes = new Host.Scenes();
		EngineHost.SceneBuilder = name =>
		{
			Loaded.Add(name);
			scenes.Build(name);
		};
		LoadingLevel.NextLoadType = load;
		Application.LoadLevel("loadinglevel");
		for (int i = 0; i < 5 && WorldKit.Queued("town.enter_town") == 0; i++)
			EngineHost.Step(0.02f);
		Assert.True(EngineHost.LastException == null, "" + EngineHost.LastException);
		return hud;
	}

	static readonly List<string> Loaded = new List<string>();

	/// <summary>EnterTown with no tutorial left, the server naming these players around, and frames until the town is loaded.</summary>
	static UITownHUD InTown(params Hashtable[] players)
	{
		UITownHUD hud = EnterTown(WorldKit.H());
		Arrive(players);
		return hud;
	}

	/// <summary>EnterTown with the town config showing one other player at a time, and frames until the town is loaded.</summary>
	static UITownHUD InTownOneShown(params Hashtable[] players)
	{
		UITownHUD hud = EnterTown(WorldKit.H());
		((TownConfig)Resources.Load("Assets/Town/town_config.asset"))._playerMaxCount = 1;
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
		UITownHUD hud = InTownOneShown(Player("p7", "Ann", "mage", 3), Player("p9", "Bo", "mage", 0));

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
		InTownOneShown(Player("p7", "Ann", "mage", 3), Player("p9", "Bo", "mage", 0));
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

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

/// <summary>
/// What the world map, mission, PvP and achievement tests share: a warrior signed in to the stand-ins
/// of stubs/Server (Play) in the host's world, past the host's tutorial, the game's tables that both the
/// client and the edge stand-in read. Begin is the same world without servers (for the tests that still
/// answer by hand): the host's assets and scenes (MissionTests.Battle).
/// </summary>
internal static class BattleKit
{
	/// <summary>The managers and tables of a signed-in warrior (level 5, story_1_1 new), the UI root
	/// with these screens, and the host's scenes.</summary>
	public static Transform Begin(System.Func<UINodeDelegate[]> screens)
	{
		MissionTests.Battle();
		GameObject global = GameObject.Find("GlobalManager");
		global.AddComponent<MaterialManager>();
		global.AddComponent<GeneralTipsManager>();
		global.AddComponent<TownManager>();
		global.AddComponent<CommonDataManager>();

		List<UINodeDelegate> nodes = new List<UINodeDelegate>(screens());
		nodes.Insert(0, WorldKit.CurrencyBar());
		Transform camera = WorldKit.UIRoot(nodes.ToArray());
		camera.gameObject.AddComponent<Camera>();
		camera.gameObject.AddComponent<UICamera>();
		return camera;
	}

	/// <summary>The steps of the host's tutorial, as its TutorialDataObject.asset lists them (the host's assets
	/// registered first when no world has registered them yet).</summary>
	internal static List<TutorialData> TutorialSteps()
	{
		TutorialDataList asset = Resources.Load("Assets/Data/TutorialDataObject.asset") as TutorialDataList;
		if (asset == null)
		{
			Host.Scenes.RegisterAssets();
			asset = (TutorialDataList)Resources.Load("Assets/Data/TutorialDataObject.asset");
		}
		return asset._dataList;
	}

	/// <summary>Every step of the host's tutorial done but the ones named: the role's tutorial record of a
	/// player past it, or of one whom those steps are still ahead of.</summary>
	internal static Hashtable TutorialsDone(params string[] ahead)
	{
		Hashtable done = new Hashtable();
		foreach (TutorialData step in TutorialSteps())
			if (Array.IndexOf(ahead, step._name) < 0)
				done[step._name] = true;
		return done;
	}

	// ---- a player of the stand-ins ----

	/// <summary>The managers that the world map reaches beside the host's (VIPManager: auto fight).</summary>
	static readonly string[] PlayManagers = { "VIPManager" };

	/// <summary>
	/// A warrior of the level and story progress (as mission_progress holds it) signed in to the
	/// stand-ins in the host's world, with these screens; both sides read the shipped tables.
	/// </summary>
	public static ServerWorld Play(int level, string progress, Func<UINodeDelegate[]> screens)
	{
		ServerWorld world = new ServerWorld(EW_CONST.ROLETYPE.WARRIOR, () =>
		{
			GameObject global = GameObject.Find("GlobalManager");
			foreach (string manager in PlayManagers)
				global.AddComponent(manager);
			// the host's UI root again, with these screens among its own
			if (screens != null)
			{
				UnityEngine.Object.DestroyImmediate(UIManager.Instance.gameObject);
				EngineHost.BeginBuild();
				Transform nodes = Host.Scenes.BuildUIRoot();
				foreach (UINodeDelegate screen in screens())
				{
					// in place of the host's screen of that name
					Transform own = nodes.Find(screen.name);
					if (own != null)
						UnityEngine.Object.DestroyImmediate(own.gameObject);
					screen.transform.parent = nodes;
				}
				EngineHost.EndBuild();
			}
		});
		JsonObject role = (JsonObject)world.Player["roles"]["warrior"];
		role["role_info"]["level"] = level;
		// past the tutorial
		role["role_info"]["tutorial"] = JsonNode.Parse(SydanoJson.jsonEncode(TutorialsDone()));
		role["mission"]["mission_progress"] = JsonNode.Parse(progress);
		world.SignInAs(EW_CONST.ROLETYPE.WARRIOR);
		// the loot chests, as BundleLoader makes them once its download is done (ServerWorld skips it)
		LootManager.Instance.OnBundleDownloaded();
		// as the town shows it, its clock set by a reply of the server (the login rewards')
		UIManager.Instance.OpenCurrencyBar();
		Timer.TrySyncServerTime(WorldKit.H("server_time", (double)StandInServer.EdgeGame.Now()));
		return world;
	}

	/// <summary>Changes the role as the edge stand-in keeps it, then has the client ask for it again.</summary>
	public static void Change(this ServerWorld world, Action<JsonObject> change)
	{
		change(world.Role());
		world.SignInAs(EW_CONST.ROLETYPE.WARRIOR);
	}

	/// <summary>The role's data as the edge stand-in keeps it.</summary>
	public static JsonObject Role(this ServerWorld world, string role = "warrior")
	{
		return (JsonObject)world.Player["roles"][role];
	}

	/// <summary>Frames in real time (the replies come over sockets) until done holds; fails the test otherwise.</summary>
	public static void Until(Func<bool> done, string what)
	{
		if (!ServerWorld.StepUntil(done))
			throw new Xunit.Sdk.XunitException("not in time: " + what);
	}

	/// <summary>A battle_start reply: the quest with one scene, an enemy wave of one goblin at a trigger
	/// the player stands in, and the player's attributes.</summary>
	public static Hashtable BattleStart(string questId, string scene)
	{
		Hashtable triggers = WorldKit.H("TRHPD", WorldKit.A(WorldKit.H("HPPos", WorldKit.A(0.0, 0.0, 0.0), "HPRot", 0.0)), "TRCT", new ArrayList(), "TRTD", new ArrayList());
		return WorldKit.H(
			"quest_data", WorldKit.H("QuestID", questId, "RandomSeed", 7, "MissionConfigID", WorldKit.A(
				WorldKit.H("SceneName", scene, "TriggerGroupID", WorldKit.H("TriggerConfig", triggers, "EnemyTrigger", new Hashtable(), "EnableFollower", "0")))),
			"role_profile", WorldKit.H("player_attrs", WorldKit.H("Hp", 1000, "Attack", 100.0, "Defence", 10.0)));
	}

	/// <summary>Frames until the level has loaded and the player stands in it.</summary>
	public static void UntilInLevel()
	{
		for (int i = 0; i < 100 && LevelManager.Instance.LevelState != LevelManager.LevelStates.InLevel; i++)
			EngineHost.Step(0.1f);
	}

	/// <summary>After a test: EngineHost.Reset ends objects without OnDestroy, so the battle HUD's and the
	/// pad's handlers would stay registered with the dispatcher for the next test.</summary>
	public static void End()
	{
		foreach (string field in new[] { "_deleDictCommon", "_deleDictUIMsg" })
			((IDictionary)typeof(ManagerEventDispatcher).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
	}

	public static void Steps(int count, float dt = 0.1f)
	{
		for (int i = 0; i < count; i++)
			EngineHost.Step(dt);
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

/// <summary>
/// What the world map, mission, PvP and achievement tests share: a warrior signed in to the stand-ins
/// of stubs/Server (Play), the game's tables that both the client and the edge stand-in read, the scenes
/// a battle loads (loadingLevel with LoadingLevel, the mission scene, the additive battleui scene with
/// the battle HUD, the pad, the indicators and the task tips) and the prefabs DoLoadLevel loads (camera,
/// actors). Begin is the same world without servers (for the tests that still answer by hand).
/// </summary>
internal static class BattleKit
{
	const EW_AC_FACTIOH_TYPE Friends = (EW_AC_FACTIOH_TYPE)EW_CONST.LAYER_FRIENT;
	const EW_AC_FACTIOH_TYPE Enemies = (EW_AC_FACTIOH_TYPE)EW_CONST.LAYER_ENEMY;

	/// <summary>The managers and tables of a signed-in warrior (level 5, story_1_1 new), the UI root
	/// with these screens, and the scenes a battle loads.</summary>
	public static Transform Begin(System.Func<UINodeDelegate[]> screens)
	{
		MissionTests.Battle();
		GameObject global = GameObject.Find("GlobalManager");
		global.AddComponent<MaterialManager>();
		global.AddComponent<GeneralTipsManager>();
		global.AddComponent<TownManager>();
		global.AddComponent<CommonDataManager>();
		Prefabs();

		List<UINodeDelegate> nodes = new List<UINodeDelegate>(screens());
		nodes.Insert(0, WorldKit.CurrencyBar());
		Transform camera = WorldKit.UIRoot(nodes.ToArray());
		camera.gameObject.AddComponent<Camera>();
		camera.gameObject.AddComponent<UICamera>();

		EngineHost.SceneBuilder = BuildScene;
		return camera;
	}

	/// <summary>What DoLoadLevel and the town load by path: the actors (the goblin, the warrior, the
	/// classes as arena opponents), the camera, the texture builder, the loading page.</summary>
	static void Prefabs()
	{
		Resources.RegisterPrefab("Assets/Town/town_config.asset", ScriptableObject.CreateInstance<TownConfig>());
		ActorList actors = ScriptableObject.CreateInstance<ActorList>();
		List<ActorInfo> list = new List<ActorInfo> { MissionTests.Actor("goblin", Enemies), Player() };
		foreach (string role in new[] { "warrior", "assassin", "mage", "paladin" })
			list.Add(MissionTests.Actor(role + "_pvp", Enemies));
		actors._actors = list.ToArray();
		Resources.RegisterPrefab("Assets/Data/Actor/ActorList.asset", actors);
		Resources.RegisterPrefab("Assets/Camera/CameraController.prefab", EngineHost.CreatePrefab("CameraController"));
		Resources.RegisterPrefab("TexBuilder/TexBuilder2", EngineHost.CreatePrefab("TexBuilder"));
		Resources.RegisterPrefab("Assets/UI/UINodes/LoadingPref.prefab", EngineHost.CreatePrefab("LoadingPref"));
	}

	/// <summary>The scenes of a battle, as the host builds them.</summary>
	static void BuildScene(string name)
	{
		if (name == "loadingLevel" || name == "loadinglevel")
			new GameObject("LoadingLevel").AddComponent<LoadingLevel>();
		else if (name == "battleui" || name.StartsWith("Level_"))
		{
			EngineHost.BeginBuild();
			if (name == "battleui")
				Host.Scenes.BuildBattleUI();
			else
				Host.Scenes.BuildMissionLevel();
			EngineHost.EndBuild();
		}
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
			// no tutorial step
			WorldKit.Tutorials();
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
		GameTables.Serve(world.Servers);
		JsonObject role = (JsonObject)world.Player["roles"]["warrior"];
		role["role_info"]["level"] = level;
		role["mission"]["mission_progress"] = JsonNode.Parse(progress);
		world.SignInAs(EW_CONST.ROLETYPE.WARRIOR);
		// the loot chests, as BundleLoader makes them once its download is done (ServerWorld skips it)
		LootManager.Instance.OnBundleDownloaded();
		// as the town shows it, its clock set by a reply of the server (the login rewards')
		UIManager.Instance.OpenCurrencyBar();
		Timer.TrySyncServerTime(WorldKit.H("server_time", (double)DateTimeOffset.UtcNow.ToUnixTimeSeconds()));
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

	/// <summary>The warrior as the host's actor list holds it.</summary>
	static ActorInfo Player()
	{
		return Host.Scenes.BattleActor("warrior_player", Friends, AC_BASECONF_TYPE.BATTLE_PLAYER_LOCAL);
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

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the end of a mission and the PvP tests share: a signed-in warrior, the scenes a battle loads
/// (loadingLevel with LoadingLevel, the mission scene, the additive battleui scene with the battle HUD,
/// the pad, the indicators and the task tips) and the prefabs DoLoadLevel loads (camera, actors).
/// </summary>
internal static class BattleKit
{
	const EW_AC_FACTIOH_TYPE Friends = (EW_AC_FACTIOH_TYPE)EW_CONST.LAYER_FRIENT;
	const EW_AC_FACTIOH_TYPE Enemies = (EW_AC_FACTIOH_TYPE)EW_CONST.LAYER_ENEMY;

	/// <summary>The scenes loaded, in order.</summary>
	public static readonly List<string> Loaded = new List<string>();

	/// <summary>The managers and tables of a signed-in warrior (level 5, story_1_1 new), the UI root
	/// with these screens, and the scenes a battle loads.</summary>
	public static Transform Begin(System.Func<UINodeDelegate[]> screens)
	{
		MissionTests.Battle();
		WorldKit.Table("JsonData/PlayerLevelAttributesData", "{\"5\":{\"XP\":1000},\"6\":{\"XP\":2000}}");
		WorldKit.Table("JsonData/SkillData", "{}");
		GameObject global = GameObject.Find("GlobalManager");
		global.AddComponent<MaterialManager>();
		global.AddComponent<GeneralTipsManager>();
		global.AddComponent<TownManager>();
		global.AddComponent<CommonDataManager>();
		Resources.RegisterPrefab("Assets/Town/town_config.asset", ScriptableObject.CreateInstance<TownConfig>());
		ActorList actors = ScriptableObject.CreateInstance<ActorList>();
		actors._actors = new[] { MissionTests.Actor("goblin", Enemies), Player() };
		Resources.RegisterPrefab("Assets/Data/Actor/ActorList.asset", actors);
		Resources.RegisterPrefab("Assets/Camera/CameraController.prefab", EngineHost.CreatePrefab("CameraController"));
		Resources.RegisterPrefab("TexBuilder/TexBuilder2", EngineHost.CreatePrefab("TexBuilder"));
		Resources.RegisterPrefab("Assets/UI/UINodes/LoadingPref.prefab", EngineHost.CreatePrefab("LoadingPref"));

		List<UINodeDelegate> nodes = new List<UINodeDelegate>(screens());
		nodes.Insert(0, WorldKit.CurrencyBar());
		Transform camera = WorldKit.UIRoot(nodes.ToArray());
		camera.gameObject.AddComponent<Camera>();
		camera.gameObject.AddComponent<UICamera>();

		Loaded.Clear();
		EngineHost.SceneBuilder = name =>
		{
			Loaded.Add(name);
			if (name == "loadingLevel" || name == "loadinglevel")
				new GameObject("LoadingLevel").AddComponent<LoadingLevel>();
			else if (name == "battleui")
				BattleUI();
			else if (name.StartsWith("Level_"))
			{
				new GameObject("GlobalEffectManager").AddComponent<GlobalEffectManager>();
				new GameObject("level_root");
				new GameObject("TriggerAnalyse").AddComponent<TriggerAnalyse>();
			}
		};
		return camera;
	}

	/// <summary>The warrior as the actor list holds it: its attacks have the two skill maps of the pad.</summary>
	static ActorInfo Player()
	{
		ActorInfo info = MissionTests.Actor("warrior_player", Friends);
		info._acConfig._basicConfig._configType = AC_BASECONF_TYPE.BATTLE_PLAYER_LOCAL;
		GameObject logic = (GameObject)Resources.Load("Assets/Actor/warrior_player_logic.prefab");
		logic.AddComponent<AttackAgent>()._skillMaps = new[] { new EWSkillMap { _skillConfigs = new EWSkillConfig[0] }, new EWSkillMap { _skillConfigs = new EWSkillConfig[0] } };
		return info;
	}

	/// <summary>The battleui scene: its root fits the screen and holds the HUD, the pad, the indicator
	/// arrows and the task tips; message boxes open under the HUD's camera.</summary>
	static void BattleUI()
	{
		EngineHost.BeginBuild();
		GameObject root = new GameObject("battleui");
		root.AddComponent<UIRoot>();
		root.AddComponent<UIPanel>();
		root.AddComponent<BattleUIRootAdaption>();
		Transform camera = WorldKit.Child<Camera>(root.transform, "Camera").transform;
		new GameObject("MessageBoxCamera").AddComponent<MessageBoxCamera>();
		EngineHost.EndBuild();

		BattleHudManager hud = WorldKit.Screen<BattleHudManager>("BattleHud", h =>
		{
			h.gameObject.AddComponent<UIWidget>();
			foreach (UIProgressBar bar in new UIProgressBar[] { h._playerHPBar, h._playerRageBar, h._followerHPBar, h._progressBar })
				bar.foregroundWidget = WorldKit.Child<UISprite>(bar.transform, "foreground");
			h._playerRageBar.thumb = WorldKit.Child<UISprite>(h._playerRageBar.transform, "thumb").transform;
			foreach (string button in new[] { "star_map", "gearsets", "skills", "perks", "gacha" })
				EconomyKit.Child(h._levelFailedObj.transform, "options/buttons/" + button + "/mark");
			h._pvpResult.myInfo = PlayerInfo(h._pvpResult.transform, "my");
			h._pvpResult.oppoInfo = PlayerInfo(h._pvpResult.transform, "oppo");
			h.transform.parent = camera;
		});
		PadManager pad = WorldKit.Screen<PadManager>("Pad", p =>
		{
			p._buttons = new UIEventTrigger[7];
			for (int i = 0; i < 7; i++)
				p._buttons[i] = WorldKit.Child<UIEventTrigger>(p.transform, "button" + i);
			p._skillButtonCdAgents = new PadManager.SkillButtonCdAgent[0];
			p._skillButtonCdAgents2 = new PadManager.SkillButtonCdAgent[0];
			p.transform.parent = camera;
		});
		UIIndicatorManager indicators = WorldKit.Screen<UIIndicatorManager>("Indicators", i =>
		{
			i._enemyIndicatorPrefab = EngineHost.CreatePrefab("arrow");
			i._triggerIndicatorPrefab = EngineHost.CreatePrefab("trigger_arrow");
			i.transform.parent = camera;
		});
		WorldKit.Screen<UITaskTips>("TaskTips", t =>
		{
			t._quest.transform.parent = t._table.transform;
			Transform tween = WorldKit.Child<TweenScale>(t._quest.transform, "tween").transform;
			WorldKit.Child<UILabel>(tween, "label_title");
			WorldKit.Child<UISprite>(t._quest.transform, "icon");
			t.transform.parent = camera;
		});
	}

	static UIPVPResultPlayerInfo PlayerInfo(Transform parent, string name)
	{
		return new UIPVPResultPlayerInfo
		{
			nameLabel = WorldKit.Child<UILabel>(parent, name + "Name"),
			rankLabel = WorldKit.Child<UILabel>(parent, name + "Rank"),
			scoreLabel = WorldKit.Child<UILabel>(parent, name + "Score"),
			scoreDeltaLabel = WorldKit.Child<UILabel>(parent, name + "Delta"),
		};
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

	/// <summary>Frames until the scene is asked for (no further: the town scene's objects are not built here).</summary>
	public static void UntilLoaded(string scene)
	{
		for (int i = 0; i < 20 && !Loaded.Contains(scene); i++)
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

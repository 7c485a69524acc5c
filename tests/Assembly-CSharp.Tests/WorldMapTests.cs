using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// What the world map, town, tutorial and achievement tests share: the managers a scene holds,
/// data tables as the game loads them (Resources by path) and the edge server's side of a request
/// (the message the code queued on SydanoCore, answered through SydanoCore's own reply handling).
/// </summary>
internal static class WorldKit
{
	static readonly BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

	/// <summary>A fresh engine, an edge connection with nothing queued, and GlobalManager with the named managers.</summary>
	public static GameObject Begin(params string[] managers)
	{
		EngineHost.Reset();
		// Analytics (the cheat panel's "Trace Event" switch) are off: their device getters are native calls.
		EWCheat._enableTraceEvent = false;
		// A fresh UI event registry: listeners of scripts from earlier tests got no OnDestroy.
		new UIEventManager();
		SydanoCore.Instance().InitSydanoCore();
		Queue().Clear();
		((List<BnMessage>)typeof(SydanoCore).GetField("_sentMessageBuff", Private).GetValue(SydanoCore.Instance())).Clear();
		((List<BnMessage>)typeof(SydanoCore).GetField("_updateBuff", Private).GetValue(SydanoCore.Instance())).Clear();
		EngineHost.BeginBuild();
		GlobalManager global = new GameObject("GlobalManager").AddComponent<GlobalManager>();
		global._managerNames = managers;
		MessageBoxes();
		EngineHost.EndBuild();
		return global.gameObject;
	}

	/// <summary>The message box manager with its box prefabs and the camera the boxes open under, as the host builds them.</summary>
	static void MessageBoxes()
	{
		Host.Scenes.BuildMessageBoxManager();
		Host.Scenes.BuildMessageBoxCamera(null);
	}

	/// <summary>The text of the message boxes open now, oldest first.</summary>
	public static List<string> Boxes()
	{
		List<string> texts = new List<string>();
		foreach (UIMessageBox box in Object.FindObjectsOfType<UIMessageBox>())
			texts.Add(box._text.text);
		return texts;
	}

	static List<BnMessage> Queue()
	{
		return (List<BnMessage>)typeof(SydanoCore).GetField("_sendingUserMessageBuffer", Private).GetValue(SydanoCore.Instance());
	}

	/// <summary>A table under Resources (JsonData/...): what EWDataManager.LoadDataFromLocal reads.</summary>
	public static void Table(string path, string json)
	{
		Resources.RegisterPrefab(path, new TextAsset(json));
	}

	/// <summary>The UI root as the ui scene holds it: UIManager with its screens under "Camera".</summary>
	public static Transform UIRoot(params UINodeDelegate[] nodes)
	{
		EngineHost.BeginBuild();
		UIManager manager = new GameObject("UI Root").AddComponent<UIManager>();
		GameObject camera = new GameObject("Camera");
		camera.transform.parent = manager.transform;
		manager._uiNodeRoot = camera.transform;
		foreach (UINodeDelegate node in nodes)
			node.transform.parent = camera.transform;
		Child<UIConnection>(camera.transform, "UIConnection");
		EngineHost.EndBuild();
		return camera.transform;
	}

	/// <summary>The currency bar screen, as the host builds it.</summary>
	public static UICurrencyBar CurrencyBar()
	{
		EngineHost.BeginBuild();
		UICurrencyBar bar = Host.Scenes.BuildCurrencyBar(null);
		EngineHost.EndBuild();
		return bar;
	}

	/// <summary>A screen as its prefab holds it: each serialized reference (a GameObject or a widget)
	/// that is still empty gets a child of that name, and the referenced scripts get theirs in turn.
	/// extra adds components to the children that the screen looks up with GetComponent.</summary>
	public static T Screen<T>(string name, System.Action<T> extra = null) where T : MonoBehaviour
	{
		EngineHost.BeginBuild();
		GameObject go = new GameObject(name);
		T screen = go.AddComponent<T>();
		Fill(screen, 0);
		if (extra != null)
			extra(screen);
		EngineHost.EndBuild();
		return screen;
	}

	/// <summary>A prefab registered under the path, its serialized references filled as Screen fills them.</summary>
	public static T Prefab<T>(string path, System.Action<T> extra = null) where T : MonoBehaviour
	{
		GameObject go = EngineHost.CreatePrefab(System.IO.Path.GetFileNameWithoutExtension(path));
		T script = go.AddComponent<T>();
		Fill(script, 0);
		if (extra != null)
			extra(script);
		Resources.RegisterPrefab(path, go);
		return script;
	}

	static void Fill(Component owner, int depth)
	{
		foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			object value = f.GetValue(owner);
			if (f.FieldType.IsArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()) && value == null)
			{
				f.SetValue(owner, System.Array.CreateInstance(f.FieldType.GetElementType(), 0));
				continue;
			}
			if (value != null && !(value is Object && !(Object)value))
				continue;
			if (f.FieldType == typeof(GameObject))
			{
				GameObject child = new GameObject(f.Name);
				child.transform.parent = owner.transform;
				f.SetValue(owner, child);
			}
			else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.FieldType != typeof(Transform))
			{
				GameObject child = new GameObject(f.Name);
				child.transform.parent = owner.transform;
				Component c = child.AddComponent(f.FieldType);
				f.SetValue(owner, c);
				if (depth == 0 && c is MonoBehaviour)
					Fill(c, depth + 1);
			}
		}
	}

	public static T Child<T>(Transform parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	/// <summary>The queued request whose messageType is the one given (null when none is queued).</summary>
	public static BnMessage Request(string messageType)
	{
		foreach (BnMessage m in Queue())
		{
			Hashtable sent = Sent(m);
			if (sent != null && (sent["messageType"] as string) == messageType)
			{
				Queue().Remove(m);
				return m;
			}
		}
		return null;
	}

	public static int Queued(string messageType)
	{
		int count = 0;
		foreach (BnMessage m in Queue())
			if ((Sent(m)["messageType"] as string) == messageType)
				count++;
		return count;
	}

	public static Hashtable Sent(BnMessage m)
	{
		return SydanoJson.jsonDecode(m.SendPayload) as Hashtable;
	}

	/// <summary>The server's answer: the message is registered as sent, its reply (code, then JSON
	/// {"return_data": ...}) completes it, and SydanoCore hands it to the handler as it does each frame.</summary>
	public static void Reply(BnMessage m, int errorCode, object returnData)
	{
		m.StartReqeust();
		Hashtable payload = new Hashtable();
		if (returnData != null)
			payload["return_data"] = returnData;
		m.RecvPayload = SydanoJson.jsonEncode(payload);
		m.OnMessageResponse(errorCode);
		typeof(SydanoCore).GetMethod("UpdateSentMessage", Private).Invoke(SydanoCore.Instance(), null);
	}

	/// <summary>The tutorial asset (Assets/Data/TutorialDataObject.asset) with the given steps.</summary>
	public static void Tutorials(params TutorialData[] steps)
	{
		TutorialDataList list = ScriptableObject.CreateInstance<TutorialDataList>();
		list._dataList.AddRange(steps);
		Resources.RegisterPrefab("Assets/Data/TutorialDataObject.asset", list);
	}

	public static Hashtable H(params object[] pairs)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i < pairs.Length; i += 2)
			table[pairs[i]] = pairs[i + 1];
		return table;
	}

	public static ArrayList A(params object[] items)
	{
		return new ArrayList(items);
	}
}

public class WorldMapTests
{
	internal static readonly string[] Managers =
	{
		"EWDataManager", "PlayerAccountManager", "PluginManager", "LootManager", "PlayerTaskManager",
		"TutorialManager", "LevelManager", "SoundManager", "IAPManager",
	};

	/// <summary>The managers, the tables, and a warrior signed in with the given level, story progress
	/// (story id -> -1 unlocked, 0 new, 1..4 rating C..S) and finished tutorials; tables, when given,
	/// registers further or other tables after these.</summary>
	internal static RoleInfo SignIn(int level, Hashtable progress, Hashtable tutorial = null, System.Action tables = null)
	{
		StoryTables();
		if (tables != null)
			tables();
		WorldKit.Begin(Managers);
		EngineHost.Step(0.02f);
		if (tutorial == null)
			tutorial = new Hashtable();
		PlayerAccountManager.Instance.accountInfo.Retrieve(WorldKit.H("current_role", "warrior", "hc", 100, "bagsize", 50));
		RoleInfo role = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
		role.Retrieve(WorldKit.H("role_info", WorldKit.H("level", level, "tutorial", tutorial),
			"mission", WorldKit.H("mission_progress", progress)));
		return role;
	}

	static Hashtable BattleStart(string questId, string scene)
	{
		return WorldKit.H(
			"quest_data", WorldKit.H("QuestID", questId, "RandomSeed", 7, "MissionConfigID", WorldKit.A(
				WorldKit.H("SceneName", scene, "TriggerGroupID", WorldKit.H("TriggerConfig", new Hashtable(), "EnemyTrigger", new Hashtable(), "EnableFollower", "0")))),
			"role_profile", WorldKit.H("player_attrs", new Hashtable()));
	}

	[Fact]
	public void ChoosingAStoryMissionStartsItOnTheServerAndLoadsTheLevel()
	{
		WorldKit.Tutorials();
		SignIn(5, WorldKit.H("story_1_1", 4, "story_1_2", 0));
		WorldKit.UIRoot(WorldKit.CurrencyBar());
		List<string> loaded = new List<string>();
		EngineHost.SceneBuilder = name => loaded.Add(name);

		UIWorldMap.Fight(LevelManager.Categorys.PlayerStory, "chapter_1", "story_1_2", "m_1_2", string.Empty, string.Empty);
		BnMessage start = WorldKit.Request("mission.battle_start");
		Assert.Equal("PlayerStory", WorldKit.Sent(start)["battle_type"]);
		Assert.Equal("story_1_2", WorldKit.Sent(start)["story_id"]);

		WorldKit.Reply(start, 0, BattleStart("m_1_2", "Level_1_2"));
		EngineHost.Step(0.02f);

		Assert.Equal(new[] { "loadingLevel" }, loaded);
		Assert.Equal("Level_1_2", PlayerTaskManager.Instance.CurrentMission.Data._sceneName);
		Assert.Equal("m_1_2", PlayerTaskManager.Instance.CurrentMission._displayData._id);
		Assert.Equal("story_1_2", LevelManager.Instance.CurrentStoryOrLikeThisId);
		Assert.Equal("chapter_1", LevelManager.Instance.CurrentChapterId);
	}
	/// <summary>Two chapters of two stories each, a daily dungeon and no events, as the data tables hold them.</summary>
	internal static void StoryTables()
	{
		WorldKit.Table("JsonData/MissionData", "{" +
			"\"m_1_1\":{\"MissionNameIDS\":\"IDS_M11\",\"IntroMenuBgPath\":\"Assets/UI/Chapters/bg_1.png\",\"RewardExp\":100,\"RewardSC\":50,\"EnergyCost\":6,\"RequestPS\":0,\"SuggestPS\":0,\"chaseloot\":[]}," +
			"\"m_1_2\":{\"MissionNameIDS\":\"IDS_M12\",\"IntroMenuBgPath\":\"Assets/UI/Chapters/bg_1.png\",\"RewardExp\":120,\"RewardSC\":60,\"EnergyCost\":6,\"RequestPS\":0,\"SuggestPS\":0,\"chaseloot\":[]}," +
			"\"m_2_1\":{\"MissionNameIDS\":\"IDS_M21\",\"IntroMenuBgPath\":\"Assets/UI/Chapters/bg_2.png\",\"RewardExp\":200,\"RewardSC\":80,\"EnergyCost\":8,\"RequestPS\":500,\"SuggestPS\":900,\"chaseloot\":[]}," +
			"\"m_2_2\":{\"MissionNameIDS\":\"IDS_M22\",\"IntroMenuBgPath\":\"Assets/UI/Chapters/bg_2.png\",\"RewardExp\":220,\"RewardSC\":90,\"EnergyCost\":8,\"RequestPS\":600,\"SuggestPS\":900,\"chaseloot\":[]}," +
			"\"m_daily_exp\":{\"MissionNameIDS\":\"IDS_DEXP\",\"IntroMenuBgPath\":\"Assets/UI/Chapters/bg_d.png\",\"RewardExp\":300,\"EnergyCost\":10,\"chaseloot\":[]}}");
		WorldKit.Table("JsonData/StoryData", "{" +
			"\"story_1_1\":{\"Chapter\":\"chapter_1\",\"Order\":1,\"MissionId\":\"m_1_1\"}," +
			"\"story_1_2\":{\"Chapter\":\"chapter_1\",\"Order\":2,\"MissionId\":\"m_1_2\",\"UnlockStory\":\"story_1_1\"}," +
			"\"story_2_1\":{\"Chapter\":\"chapter_2\",\"Order\":1,\"MissionId\":\"m_2_1\",\"UnlockStory\":\"story_1_2\"}," +
			"\"story_2_2\":{\"Chapter\":\"chapter_2\",\"Order\":2,\"MissionId\":\"m_2_2\",\"UnlockStory\":\"story_2_1\"}}");
		WorldKit.Table("JsonData/ChapterData", "{" +
			"\"chapter_2\":{\"ChapterOrder\":2,\"ChapterIDS\":\"IDS_CH2\",\"RefreshHC\":20}," +
			"\"chapter_1\":{\"ChapterOrder\":1,\"ChapterIDS\":\"IDS_CH1\",\"RefreshHC\":10}}");
		WorldKit.Table("JsonData/DailyDungeonData", "{\"daily_exp\":{\"Type\":\"Exp\",\"MissionId\":\"m_daily_exp\",\"EnableLevel\":10,\"DailyLimits\":3,\"CooldownHc\":5}}");
		WorldKit.Table("JsonData/EventData", "{}");
	}

	internal static UIWorldMap WorldMapScreen()
	{
		return WorldKit.Screen<UIWorldMap>("UIWorldMap", map =>
		{
			map._uiQuestDetial.AddComponent<TweenPosition>();
			map._questFightButtonObj.AddComponent<UIButton>();
			map._uiAiBroMenu._showAnim = WorldKit.Child<TweenPosition>(map._uiAiBroMenu.transform, "_showAnim");
			WorldKit.Child<UILabel>(map._downloadHudPrefab.transform, "msg");
			WorldKit.Child<UILabel>(WorldKit.Child<UIProgressBar>(map._downloadHudPrefab.transform, "progress").transform, "Label");
		});
	}

	[Fact]
	public void TheQuestPanelShowsTheRatingOfAPlayedStoryAndOffersAutoFightOnlyAtS()
	{
		WorldKit.Tutorials();
		SignIn(5, WorldKit.H("story_1_1", 4, "story_1_2", 1, "story_2_1", 0));
		Texture2D[] ranks = new Texture2D[4];
		string[] names = { "a", "b", "c", "d" };
		for (int i = 0; i < 4; i++)
		{
			ranks[i] = new Texture2D(2, 2);
			Resources.RegisterPrefab("Assets/UI/Simple/rank_" + names[i] + ".png", ranks[i]);
		}
		UIWorldMap map = WorldMapScreen();
		WorldKit.UIRoot(WorldKit.CurrencyBar(), map);

		map.OpenQuestDetailMenu(LevelManager.Categorys.PlayerStory, "chapter_1", "story_1_1", "m_1_1");
		Assert.Same(ranks[0], map._rankTexture.mainTexture);
		Assert.True(map._autoFightButtonObj.activeSelf);
		Assert.Equal("6", map._questNextEnergyLabel.text);

		map.OpenQuestDetailMenu(LevelManager.Categorys.PlayerStory, "chapter_1", "story_1_2", "m_1_2");
		Assert.Same(ranks[3], map._rankTexture.mainTexture);
		Assert.False(map._autoFightButtonObj.activeSelf);

		map.OpenQuestDetailMenu(LevelManager.Categorys.PlayerStory, "chapter_2", "story_2_1", "m_2_1");
		Assert.False(map._rankTexture.gameObject.activeSelf);
		Assert.False(map._autoFightButtonObj.activeSelf);
		Assert.Equal(Color.red, map._requestedGsLabel.color);
		Assert.Equal(LevelManager.Categorys.PlayerStory, LevelManager.Instance.CurrentGameCategorys);
	}

	[Fact]
	public void AMissionTheServerRefusesShowsTheErrorAndLoadsNothing()
	{
		WorldKit.Tutorials();
		SignIn(5, WorldKit.H("story_1_1", 0));
		WorldKit.UIRoot(WorldKit.CurrencyBar());
		List<string> loaded = new List<string>();
		EngineHost.SceneBuilder = name => loaded.Add(name);

		UIWorldMap.Fight(LevelManager.Categorys.PlayerStory, "chapter_1", "story_1_1", "m_1_1", string.Empty, string.Empty);
		WorldKit.Reply(WorldKit.Request("mission.battle_start"), 1203, null);
		EngineHost.Step(0.02f);

		Assert.Empty(loaded);
		Assert.Single(WorldKit.Boxes());
		Assert.Equal(string.Empty, LevelManager.Instance.CurrentStoryOrLikeThisId);
	}
}

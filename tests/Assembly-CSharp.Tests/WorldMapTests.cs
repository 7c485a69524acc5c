using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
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
		T screen = Host.Scenes.Screen<T>(name, null, extra);
		EngineHost.EndBuild();
		return screen;
	}

	/// <summary>A prefab registered under the path, its serialized references filled as Screen fills them (the host's).</summary>
	public static T Prefab<T>(string path, System.Action<T> extra = null) where T : MonoBehaviour
	{
		return Host.Scenes.Prefab(path, extra);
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

/// <summary>
/// The world map's story missions: a story chosen on the map starts on the edge stand-in, which spends
/// its energy and sends the level; a story still locked is refused; a story rated S fights itself
/// (auto fight) for its rewards and loot; the bonus mission of a chapter is bought with HC. The quest
/// panel's rating and auto fight button follow the role's story progress.
/// </summary>
public class WorldMapTests : System.IDisposable
{
	public void Dispose()
	{
		BattleKit.End();
	}

	internal static readonly string[] Managers =
	{
		"EWDataManager", "PlayerAccountManager", "PluginManager", "LootManager", "PlayerTaskManager",
		"TutorialManager", "LevelManager", "SoundManager", "IAPManager",
	};

	/// <summary>The managers and a warrior signed in with the given level, story progress (story id ->
	/// -1 unlocked, 0 new, 1..4 rating C..S) and finished tutorials, without servers.</summary>
	internal static RoleInfo SignIn(int level, Hashtable progress, Hashtable tutorial = null)
	{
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

	/// <summary>The world map screen (and its prefabs) as the host builds it.</summary>
	internal static UIWorldMap WorldMapScreen()
	{
		EngineHost.BeginBuild();
		UIWorldMap map = Host.Scenes.BuildWorldMap(null);
		EngineHost.EndBuild();
		return map;
	}

	[Fact]
	public void TheQuestPanelShowsTheRatingOfAPlayedStoryAndOffersAutoFightOnlyAtS()
	{
		using (ServerWorld world = BattleKit.Play(5, "{\"chapter_1_1\":4,\"chapter_1_5\":1,\"chapter_2_1\":0}", null))
		{
			UIWorldMap map = UIManager.Instance._uiNodeRoot.Find("UIWorldMap").GetComponent<UIWorldMap>();

			// the stamps A to D of the ratings S to C
			map.OpenQuestDetailMenu(LevelManager.Categorys.PlayerStory, "chapter_1", "chapter_1_1", "m_1_1");
			Assert.Same(Resources.Load(map._ratingTextures[0]), map._rankTexture.mainTexture);
			Assert.True(map._autoFightButtonObj.activeSelf);
			Assert.Equal("6", map._questNextEnergyLabel.text);

			map.OpenQuestDetailMenu(LevelManager.Categorys.PlayerStory, "chapter_1", "chapter_1_5", "m_1_2");
			Assert.Same(Resources.Load(map._ratingTextures[3]), map._rankTexture.mainTexture);
			Assert.False(map._autoFightButtonObj.activeSelf);

			map.OpenQuestDetailMenu(LevelManager.Categorys.PlayerStory, "chapter_2", "chapter_2_1", "m_2_1");
			Assert.False(map._rankTexture.gameObject.activeSelf);
			Assert.False(map._autoFightButtonObj.activeSelf);
			Assert.Equal(Color.red, map._requestedGsLabel.color);
			Assert.Equal(LevelManager.Categorys.PlayerStory, LevelManager.Instance.CurrentGameCategorys);
		}
	}

	[Fact]
	public void ChoosingAStoryStartsItOnTheServerWhichSpendsItsEnergyAndTheLevelLoads()
	{
		using (ServerWorld world = BattleKit.Play(5, "{\"chapter_1_1\":0}", null))
		{
			UIWorldMap.Fight(LevelManager.Categorys.PlayerStory, "chapter_1", "chapter_1_1", "m_1_1", string.Empty, string.Empty);
			BattleKit.Until(() => LoginWorld.LoadedScenes.Contains("loadingLevel"), "the level");

			Assert.Equal("Level_1_1", PlayerTaskManager.Instance.CurrentMission.Data._sceneName);
			Assert.Equal("chapter_1_1", LevelManager.Instance.CurrentStoryOrLikeThisId);
			// 30 stamina less the story's EnergyCost, on both sides
			Assert.Equal(24, PlayerAccountManager.Instance.accountInfo.curRoleInfo.stamina.curCount);
			Assert.Equal(24, (long)world.Role()["energy"]["_stamina"]);
		}
	}

	[Fact]
	public void AStoryStillLockedIsRefusedWithTheErrorAndNothingLoads()
	{
		using (ServerWorld world = BattleKit.Play(5, "{\"chapter_1_1\":0}", null))
		{
			UIWorldMap.Fight(LevelManager.Categorys.PlayerStory, "chapter_1", "chapter_1_5", "m_1_2", string.Empty, string.Empty);
			BattleKit.Until(() => LoginWorld.OpenBox() != null, "the error");

			Assert.DoesNotContain("loadingLevel", LoginWorld.LoadedScenes);
			Assert.Equal(string.Empty, LevelManager.Instance.CurrentStoryOrLikeThisId);
			Assert.Equal(30, PlayerAccountManager.Instance.accountInfo.curRoleInfo.stamina.curCount);
		}
	}

	[Fact]
	public void AutoFightOfAStoryRatedSGivesItsRewardsAndLootAtOnce()
	{
		UIWorldMap map = null;
		using (ServerWorld world = BattleKit.Play(5, "{\"chapter_1_1\":4,\"chapter_1_5\":0}", () => new UINodeDelegate[] { map = WorldMapOpenTests.MapScreen() }))
		{
			// auto combat is a perk of VIP 2
			world.Player["game_info"]["vip"] = 2;
			PlayerAccountManager.Instance.TryRetrieveAccountRoleData(world.Send(new Hashtable { { "messageType", "account.get_user_info" } }).GetRecvReturnData());
			world.SignInAs(EW_CONST.ROLETYPE.WARRIOR);
			UIManager.Instance.OpenUINode("UIWorldMap");
			map.OpenQuestDetailMenu(LevelManager.Categorys.PlayerStory, "chapter_1", "chapter_1_1", "m_1_1");

			map.SendMessage("Message_auto_fight_button");
			BattleKit.Until(() => map._autoFightMenu.activeSelf, "the auto fight's result");

			RoleInfo role = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
			Assert.Equal(24, role.stamina.curCount);
			Assert.Equal(100, role.exp);
			Assert.Equal(2050, role.sc);
			// the mission's loot for every class: one gem, in a new slot of the inventory
			Assert.Equal(new[] { "gem_red" }, role.inventoryDict.Values.Select(i => i.ItemID).ToArray());
			Assert.Single(map._autoFightLootsGrid.transform.Cast<Transform>());
			Assert.Equal(100, (long)world.Role()["role_info"]["exp"]);
		}
	}

	[Fact]
	public void TheBonusMissionOfAChapterIsBoughtWithHcAndShowsOnTheChapterUntilItEnds()
	{
		UIWorldMap map = null;
		using (ServerWorld world = BattleKit.Play(12, "{\"chapter_1_1\":4,\"chapter_1_5\":2}", () => new UINodeDelegate[] { map = WorldMapOpenTests.MapScreen() }))
		{
			// past the tutorial that shows the first bonus mission for free
			world.Change(role => role["role_info"]["tutorial"] = new JsonObject { ["RareMission"] = true });
			UIManager.Instance.OpenUINode("UIWorldMap");
			UIWorldMapItem chapter = map._uiQuestGrid.GetComponentInChildren<UIWorldMapItem>();
			Assert.False(chapter.IsEnableRandomMission);

			long hc = PlayerAccountManager.Instance.accountInfo.HCCount;
			map.SendMessage("Message_refresh_button");
			BattleKit.Until(() => chapter.IsEnableRandomMission, "the bonus mission");

			// the chapter's RefreshHC, and one of its stories' missions offered
			Assert.Equal(hc - 10, PlayerAccountManager.Instance.accountInfo.HCCount);
			Assert.Equal(hc - 10, (long)world.Player["game_info"]["hc"]);
			JsonArray offered = (JsonArray)world.Role()["mission"]["random_story"]["chapter_1"];
			Assert.Contains((string)offered[0], new[] { "m_1_1", "m_1_2", "m_1_3", "m_1_4" });
		}
	}
}

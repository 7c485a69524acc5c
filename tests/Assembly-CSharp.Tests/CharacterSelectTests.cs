using System;
using StandInServer;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// Character selection: the selectChar scene (SelectChar) opens the class choice (UISelectChar) for an
// account without a current role, or the continue screen (UIContinueChar) after the role's info; the
// chosen role's info comes from the edge server (made there for a class the account has not played),
// then loadinglevel (LoadingLevel) loads the town. Naming the character is the town's rename panel's
// (UIChangeNickName), which the NickName tutorial opens. The servers are the stand-ins of stubs/Server.
public class CharacterSelectTests : IDisposable
{
	public void Dispose()
	{
		LoginWorld.Clean();
		// The next test starts from a network client that never connected, as a fresh start has.
		typeof(SydanoCore).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
	}

	static T Child<T>(Transform parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	static Transform Node(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go.transform;
	}

	static readonly string[] Classes = { "warrior", "assassin", "mage", "paladin" };

	/// <summary>The class choice screen as its prefab holds it: a toggle per class (one group) that sends
	/// its name to the screen when it changes, a level label per class, the title and the details.</summary>
	static void AddSelectChar(Transform nodes)
	{
		UISelectChar screen = Child<UISelectChar>(nodes, "SelectChar");
		screen._classToggles = new UIToggle[4];
		screen._playerLevelLabels = new UILabel[4];
		for (int i = 0; i < 4; i++)
		{
			UIToggle toggle = Child<UIToggle>(screen.transform, Classes[i]);
			toggle.group = 1;
			toggle.onChange.Add(new EventDelegate(screen, "Message") { parameters = new[] { new EventDelegate.Parameter(toggle.gameObject, null) } });
			screen._classToggles[i] = toggle;
			screen._playerLevelLabels[i] = Child<UILabel>(toggle.transform, "Level");
		}
		screen._classTitle = Child<UILabel>(screen.transform, "Title");
		screen._classDetail = Child<UILabel>(screen.transform, "Detail");
		Child<UIButton>(screen.transform, "next button");
	}

	static void AddContinueChar(Transform nodes)
	{
		UIContinueChar screen = Child<UIContinueChar>(nodes, "ContinueChar");
		screen._classTitleLabel = Child<UILabel>(screen.transform, "Class");
		screen._playerNameLabel = Child<UILabel>(screen.transform, "Name");
		screen._guildNameLabel = Child<UILabel>(screen.transform, "Guild");
		screen._vipIconSprite = Child<UISprite>(screen.transform, "VipIcon");
		screen._vipLabel = Child<UILabel>(screen.transform, "Vip");
		screen._levelLabel = Child<UILabel>(screen.transform, "Level");
		screen._xpProgressBar = Child<UIProgressBar>(screen.transform, "Xp");
		screen._gsLabel = Child<UILabel>(screen.transform, "Gs");
		UILabel server = Child<UILabel>(Node(screen.transform, "ServerTip"), "Label");
		Child<UISprite>(server.transform, "ServerStatus");
		Child<UIButton>(screen.transform, "select hero");
		Child<UIButton>(screen.transform, "next button");
	}

	/// <summary>The selectChar scene: the 3d stage that shows the chosen class (a model per class) and SelectChar.</summary>
	static void BuildSelectChar()
	{
		GameObject camera = EngineHost.CreatePrefab("CameraController");
		Transform focus = Node(camera.transform, "Focus");
		CameraController controller = camera.AddComponent<CameraController>();
		controller._focusPoint = focus;
		controller._cameraSpeedCurve = AnimationCurve.Linear(0f, 0f, 100f, 100f);
		controller._targetSpeedCurve = AnimationCurve.Linear(0f, 0f, 100f, 100f);
		controller._coreCamera = Child<Camera>(focus, "Camera");
		Resources.RegisterPrefab("Assets/Camera/CameraController.prefab", camera);

		Player3dStage stage = new GameObject("Player3dStage").AddComponent<Player3dStage>();
		stage._targetTrans = Node(stage.transform, "Target");
		Transform parent = stage.transform;
		foreach (string name in new[] { "level_root", "env_root", "particle_effects" })
			parent = Node(parent, name);
		stage._cameraBackground = Child<CameraBackground>(stage.transform, "Background");
		stage._cameraBackground._battleEndCamera = stage._cameraBackground.gameObject.AddComponent<EW2Camera>();
		stage._player3dModelsPath = Classes.Select(c => "Assets/Characters/" + c + "_preview.prefab").ToArray();
		stage._player3dRotationY = new float[] { 180f, 170f, 160f, 150f };
		foreach (string path in stage._player3dModelsPath)
		{
			GameObject model = EngineHost.CreatePrefab(path);
			model.AddComponent<Animator>();
			Resources.RegisterPrefab(path, model);
		}
		new GameObject("SelectChar").AddComponent<SelectChar>();
	}

	static void Tables()
	{
		WorldMapTests.StoryTables();
		GameTables.Set("JsonData/PlayerLevelAttributesData", "{\"1\":{\"xp\":500},\"2\":{\"xp\":1000},\"3\":{\"xp\":2000}}");
		GameTables.Energies();
		foreach (string table in new[] { "GachaGuaranteeData", "GachaGroupData", "GachaItemData", "ConstellationData" })
			WorldKit.Table("JsonData/" + table, "{}");
		WorldKit.Tutorials();
		Resources.RegisterPrefab("Assets/UI/UINodes/LoadingPref.prefab", EngineHost.CreatePrefab("LoadingPref"));
		Resources.RegisterPrefab("Assets/Town/town_config.asset", ScriptableObject.CreateInstance<TownConfig>());
	}

	/// <summary>The managers of GlobalManager that a role's info reaches (call while the scene is built).</summary>
	internal static void Managers()
	{
		GameObject managers = GameObject.Find("GlobalManager");
		foreach (string name in new[] { "EWDataManager", "LevelManager", "TutorialManager", "PlayerTaskManager", "GachaManager", "TownManager", "ConstellationManager" })
			managers.AddComponent(name);
	}

	/// <summary>A start on this device that goes in as a guest from the login screen, with the character scenes built.</summary>
	static void SignIn(StandIns servers)
	{
		LoginWorld.Reset(servers.Login.Port);
		LoginWorld.AddServer("s1", "normal");
		Tables();
		GameTables.Serve(servers);
		LoginWorld.Build(nodes =>
		{
			LoginWorld.AddLoginMain(nodes);
			AddSelectChar(nodes);
			AddContinueChar(nodes);
			Managers();
		});
		LoginWorld.BuildScene = name =>
		{
			if (name == "selectChar")
			{
				BuildSelectChar();
				MessageBoxCamera boxCamera = new GameObject("MessageBoxCamera").AddComponent<MessageBoxCamera>();
				boxCamera._uiCamera = boxCamera.gameObject.AddComponent<Camera>();
			}
			else if (name == "loadinglevel")
				new GameObject("LoadingLevel").AddComponent<LoadingLevel>();
		};
		UILogin ui = LoginWorld.OpenLogin();
		ui.SendMessage("Message_PlayAsGuest");
		LoginWorld.OpenBox().OnClickCancel();
	}

	static T Screen<T>(string name) where T : Component
	{
		return UIManager.Instance._uiNodeRoot.Find(name).GetComponent<T>();
	}

	/// <summary>The role named in the header of each account.get_role_info that the edge server got since the last call.</summary>
	static List<string> RoleRequests(StandIns servers)
	{
		List<string> roles = new List<string>();
		EdgeRequest r;
		while (servers.Edge.Received.TryDequeue(out r))
		{
			Hashtable sent = SydanoJson.jsonDecode(r.Payload) as Hashtable;
			if (r.Type == "bnre" && (string)sent["messageType"] == "account.get_role_info")
				roles.Add((string)sent["role_id"]);
		}
		return roles;
	}

	/// <summary>Steps until the screen is open, then one frame more (its widgets start).</summary>
	static bool Opened(string screen)
	{
		bool open = LoginWorld.StepUntil(() => UIManager.Instance._uiNodeRoot.Find(screen).gameObject.activeSelf);
		EngineHost.Step(0.033f);
		return open;
	}

	static bool InTown()
	{
		return LoginWorld.StepUntil(() => LoginWorld.LoadedScenes.Contains("Town_Castle"));
	}

	/// <summary>The roles of the device's player on the game server, as the edge stand-in keeps them.</summary>
	static string[] Roles(StandIns servers)
	{
		return ((JsonObject)servers.Data.Players("s1").Single()["roles"]).Select(r => r.Key).ToArray();
	}

	[Fact]
	public void ANewPlayerChoosesAClassWhichTheServerMakesAndEntersTheTown()
	{
		using (StandIns servers = new StandIns(GameServer.DefaultContentRoot, null, 0, null))
		{
			servers.Trust();
			SignIn(servers);
			Assert.True(Opened("SelectChar"));
			UISelectChar screen = Screen<UISelectChar>("SelectChar");
			Assert.True(screen._classToggles[0].value);

			screen._classToggles[1].SendMessage("OnClick");
			screen.Message(screen.transform.Find("next button").gameObject);

			Assert.True(InTown());
			Assert.Equal(new[] { "loadinglevel", "Town_Castle" }, LoginWorld.LoadedScenes.Skip(1).ToArray());
			Assert.Equal(new[] { "assassin" }, RoleRequests(servers).ToArray());
			Assert.Equal(new[] { "assassin" }, Roles(servers));
			RoleInfo role = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
			Assert.True(role.isPlayed);
			Assert.Equal(1, role.level);
			Assert.Equal(30, role.stamina.maxCount);
			Assert.True(EngineHost.ExceptionCount == 0, "" + EngineHost.LastException);
		}
	}

	[Fact]
	public void AReturningPlayerContinuesWithTheCurrentRoleOrPicksAnotherThatStartsPreselectedOnTheCurrent()
	{
		Tables();
		using (ServerWorld world = new ServerWorld(EW_CONST.ROLETYPE.WARRIOR, nodes => Managers()))
		{
			// An earlier start: a warrior, then an assassin with 1250 XP (level 2 and 750 of its 1000), named knight01.
			GameTables.Serve(world.Servers);
			world.SignInAs(EW_CONST.ROLETYPE.ASSASSIN);
			world.Send(CGSGenerator.TestExp(1250));
			world.Send(CGSGenerator.ChangeNickname("knight01"));
			RoleRequests(world.Servers);

			SignIn(world.Servers);
			Assert.True(Opened("ContinueChar"));
			UIContinueChar cont = Screen<UIContinueChar>("ContinueChar");
			Assert.Equal("knight01", cont._playerNameLabel.text);
			Assert.Equal("IDS_ASSASSIN", cont._classTitleLabel.text);
			Assert.Equal(2, PlayerAccountManager.Instance.accountInfo.curRoleInfo.level);
			Assert.Equal(0.75f, cont._xpProgressBar.value);
			Assert.Equal("0", cont._gsLabel.text);
			Assert.Equal(new[] { "assassin" }, RoleRequests(world.Servers).ToArray());

			cont.Message(cont.transform.Find("select hero").gameObject);
			Assert.True(Opened("SelectChar"));
			UISelectChar screen = Screen<UISelectChar>("SelectChar");
			Assert.True(screen._classToggles[1].value);
			Assert.False(screen._classToggles[0].value);
			Assert.Equal(new[] { "IDS_LV", "IDS_LV", "IDS_NEW_MC", "IDS_NEW_MC" }, screen._playerLevelLabels.Select(l => l.text).ToArray());

			// A role played before goes on to the town as well, when chosen from the continue screen.
			screen._classToggles[0].SendMessage("OnClick");
			screen.Message(screen.transform.Find("next button").gameObject);
			Assert.True(InTown());
			Assert.Equal(new[] { "warrior" }, RoleRequests(world.Servers).ToArray());
			Assert.Equal(new[] { "warrior", "assassin" }, Roles(world.Servers));
			Assert.True(EngineHost.ExceptionCount == 0, "" + EngineHost.LastException);
		}
	}

	/// <summary>The rename panel as the town HUD holds it, opened, for a warrior signed in to the stand-ins;
	/// the player data table as given (to both sides) and a bad-word list.</summary>
	static UIChangeNickName NicknamePanel(ServerWorld world, string playerBasicData)
	{
		GameTables.Set("JsonData/PlayerBasicData", playerBasicData);
		GameTables.Serve(world.Servers);
		WorldKit.Table("Assets/Data/WordChecker/BadWords.txt", "ass,damn");
		WorldKit.Table("Assets/Data/WordChecker/BadCharactors.txt", "");

		EngineHost.BeginBuild();
		GameObject go = new GameObject("ChangeNickName");
		Transform frame = Node(go.transform, "Frame");
		Child<UILabel>(frame, "CharacterCountLabel");
		UIInput input = Child<UIInput>(frame, "Input");
		input.label = Child<UILabel>(input.transform, "Label");
		Child<UILabel>(Child<UISprite>(input.transform, "ErrorSprite").transform, "ErrorHintLabel");
		Child<TweenAlpha>(go.transform, "Hint");
		UIChangeNickName panel = go.AddComponent<UIChangeNickName>();
		EngineHost.EndBuild();
		panel.Open(null);
		return panel;
	}

	static void Rename(UIChangeNickName panel, string name)
	{
		panel.transform.Find("Frame/Input").GetComponent<UIInput>().value = name;
		panel.OKButtonClicked();
	}

	/// <summary>The names of the account.change_nickname requests that reached the edge stand-in.</summary>
	static string[] Renames(ServerWorld world)
	{
		return world.Servers.Edge.Received.Select(r => SydanoJson.jsonDecode(r.Payload) as Hashtable)
			.Where(p => p != null && (string)p["messageType"] == "account.change_nickname").Select(p => (string)p["nickname"]).ToArray();
	}

	[Fact]
	public void ANameOutsideTheRulesIsRefusedOnTheSpotAndAMissingMinimumFallsBackToSixNotTheMaximum()
	{
		Tables();
		using (ServerWorld world = new ServerWorld(EW_CONST.ROLETYPE.WARRIOR, nodes => Managers()))
		{
			UIChangeNickName panel = NicknamePanel(world, "{\"name_max_length\":{\"Value\":12}}");

			foreach (string bad in new[] { "abc", "Ass123", "knight_01", "knight0123456" })
				Rename(panel, bad);
			Assert.Equal(4, WorldKit.Boxes().Count);

			// "ass" inside a word is no bad word; ten letters are within the table's twelve.
			Rename(panel, " Classic123 ");
			Assert.True(ServerWorld.StepUntil(() => PlayerAccountManager.Instance.accountInfo.nickName == "Classic123"));
			Assert.Equal(new[] { "Classic123" }, Renames(world));
			Assert.Equal(4, WorldKit.Boxes().Count);
		}
	}

	[Fact]
	public void ANameAnotherPlayerHasIsRefusedUnderTheNameAndAFreeOneRenamesTheAccount()
	{
		Tables();
		using (ServerWorld world = new ServerWorld(EW_CONST.ROLETYPE.WARRIOR, nodes => Managers()))
		{
			UIChangeNickName panel = NicknamePanel(world, "{\"name_min_length\":{\"Value\":6},\"name_max_length\":{\"Value\":12}}");
			GameObject error = panel.transform.Find("Frame/Input/ErrorSprite").gameObject;
			world.Send(CGSGenerator.TestAddFriend("1"));
			string taken = (string)world.Servers.Data.Players(ServerWorld.ServerName).Last()["game_info"]["nickname"];
			string before = PlayerAccountManager.Instance.accountInfo.nickName;

			// names are told apart in any case
			Rename(panel, taken.ToUpperInvariant());
			Assert.True(ServerWorld.StepUntil(() => error.activeSelf));
			Assert.Equal("IDS_CGS_ERROR_" + EdgeGame.NameTaken, error.GetComponentInChildren<UILabel>().text);
			Assert.Equal(before, PlayerAccountManager.Instance.accountInfo.nickName);

			Rename(panel, "Paladin8");
			Assert.True(ServerWorld.StepUntil(() => PlayerAccountManager.Instance.accountInfo.nickName == "Paladin8"));
			Assert.False(error.activeSelf);
			Assert.True(panel.transform.Find("Hint").gameObject.activeSelf);
			Assert.False(panel.transform.Find("Frame").gameObject.activeSelf);
		}
	}
}

using System;
using StandInServer;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Character selection: the selectChar scene (SelectChar) opens the class choice (UISelectChar) for an
// account without a current role, or the continue screen (UIContinueChar) after the role's info; the
// chosen role's info comes from the edge server, then loadinglevel (LoadingLevel) loads the town.
public class CharacterSelectTests : IDisposable
{
	public void Dispose()
	{
		LoginWorld.Clean();
		// The next test starts from a network client that never connected, as a fresh start has.
		typeof(SydanoCore).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
	}

	/// <summary>
	/// The edge server of one account: its roles (role -> level) and its current role. Asking for a role's
	/// info (the role named in the message header) makes it when the account has none of that class.
	/// </summary>
	sealed class Account
	{
		public readonly Dictionary<string, int> Roles = new Dictionary<string, int>();
		public string Current;
		public int RefuseRolesWith;

		public EdgeReply Edge(EdgeRequest request)
		{
			Hashtable payload = (Hashtable)SydanoJson.jsonDecode(request.Payload);
			switch (request.Type)
			{
				case "ssre":
					return new EdgeReply { Type = "ssrp", Payload = SydanoJson.jsonEncode(new Hashtable { { "return_data", new Hashtable { { "sname", payload["sname"] } } } }) };
				case "hbre":
					return new EdgeReply { Type = "hbrp", Payload = "{}" };
			}
			Hashtable data = new Hashtable();
			switch ((string)payload["messageType"])
			{
				case "account.get_user_info":
					Hashtable info = new Hashtable { { "nickname", "knight01" }, { "hc", 30 }, { "roles", new ArrayList(Roles.Keys.ToArray()) } };
					info["roles_info"] = new ArrayList(Roles.Select(r => new Hashtable { { "role_id", r.Key }, { "level", r.Value } }).ToArray());
					if (Current != null)
						info["current_role"] = Current;
					data["user_profile"] = new Hashtable { { "game_info", info } };
					break;
				case "account.get_role_info":
					string role = (string)payload["role_id"];
					if (RefuseRolesWith != 0)
						return new EdgeReply { Type = "bnrp", Status = RefuseRolesWith, Payload = "{}" };
					if (!Roles.ContainsKey(role))
						Roles[role] = 1;
					Current = role;
					data["role_profile"] = new Hashtable { { "role_info", new Hashtable { { "level", Roles[role] }, { "exp", 250 }, { "ps", 100 * Roles[role] } } } };
					break;
				case "town.enter_town":
					return new EdgeReply { Type = "bnrp", Payload = SydanoJson.jsonEncode(new Hashtable { { "return_data", new ArrayList() } }) };
				default:
					return new EdgeReply { Type = "bnrp", Status = 5000, Payload = "{}" };
			}
			return new EdgeReply { Type = "bnrp", Payload = SydanoJson.jsonEncode(new Hashtable { { "return_data", data } }), Compress = true };
		}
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
		WorldKit.Table("JsonData/PlayerLevelAttributesData", "{\"1\":{\"xp\":500},\"12\":{\"xp\":1000}}");
		foreach (string table in new[] { "GachaGuaranteeData", "GachaGroupData", "GachaItemData" })
			WorldKit.Table("JsonData/" + table, "{}");
		WorldKit.Tutorials();
		Resources.RegisterPrefab("Assets/UI/UINodes/LoadingPref.prefab", EngineHost.CreatePrefab("LoadingPref"));
		Resources.RegisterPrefab("Assets/Town/town_config.asset", ScriptableObject.CreateInstance<TownConfig>());
	}

	static void SignIn(EdgeStandIn edge, LoginStandIn login)
	{
		edge.Trust();
		LoginWorld.Reset(login.Port);
		LoginWorld.AddServer("s1", "normal");
		Tables();
		LoginWorld.Build(nodes =>
		{
			LoginWorld.AddLoginMain(nodes);
			AddSelectChar(nodes);
			AddContinueChar(nodes);
		});
		GameObject managers = GameObject.Find("GlobalManager");
		EngineHost.BeginBuild();
		foreach (string name in new[] { "EWDataManager", "LevelManager", "TutorialManager", "PlayerTaskManager", "GachaManager", "TownManager" })
			managers.AddComponent(name);
		EngineHost.EndBuild();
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
		ui.SendMessage("Message_Account");
		ui.transform.Find("LoginSignUpContainer/SignUpOrLogin/Tab/LoginContent/Account").GetComponent<UIInput>().value = "knight01";
		ui.transform.Find("LoginSignUpContainer/SignUpOrLogin/Tab/LoginContent/Password").GetComponent<UIInput>().value = "secret";
		ui.SendMessage("Message_EmailSignIn");
	}

	static LoginStandIn Login(EdgeStandIn edge)
	{
		return new LoginStandIn(r => Tuple.Create(200, LoginWorld.LoginReply("tok", "sess", "email", new[] { "s1" }, edge.Port)));
	}

	static T Screen<T>(string name) where T : Component
	{
		return UIManager.Instance._uiNodeRoot.Find(name).GetComponent<T>();
	}

	/// <summary>The role named in the header of each account.get_role_info the edge server got.</summary>
	static List<string> RoleRequests(EdgeStandIn edge)
	{
		List<string> roles = new List<string>();
		EdgeRequest r;
		while (edge.Received.TryDequeue(out r))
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

	[Fact]
	public void ANewPlayerChoosesAClassWhichTheServerMakesAndEntersTheTown()
	{
		Account account = new Account();
		using (EdgeStandIn edge = new EdgeStandIn(account.Edge))
		using (LoginStandIn login = Login(edge))
		{
			SignIn(edge, login);
			Assert.True(Opened("SelectChar"));
			UISelectChar screen = Screen<UISelectChar>("SelectChar");
			Assert.True(screen._classToggles[0].value);

			screen._classToggles[1].SendMessage("OnClick");
			screen.Message(screen.transform.Find("next button").gameObject);

			Assert.True(InTown());
			Assert.Equal(new[] { "loadinglevel", "Town_Castle" }, LoginWorld.LoadedScenes.Skip(1).ToArray());
			Assert.Equal(new[] { "assassin" }, RoleRequests(edge).ToArray());
			Assert.Equal(new[] { "assassin" }, account.Roles.Keys.ToArray());
			Assert.True(PlayerAccountManager.Instance.accountInfo.curRoleInfo.isPlayed);
			Assert.Equal(0, EngineHost.ExceptionCount);
		}
	}

	[Fact]
	public void AReturningPlayerContinuesWithTheCurrentRoleOrPicksAnotherThatStartsPreselectedOnTheCurrent()
	{
		Account account = new Account { Current = "assassin" };
		account.Roles["warrior"] = 3;
		account.Roles["assassin"] = 12;
		using (EdgeStandIn edge = new EdgeStandIn(account.Edge))
		using (LoginStandIn login = Login(edge))
		{
			SignIn(edge, login);
			Assert.True(Opened("ContinueChar"));
			UIContinueChar cont = Screen<UIContinueChar>("ContinueChar");
			Assert.Equal("knight01", cont._playerNameLabel.text);
			Assert.Equal("IDS_ASSASSIN", cont._classTitleLabel.text);
			Assert.Equal("1200", cont._gsLabel.text);
			Assert.Equal(0.25f, cont._xpProgressBar.value);
			Assert.Equal(new[] { "assassin" }, RoleRequests(edge).ToArray());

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
			Assert.Equal(new[] { "warrior" }, RoleRequests(edge).ToArray());
			Assert.Equal(2, account.Roles.Count);
			Assert.Equal(0, EngineHost.ExceptionCount);
		}
	}

	[Fact]
	public void ARefusedRoleShowsTheServersErrorAndItsRetryAsksAgain()
	{
		Account account = new Account { RefuseRolesWith = 1105 };
		using (EdgeStandIn edge = new EdgeStandIn(account.Edge))
		using (LoginStandIn login = Login(edge))
		{
			SignIn(edge, login);
			Assert.True(Opened("SelectChar"));
			UISelectChar screen = Screen<UISelectChar>("SelectChar");
			screen.Message(screen.transform.Find("next button").gameObject);

			Assert.True(LoginWorld.StepUntil(() => LoginWorld.OpenBox() != null));
			Assert.Equal(CGSErrorCodeManager.GetString(1105), LoginWorld.OpenBox()._text.text);
			Assert.Empty(account.Roles);
			Assert.DoesNotContain("loadinglevel", LoginWorld.LoadedScenes);

			account.RefuseRolesWith = 0;
			LoginWorld.OpenBox().OnClickOK();
			Assert.True(InTown());
			Assert.Equal(new[] { "warrior", "warrior" }, RoleRequests(edge).ToArray());
			Assert.Equal(new[] { "warrior" }, account.Roles.Keys.ToArray());
		}
	}

	/// <summary>The rename panel as the town HUD holds it, opened, for an account named knight01; the player
	/// data table as given and a bad-word list.</summary>
	static UIChangeNickName NicknamePanel(string playerBasicData)
	{
		WorldKit.Table("JsonData/PlayerBasicData", playerBasicData);
		WorldKit.Table("Assets/Data/WordChecker/BadWords.txt", "ass,damn");
		WorldKit.Table("Assets/Data/WordChecker/BadCharactors.txt", "");
		WorldKit.Begin("EWDataManager", "PlayerAccountManager", "PluginManager", "IAPManager");
		EngineHost.Step(0.02f);
		PlayerAccountManager.Instance.accountInfo.Retrieve(WorldKit.H("nickname", "knight01"));
		WorldKit.UIRoot();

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

	[Fact]
	public void ANameOutsideTheRulesIsRefusedOnTheSpotAndAMissingMinimumFallsBackToSixNotTheMaximum()
	{
		UIChangeNickName panel = NicknamePanel("{\"name_max_length\":{\"Value\":12}}");

		foreach (string bad in new[] { "abc", "Ass123", "knight_01", "knight0123456" })
			Rename(panel, bad);
		Assert.Equal(4, WorldKit.Boxes().Count);
		Assert.Equal(0, WorldKit.Queued("account.change_nickname"));

		// "ass" inside a word is no bad word; ten letters are within the table's twelve.
		Rename(panel, " Classic123 ");
		Assert.Equal("Classic123", WorldKit.Sent(WorldKit.Request("account.change_nickname"))["nickname"]);
		Assert.Equal(4, WorldKit.Boxes().Count);
	}

	[Fact]
	public void ARenameTheServerRefusesShowsItsErrorUnderTheNameAndAnAcceptedOneRenamesTheAccount()
	{
		UIChangeNickName panel = NicknamePanel("{\"name_min_length\":{\"Value\":6},\"name_max_length\":{\"Value\":12}}");
		GameObject error = panel.transform.Find("Frame/Input/ErrorSprite").gameObject;

		Rename(panel, "Paladin7");
		WorldKit.Reply(WorldKit.Request("account.change_nickname"), 1105, null);
		Assert.True(error.activeSelf);
		Assert.Equal("IDS_CGS_ERROR_1105", error.GetComponentInChildren<UILabel>().text);
		Assert.Equal("knight01", PlayerAccountManager.Instance.accountInfo.nickName);

		Rename(panel, "Paladin8");
		WorldKit.Reply(WorldKit.Request("account.change_nickname"), 0, WorldKit.H("account", WorldKit.H("nickname", "Paladin8")));
		Assert.False(error.activeSelf);
		Assert.True(panel.transform.Find("Hint").gameObject.activeSelf);
		Assert.False(panel.transform.Find("Frame").gameObject.activeSelf);
		Assert.Equal("Paladin8", PlayerAccountManager.Instance.accountInfo.nickName);
	}
}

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

	/// <summary>The account signs in by e-mail on the login screen: the selectChar scene follows.</summary>
	static void SignIn(EdgeStandIn edge, LoginStandIn login)
	{
		edge.Trust();
		LoginWorld.Reset(login.Port);
		LoginWorld.AddServer("s1", "normal");
		LoginWorld.Build();
		UILogin ui = LoginWorld.OpenLogin();
		LoginWorld.Tap(ui, "ButtonGroup/Account");
		ui.transform.Find("LoginSignUpContainer/SignUpOrLogin/Tab/LoginContent/Account").GetComponent<UIInput>().value = "knight01";
		ui.transform.Find("LoginSignUpContainer/SignUpOrLogin/Tab/LoginContent/Password").GetComponent<UIInput>().value = "secret";
		LoginWorld.Tap(ui, "LoginSignUpContainer/SignUpOrLogin/Tab/LoginContent/EmailSignIn");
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

			LoginWorld.Tap(screen, "assassin");
			LoginWorld.Tap(screen, "next button");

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
		account.Roles["assassin"] = 2;
		using (EdgeStandIn edge = new EdgeStandIn(account.Edge))
		using (LoginStandIn login = Login(edge))
		{
			SignIn(edge, login);
			Assert.True(Opened("ContinueChar"));
			UIContinueChar cont = Screen<UIContinueChar>("ContinueChar");
			Assert.Equal("knight01", cont._playerNameLabel.text);
			Assert.Equal("IDS_ASSASSIN", cont._classTitleLabel.text);
			Assert.Equal("200", cont._gsLabel.text);
			Assert.Equal(0.25f, cont._xpProgressBar.value);
			Assert.Equal(new[] { "assassin" }, RoleRequests(edge).ToArray());

			LoginWorld.Tap(cont, "select hero");
			Assert.True(Opened("SelectChar"));
			UISelectChar screen = Screen<UISelectChar>("SelectChar");
			Assert.True(screen._classToggles[1].value);
			Assert.False(screen._classToggles[0].value);
			Assert.Equal(new[] { "IDS_LV", "IDS_LV", "IDS_NEW_MC", "IDS_NEW_MC" }, screen._playerLevelLabels.Select(l => l.text).ToArray());

			// A role played before goes on to the town as well, when chosen from the continue screen.
			LoginWorld.Tap(screen, "warrior");
			LoginWorld.Tap(screen, "next button");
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
			LoginWorld.Tap(screen, "next button");

			Assert.True(LoginWorld.StepUntil(() => LoginWorld.OpenBox() != null));
			Assert.Equal(CGSErrorCodeManager.GetString(1105), LoginWorld.OpenBox()._text.text);
			Assert.Empty(account.Roles);
			Assert.DoesNotContain("loadinglevel", LoginWorld.LoadedScenes);

			account.RefuseRolesWith = 0;
			LoginWorld.Tap(LoginWorld.OpenBox(), "Panel/Button(OK)");
			Assert.True(InTown());
			Assert.Equal(new[] { "warrior", "warrior" }, RoleRequests(edge).ToArray());
			Assert.Equal(new[] { "warrior" }, account.Roles.Keys.ToArray());
		}
	}

	/// <summary>Frames until the town has loaded and its HUD is open, then a few more.</summary>
	static UITownHUD Arrived()
	{
		UITownHUD hud = Screen<UITownHUD>("TownHUD");
		Assert.True(LoginWorld.StepUntil(() => LevelManager.Instance.IsTownLoaded && hud.gameObject.activeSelf, 15000));
		LoginWorld.StepUntil(() => false, 200);
		return hud;
	}

	[Fact]
	public void InTownTheHudShowsThePlayerAndItsSettingsChangeTheCharacterOrLogOutToTheLoginScreen()
	{
		Account account = new Account();
		using (EdgeStandIn edge = new EdgeStandIn(account.Edge))
		using (LoginStandIn login = Login(edge))
		{
			SignIn(edge, login);
			Assert.True(Opened("SelectChar"));
			LoginWorld.Tap(Screen<UISelectChar>("SelectChar"), "next button");
			UITownHUD hud = Arrived();
			Assert.Equal("knight01", hud._nickName.text);
			Assert.Equal("1", hud._playerLevelLabel.text);
			Assert.True(hud._avatars[0].activeSelf);
			Assert.Equal("30", Screen<UICurrencyBar>("CurrencyBar").transform.Find("AnchorTop/HardCurrency/HardCurrencyLabel").GetComponent<UILabel>().text);
			// An e-mail account links nothing more.
			LoginWorld.Tap(hud, "setting_button");
			Assert.False(hud._accountButton.isEnabled);

			// Change of character: back to the class choice, then into the town as another class.
			LoginWorld.Tap(hud, "SettingMenu/change_role_button");
			Assert.True(Opened("SelectChar"));
			Assert.Equal(new[] { "loadinglevel", "Town_Castle", "selectChar" }, LoginWorld.LoadedScenes.Skip(1).ToArray());
			LoginWorld.Tap(Screen<UISelectChar>("SelectChar"), "assassin");
			LoginWorld.Tap(Screen<UISelectChar>("SelectChar"), "next button");
			hud = Arrived();
			Assert.Equal(new[] { "warrior", "assassin" }, RoleRequests(edge).ToArray());
			Assert.True(hud._avatars[1].activeSelf);

			// Log out, once confirmed: the login screen again.
			LoginWorld.Tap(hud, "setting_button");
			LoginWorld.Tap(hud, "SettingMenu/logout_button");
			LoginWorld.Tap(LoginWorld.OpenBox(), "Panel/Button(OK)");
			Assert.True(Opened("LoginMain"));
			Assert.Equal("login", LoginWorld.LoadedScenes.Last());
			Assert.False(hud.gameObject.activeSelf);
			Assert.Equal(0, EngineHost.ExceptionCount);
		}
	}

	[Fact]
	public void AGuestLinksAnEmailFromTheTownsSettingsAndAnEmptyNameIsRefused()
	{
		Account account = new Account();
		using (EdgeStandIn edge = new EdgeStandIn(account.Edge))
		using (LoginStandIn login = new LoginStandIn(r => Tuple.Create(200, LoginWorld.LoginReply("tok", "sess", "guest", new[] { "s1" }, edge.Port))))
		{
			edge.Trust();
			LoginWorld.Reset(login.Port);
			LoginWorld.AddServer("s1", "normal");
			LoginWorld.Build();
			UILogin ui = LoginWorld.OpenLogin();
			LoginWorld.Tap(ui, "ButtonGroup/PlayAsGuest");
			LoginWorld.Tap(LoginWorld.OpenBox(), "Panel/Button(Cancel)");
			Assert.True(Opened("SelectChar"));
			LoginWorld.Tap(Screen<UISelectChar>("SelectChar"), "next button");
			UITownHUD hud = Arrived();

			LoginWorld.Tap(hud, "setting_button");
			LoginWorld.Tap(hud, "SettingMenu/account_button");
			UILinkAccount link = Screen<UILinkAccount>("UILinkAccount");
			Assert.True(link.gameObject.activeSelf);
			Assert.False(hud._settingMenu.activeSelf);

			LoginWorld.Tap(link, "Frame/EmailSignUp");
			Assert.Equal("IDS_CGS_ERROR_703", LoginWorld.OpenBox()._text.text);
			LoginWorld.Tap(LoginWorld.OpenBox(), "Panel/Button(OK)");

			foreach (string[] field in new[] { new[] { "Account", "knight77" }, new[] { "Email", "knight77@example.com" }, new[] { "Password", "pw" }, new[] { "PasswordConfirm", "pw" } })
				link.transform.Find("Frame/ContentList/" + field[0]).GetComponent<UIInput>().value = field[1];
			LoginWorld.Tap(link, "Frame/EmailSignUp");
			Assert.True(LoginWorld.StepUntil(() => login.Received.Any(r => r.Path == "/bind")));
			LoginRequest bind = login.Received.Last(r => r.Path == "/bind");
			Assert.Equal("knight77", bind.Form["login_id"]);
			Assert.Equal("knight77@example.com", ((Hashtable)SydanoJson.jsonDecode(bind.Form["account_info"]))["email"]);
			Assert.Equal(0, EngineHost.ExceptionCount);
		}
	}

	/// <summary>The town HUD's rename dialog, as the host builds it, opened, for an account named knight01;
	/// the player data table as given.</summary>
	static UIChangeNickName NicknamePanel(string playerBasicData)
	{
		WorldKit.Table("JsonData/PlayerBasicData", playerBasicData);
		WorldKit.Begin("EWDataManager", "PlayerAccountManager", "PluginManager", "IAPManager");
		EngineHost.Step(0.02f);
		PlayerAccountManager.Instance.accountInfo.Retrieve(WorldKit.H("nickname", "knight01"));
		WorldKit.UIRoot();

		EngineHost.BeginBuild();
		UIChangeNickName panel = Host.Scenes.BuildChangeNickName(null);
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

		foreach (string bad in new[] { "abc", "Idiot123", "knight_01", "knight0123456" })
			Rename(panel, bad);
		Assert.Equal(4, WorldKit.Boxes().Count);
		Assert.Equal(0, WorldKit.Queued("account.change_nickname"));

		// "idiot" (of the bad-word list) inside a word is no bad word; ten letters are within the table's twelve.
		Rename(panel, " Idiotic123 ");
		Assert.Equal("Idiotic123", WorldKit.Sent(WorldKit.Request("account.change_nickname"))["nickname"]);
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

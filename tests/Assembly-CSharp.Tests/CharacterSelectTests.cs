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
// then loadinglevel (LoadingLevel) loads the town. Naming the character is the town's rename dialog's
// (UIChangeNickName), which the NickName tutorial opens. The servers are the stand-ins of stubs/Server.
public class CharacterSelectTests : IDisposable
{
	public void Dispose()
	{
		LoginWorld.Clean();
		// The next test starts from a network client that never connected, as a fresh start has.
		typeof(SydanoCore).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
	}

	/// <summary>A start on this device that goes in as a guest from the login screen: the selectChar scene follows.</summary>
	static void SignIn(StandIns servers)
	{
		LoginWorld.Reset(servers.Login.Port);
		LoginWorld.AddServer("s1", "normal");
		LoginWorld.Build();
		UILogin ui = LoginWorld.OpenLogin();
		LoginWorld.Tap(ui, "ButtonGroup/PlayAsGuest");
		LoginWorld.Tap(LoginWorld.OpenBox(), "Panel/Button(Cancel)");
	}

	static StandIns Servers()
	{
		StandIns servers = new StandIns(GameServer.DefaultContentRoot, null, 0, null);
		servers.Trust();
		return servers;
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

	/// <summary>The roles of the device's player on the game server, as the edge stand-in keeps them.</summary>
	static string[] Roles(StandIns servers)
	{
		return ((JsonObject)servers.Data.Players("s1").Single()["roles"]).Select(r => r.Key).ToArray();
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
		using (StandIns servers = Servers())
		{
			SignIn(servers);
			Assert.True(Opened("SelectChar"));
			UISelectChar screen = Screen<UISelectChar>("SelectChar");
			Assert.True(screen._classToggles[0].value);

			LoginWorld.Tap(screen, "assassin");
			LoginWorld.Tap(screen, "next button");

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
		using (ServerWorld world = new ServerWorld())
		{
			// An earlier start: a warrior, then an assassin with 1250 XP (the level table's 500 of level 1,
			// then 750 of level 2's 1000), named knight01.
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
			Assert.Equal(new[] { "warrior" }, RoleRequests(world.Servers).ToArray());
			Assert.Equal(new[] { "warrior", "assassin" }, Roles(world.Servers));
			Assert.True(EngineHost.ExceptionCount == 0, "" + EngineHost.LastException);
		}
	}

	/// <summary>A new guest who goes into the town as the class chosen first (a warrior).</summary>
	static UITownHUD IntoTown(StandIns servers)
	{
		SignIn(servers);
		Assert.True(Opened("SelectChar"));
		LoginWorld.Tap(Screen<UISelectChar>("SelectChar"), "next button");
		return Arrived();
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
		using (StandIns servers = Servers())
		{
			UITownHUD hud = IntoTown(servers);
			// a new player: the server's name for it (its id, until it names itself) and its starting values
			Assert.Equal(PlayerAccountManager.Instance.accountInfo.curPlayerID, hud._nickName.text);
			Assert.Equal("1", hud._playerLevelLabel.text);
			Assert.True(hud._avatars[0].activeSelf);
			Assert.Equal("50", Screen<UICurrencyBar>("CurrencyBar").transform.Find("AnchorTop/HardCurrency/HardCurrencyLabel").GetComponent<UILabel>().text);

			// Change of character: back to the class choice, then into the town as another class.
			LoginWorld.Tap(hud, "setting_button");
			LoginWorld.Tap(hud, "SettingMenu/change_role_button");
			Assert.True(Opened("SelectChar"));
			Assert.Equal(new[] { "loadinglevel", "Town_Castle", "selectChar" }, LoginWorld.LoadedScenes.Skip(1).ToArray());
			LoginWorld.Tap(Screen<UISelectChar>("SelectChar"), "assassin");
			LoginWorld.Tap(Screen<UISelectChar>("SelectChar"), "next button");
			hud = Arrived();
			Assert.Equal(new[] { "warrior", "assassin" }, RoleRequests(servers).ToArray());
			Assert.True(hud._avatars[1].activeSelf);

			// Log out, once confirmed: the login screen again.
			LoginWorld.Tap(hud, "setting_button");
			LoginWorld.Tap(hud, "SettingMenu/logout_button");
			LoginWorld.Tap(LoginWorld.OpenBox(), "Panel/Button(OK)");
			Assert.True(Opened("LoginMain"));
			Assert.Equal("login", LoginWorld.LoadedScenes.Last());
			Assert.False(hud.gameObject.activeSelf);
			Assert.True(EngineHost.ExceptionCount == 0, "" + EngineHost.LastException);
		}
	}

	[Fact]
	public void AGuestLinksAnEmailFromTheTownsSettingsAndAnEmptyNameIsRefused()
	{
		using (StandIns servers = Servers())
		{
			UITownHUD hud = IntoTown(servers);

			LoginWorld.Tap(hud, "setting_button");
			Assert.True(hud._accountButton.isEnabled);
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
			Assert.True(LoginWorld.StepUntil(() => servers.Login.Received.Any(r => r.Path == "/bind")));
			LoginRequest bind = servers.Login.Received.Last(r => r.Path == "/bind");
			Assert.Equal("knight77", bind.Form["login_id"]);
			Assert.Equal("knight77@example.com", ((Hashtable)SydanoJson.jsonDecode(bind.Form["account_info"]))["email"]);
			Assert.True(EngineHost.ExceptionCount == 0, "" + EngineHost.LastException);
		}
	}

	/// <summary>A warrior signed in to the stand-ins, and the town HUD's rename dialog, as the host builds it,
	/// opened. Names are of 6 to 12 letters and digits (the shipped player data table).</summary>
	static UIChangeNickName NicknamePanel(out ServerWorld world)
	{
		world = new ServerWorld(EW_CONST.ROLETYPE.WARRIOR);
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

	/// <summary>The names of the account.change_nickname requests that reached the edge stand-in.</summary>
	static string[] Renames(ServerWorld world)
	{
		return world.Servers.Edge.Received.Select(r => SydanoJson.jsonDecode(r.Payload) as Hashtable)
			.Where(p => p != null && (string)p["messageType"] == "account.change_nickname").Select(p => (string)p["nickname"]).ToArray();
	}

	[Fact]
	public void ANameOutsideTheRulesIsRefusedOnTheSpot()
	{
		ServerWorld world;
		UIChangeNickName panel = NicknamePanel(out world);
		using (world)
		{
			foreach (string bad in new[] { "abc", "Idiot123", "knight_01", "knight0123456" })
				Rename(panel, bad);
			Assert.Equal(4, WorldKit.Boxes().Count);

			// "idiot" (of the bad-word list) inside a word is no bad word; ten letters are within the table's twelve.
			Rename(panel, " Idiotic123 ");
			Assert.True(ServerWorld.StepUntil(() => PlayerAccountManager.Instance.accountInfo.nickName == "Idiotic123"));
			Assert.Equal(new[] { "Idiotic123" }, Renames(world));
			Assert.Equal(4, WorldKit.Boxes().Count);
		}
	}

	[Fact]
	public void ANameAnotherPlayerHasIsRefusedUnderTheNameAndAFreeOneRenamesTheAccount()
	{
		ServerWorld world;
		UIChangeNickName panel = NicknamePanel(out world);
		using (world)
		{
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

using System;
using StandInServer;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Account: the login screen's ways in (email, guest, Facebook) through the game's servers as stubs/Server
// stands them in (the login server over HTTP, the edge server over TLS), and the account info that opens
// character selection.
public class AccountTests : IDisposable
{
	readonly StandIns _servers = new StandIns(GameServer.DefaultContentRoot, null, 0, null);

	public AccountTests()
	{
		_servers.Trust();
	}

	public void Dispose()
	{
		LoginWorld.Clean();
		_servers.Dispose();
	}

	/// <summary>A fresh start pointed at the stand-ins, the server group holding the servers given, the login screen open.</summary>
	UILogin OpenLogin(params string[] servers)
	{
		LoginWorld.Reset(_servers.Login.Port);
		foreach (string server in servers)
			LoginWorld.AddServer(server, server.EndsWith("new") ? "new" : "normal");
		LoginWorld.Build();
		return LoginWorld.OpenLogin();
	}

	static UIInput Input(UILogin ui, string path)
	{
		return ui.transform.Find("LoginSignUpContainer/SignUpOrLogin/Tab/" + path).GetComponent<UIInput>();
	}

	[Fact]
	public void GuestOfAnUnknownDeviceIsRegisteredEntersTheNewestServerAndOpensCharacterSelect()
	{
		UILogin ui = OpenLogin("s1", "s2new");

		// "Play as guest" asks first; "later" goes in as a guest.
		LoginWorld.Tap(ui, "ButtonGroup/PlayAsGuest");
		LoginWorld.Tap(LoginWorld.OpenBox(), "Panel/Button(Cancel)");

		Assert.True(LoginWorld.StepUntil(() => LoginWorld.LoadedScenes.Contains("selectChar")));
		Assert.Equal(new[] { "/login", "/register" }, _servers.Login.Received.Select(r => r.Path).ToArray());
		Assert.True(SydanoConfigs.IsGuestUser);
		// No server logged into before: the newest (last) one is chosen, and the new player has no role yet.
		Assert.Equal("s2new", SydanoConfigs.ServerName);
		AccountInfo account = PlayerAccountManager.Instance.accountInfo;
		Assert.Equal((string)_servers.Data.Players("s2new").Single()["player_id"], account.curPlayerID);
		Assert.Equal(EW_CONST.ROLETYPE.NONE, account.curRoleType);
		Assert.DoesNotContain(account.roleInfoDict.Values, r => r.isPlayed);
	}

	[Fact]
	public void EmailSignInGoesBackToTheServerOfTheLastVisitAndSendsTheSessionOverTheEdge()
	{
		// An account signed up in an earlier start, which entered the newest server of then.
		OpenLogin("s1", "s2new");
		bool? registered = null;
		SydanoClient.Instance().StartSydanoByEmailRegister((ok, info) => registered = ok, SydanoDefaultDelegates.OnAutoSelectServer, "knight01", "secret");
		Assert.True(LoginWorld.StepUntil(() => registered == true));
		LoginWorld.Clean();

		UILogin ui = OpenLogin("s1", "s2new", "s3new");
		LoginWorld.Tap(ui, "ButtonGroup/Account");
		Input(ui, "LoginContent/Account").value = "knight01";
		Input(ui, "LoginContent/Password").value = "secret";
		LoginWorld.Tap(ui, "LoginSignUpContainer/SignUpOrLogin/Tab/LoginContent/EmailSignIn");

		Assert.True(LoginWorld.StepUntil(() => LoginWorld.LoadedScenes.Contains("selectChar")));
		Assert.Equal(SydanoCore.SydanoStates.GS_Connected, SydanoClient.Instance().CurrentSydanoState);
		Assert.Equal("s2new", SydanoConfigs.ServerName);
		Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString(SydanoConfigs.SydaNo_Client_LoginToken)));
		// The same player as before: its info names it, and the edge knows the session it was sent.
		Assert.Equal((string)_servers.Data.Players("s2new").Single()["player_id"], PlayerAccountManager.Instance.accountInfo.curPlayerID);
		EdgeRequest[] sent = _servers.Edge.Received.ToArray();
		Hashtable select = (Hashtable)SydanoJson.jsonDecode(sent.Last(r => r.Type == "ssre").Payload);
		Assert.Equal(SydanoConfigs.SessionId, select["session_id"]);
		EdgeRequest info = sent.Last(r => r.Type == "bnre");
		Assert.Equal(info.Passthrough, ((Hashtable)SydanoJson.jsonDecode(info.Payload))["passthrough"]);
	}

	[Fact]
	public void FacebookSignInIsRefusedWithoutAsking()
	{
		OpenLogin();
		List<string> results = new List<string>();
		SydanoClient.Instance().StartSydanoByFacebook((ok, info) => results.Add(ok + ":" + info), () => results.Add("select"));

		Assert.True(LoginWorld.StepUntil(() => results.Count > 0));
		LoginWorld.StepUntil(() => false, 200);
		// The stand-in SDK reports no login: 605 to the login callback, nothing sent to the server.
		Assert.Equal(new[] { "False:605" }, results.ToArray());
		Assert.Empty(_servers.Login.Received);
		Assert.Equal(SydanoCore.SydanoStates.GS_Init, SydanoClient.Instance().CurrentSydanoState);
	}

	[Fact]
	public void ASignInTheServerRefusesReachesTheCallbackWithItsCodeAndStoresNoToken()
	{
		OpenLogin("s1");
		List<string> results = new List<string>();
		SydanoClient.Instance().StartSydanoByEmailLogin((ok, info) => results.Add(ok + ":" + info), "knight01", "wrong");

		// No such account: the login server's 440.
		Assert.True(LoginWorld.StepUntil(() => results.Count > 0));
		Assert.Equal(new[] { "False:" + SydanoErrorCode.LOGIN_EMAIL_NOT_REGISTER }, results.ToArray());
		Assert.False(SydanoUtils.CanAutoLogin());
		Assert.True(LoginWorld.StepUntil(() => SydanoClient.Instance().CurrentSydanoState == SydanoCore.SydanoStates.GS_Init));
	}
}

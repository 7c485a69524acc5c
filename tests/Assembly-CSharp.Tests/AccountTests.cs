using System;
using StandInServer;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Account: the login screen's ways in (email, guest, Facebook), the login server over HTTP, the edge
// server over TLS, and the account info that opens character selection.
public class AccountTests : IDisposable
{
	public void Dispose()
	{
		LoginWorld.Clean();
	}

	/// <summary>The edge server's rules: select server, heartbeat, account info (named after the session).</summary>
	internal static EdgeReply Edge(EdgeRequest request)
	{
		Hashtable payload = (Hashtable)SydanoJson.jsonDecode(request.Payload);
		switch (request.Type)
		{
			case "ssre":
				return new EdgeReply { Type = "ssrp", Payload = SydanoJson.jsonEncode(new Hashtable { { "return_data", new Hashtable { { "sname", payload["sname"] } } } }) };
			case "hbre":
				return new EdgeReply { Type = "hbrp", Payload = "{}" };
		}
		if ((string)payload["messageType"] == "account.get_user_info")
		{
			Hashtable gameInfo = new Hashtable { { "nickname", "hero-" + payload["session_id"] }, { "hc", 30 } };
			Hashtable data = new Hashtable { { "user_profile", new Hashtable { { "game_info", gameInfo } } } };
			return new EdgeReply { Type = "bnrp", Payload = SydanoJson.jsonEncode(new Hashtable { { "return_data", data } }), Compress = true };
		}
		return new EdgeReply { Type = "bnrp", Status = 5000, Payload = "{}" };
	}

	static UIInput Input(UILogin ui, string path)
	{
		return ui.transform.Find("LoginSignUpContainer/SignUpOrLogin/Tab/" + path).GetComponent<UIInput>();
	}

	static List<EdgeRequest> Drain(EdgeStandIn edge)
	{
		List<EdgeRequest> all = new List<EdgeRequest>();
		EdgeRequest r;
		while (edge.Received.TryDequeue(out r))
			all.Add(r);
		return all;
	}

	[Fact]
	public void EmailSignInLogsInOverTheEdgeAndOpensCharacterSelect()
	{
		using (EdgeStandIn edge = new EdgeStandIn(Edge))
		using (LoginStandIn login = new LoginStandIn(r =>
			r.Path == "/login" && r.Form["type"] == "email" && r.Form["login_id"] == "knight01" && r.Form["access_token"] == "secret"
				? Tuple.Create(200, LoginWorld.LoginReply("tok-" + r.Form["login_id"], "sess-" + r.Form["login_id"], "email", new[] { "s2" }, edge.Port))
				: Tuple.Create(441, string.Empty)))
		{
			edge.Trust();
			LoginWorld.Reset(login.Port);
			LoginWorld.AddServer("s1", "normal");
			LoginWorld.AddServer("s2", "normal");
			LoginWorld.AddServer("s3", "new");
			LoginWorld.Build();
			UILogin ui = LoginWorld.OpenLogin();

			LoginWorld.Tap(ui, "ButtonGroup/Account");
			Input(ui, "LoginContent/Account").value = "knight01";
			Input(ui, "LoginContent/Password").value = "secret";
			LoginWorld.Tap(ui, "LoginSignUpContainer/SignUpOrLogin/Tab/LoginContent/EmailSignIn");

			Assert.True(LoginWorld.StepUntil(() => LoginWorld.LoadedScenes.Contains("selectChar")));
			Assert.Equal("tok-knight01", PlayerPrefs.GetString(SydanoConfigs.SydaNo_Client_LoginToken));
			Assert.Equal(SydanoCore.SydanoStates.GS_Connected, SydanoClient.Instance().CurrentSydanoState);
			Assert.Equal("hero-sess-knight01", PlayerAccountManager.Instance.accountInfo.nickName);

			List<EdgeRequest> sent = Drain(edge);
			// The server logged into before is chosen; the select-server message carries the session.
			Hashtable select = (Hashtable)SydanoJson.jsonDecode(sent.First(r => r.Type == "ssre").Payload);
			Assert.Equal("s2", select["sname"]);
			Assert.Equal("sess-knight01", select["session_id"]);
			EdgeRequest info = sent.First(r => r.Type == "bnre");
			Assert.Equal(info.Passthrough, ((Hashtable)SydanoJson.jsonDecode(info.Payload))["passthrough"]);
		}
	}
	[Fact]
	public void GuestOfAnUnknownDeviceIsRegisteredThenConnected()
	{
		HashSet<string> registered = new HashSet<string>();
		using (EdgeStandIn edge = new EdgeStandIn(Edge))
		using (LoginStandIn login = new LoginStandIn(r =>
		{
			string device = r.Form["device_id"];
			if (r.Form["type"] != "guest" || r.Form["login_id"] != device)
				return Tuple.Create(441, string.Empty);
			if (r.Path == "/register")
				registered.Add(device);
			else if (!registered.Contains(device))
				return Tuple.Create(430, string.Empty);
			return Tuple.Create(200, LoginWorld.LoginReply("tok-g", "sess-g", "guest", new string[0], edge.Port));
		}))
		{
			edge.Trust();
			LoginWorld.Reset(login.Port);
			LoginWorld.AddServer("s1", "normal");
			LoginWorld.AddServer("s9", "new");
			LoginWorld.Build();
			UILogin ui = LoginWorld.OpenLogin();

			// "Play as guest" asks first; "later" goes in as a guest.
			LoginWorld.Tap(ui, "ButtonGroup/PlayAsGuest");
			LoginWorld.Tap(LoginWorld.OpenBox(), "Panel/Button(Cancel)");

			Assert.True(LoginWorld.StepUntil(() => SydanoClient.Instance().CurrentSydanoState == SydanoCore.SydanoStates.GS_Connected));
			Assert.Equal(new[] { "/login", "/register" }, login.Received.Select(r => r.Path).ToArray());
			Assert.True(SydanoConfigs.IsGuestUser);
			// No server logged into before: the newest (last) one is chosen.
			Assert.Equal("s9", SydanoConfigs.ServerName);
		}
	}

	[Fact]
	public void FacebookSignInIsRefusedWithoutAsking()
	{
		using (LoginStandIn login = new LoginStandIn(r => Tuple.Create(200, "{}")))
		{
			LoginWorld.Reset(login.Port);
			LoginWorld.Build();
			List<string> results = new List<string>();
			SydanoClient.Instance().StartSydanoByFacebook((ok, info) => results.Add(ok + ":" + info), () => results.Add("select"));

			Assert.True(LoginWorld.StepUntil(() => results.Count > 0));
			LoginWorld.StepUntil(() => false, 200);
			// The stand-in SDK reports no login: 605 to the login callback, nothing sent to the server.
			Assert.Equal(new[] { "False:605" }, results.ToArray());
			Assert.Empty(login.Received);
			Assert.Equal(SydanoCore.SydanoStates.GS_Init, SydanoClient.Instance().CurrentSydanoState);
		}
	}

	[Fact]
	public void ALoginRefusedByTheServerReachesTheCallbackWithItsCodeAndStoresNoToken()
	{
		using (LoginStandIn login = new LoginStandIn(r => Tuple.Create(r.Form["access_token"] == "right" ? 200 : 441, string.Empty)))
		{
			LoginWorld.Reset(login.Port);
			LoginWorld.Build();
			List<string> results = new List<string>();
			SydanoClient.Instance().StartSydanoByEmailLogin((ok, info) => results.Add(ok + ":" + info), "knight01", "wrong");

			Assert.True(LoginWorld.StepUntil(() => results.Count > 0));
			Assert.Equal(new[] { "False:441" }, results.ToArray());
			Assert.False(SydanoUtils.CanAutoLogin());
			Assert.True(LoginWorld.StepUntil(() => SydanoClient.Instance().CurrentSydanoState == SydanoCore.SydanoStates.GS_Init));
		}
	}
}

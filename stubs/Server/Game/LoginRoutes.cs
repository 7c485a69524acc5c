// Stand-in for the game's login server logic: /login, /register, /bind and /logout of SydanoHttplib's
// form posts (guest by device id, email with a password, Facebook by its user id, and the auto-login by
// the token of the last login), answered from the accounts of GameData with the login server's error
// codes as HTTP statuses. A login opens a session for the edge server and points the client at the edge
// stand-in on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace StandInServer
{
	public class LoginRoutes
	{
		// The codes of the client's SydanoErrorCode that this server answers with.
		const int AutoLoginFailed = 405;
		const int GuestNotRegistered = 430;
		const int GuestAlreadyRegistered = 432;
		const int EmailNotRegistered = 440;
		const int EmailPasswordError = 441;
		const int EmailAlreadyBound = 442;
		const int EmailSessionNotFound = 443;
		const int EmailAccountAlreadyBound = 444;
		const int EmailAlreadyRegistered = 445;
		const int SnsNotRegistered = 450;
		const int SnsAlreadyBound = 451;
		const int SnsSessionNotFound = 452;
		const int SnsAccountAlreadyBound = 453;
		const int SnsAlreadyRegistered = 454;

		/// <summary>Login types as the client sends them, and the account's key for each.</summary>
		static readonly Dictionary<string, string> IdKeys = new Dictionary<string, string>
		{
			{ "guest", "device_login" },
			{ "email", "email_login" },
			{ "sns_facebook", "facebook_login" },
		};

		readonly GameData _data;

		/// <summary>The edge stand-in's port, given to the client in each login reply.</summary>
		public int EdgePort;

		public Action<string> Log;

		public LoginRoutes(GameData data)
		{
			_data = data;
		}

		public Tuple<int, string> Handle(LoginRequest request)
		{
			Tuple<int, string> reply;
			lock (_data.Lock)
			{
				try
				{
					switch (request.Path)
					{
						case "/login": reply = Login(request.Form); break;
						case "/register": reply = Register(request.Form); break;
						case "/bind": reply = Bind(request.Form); break;
						case "/logout": reply = Tuple.Create(200, "{}"); break;
						default: reply = Tuple.Create(404, string.Empty); break;
					}
				}
				catch (EdgeGame.Refused refused)
				{
					reply = Tuple.Create(refused.Status, string.Empty);
				}
			}
			if (Log != null)
				Log("login: " + request.Path + " " + Field(request.Form, "type") + " -> " + reply.Item1);
			return reply;
		}

		static string Field(Dictionary<string, string> form, string key)
		{
			string value;
			return form.TryGetValue(key, out value) ? value : string.Empty;
		}

		/// <summary>The account's key for a login type; unknown types are refused as the type's "not registered".</summary>
		static string IdKey(string type)
		{
			string key;
			if (!IdKeys.TryGetValue(type, out key))
				throw new EdgeGame.Refused(EmailNotRegistered);
			return key;
		}

		static int NotRegistered(string type)
		{
			return type == "guest" ? GuestNotRegistered : type == "email" ? EmailNotRegistered : SnsNotRegistered;
		}

		JsonObject FindById(string type, string loginId)
		{
			string key = IdKey(type);
			return _data.FindAccount(a => !string.IsNullOrEmpty(loginId) && (string)a[key] == loginId);
		}

		Tuple<int, string> Login(Dictionary<string, string> form)
		{
			string type = Field(form, "type");
			if (type == string.Empty && Field(form, "token") != string.Empty)
			{
				// The auto-login: the token of the last login on this device.
				string token = Field(form, "token");
				JsonObject known = _data.FindAccount(a => (string)a["token"] == token);
				if (known == null)
					throw new EdgeGame.Refused(AutoLoginFailed);
				return LoggedIn(known, (string)known["last_type"]);
			}

			JsonObject account = FindById(type, Field(form, "login_id"));
			if (account == null)
				throw new EdgeGame.Refused(NotRegistered(type));
			if (type == "email" && (string)account["password"] != Field(form, "access_token"))
				throw new EdgeGame.Refused(EmailPasswordError);
			return LoggedIn(account, type);
		}

		Tuple<int, string> Register(Dictionary<string, string> form)
		{
			string type = Field(form, "type");
			string loginId = Field(form, "login_id");
			if (FindById(type, loginId) != null)
				throw new EdgeGame.Refused(type == "guest" ? GuestAlreadyRegistered : type == "email" ? EmailAlreadyRegistered : SnsAlreadyRegistered);
			JsonObject account = new JsonObject { ["id"] = "a" + _data.NextId() };
			SetLogin(account, type, loginId, form);
			_data.Accounts.Add(account);
			return LoggedIn(account, type);
		}

		/// <summary>Links an email or a Facebook id to the account of a session (a guest's, as a rule).</summary>
		Tuple<int, string> Bind(Dictionary<string, string> form)
		{
			string type = Field(form, "type");
			bool email = type == "email";
			JsonObject account = _data.AccountOfSession(Field(form, "session_id"));
			if (account == null)
				throw new EdgeGame.Refused(email ? EmailSessionNotFound : SnsSessionNotFound);
			if (FindById(type, Field(form, "login_id")) != null)
				throw new EdgeGame.Refused(email ? EmailAlreadyBound : SnsAlreadyBound);
			if (account[IdKey(type)] != null)
				throw new EdgeGame.Refused(email ? EmailAccountAlreadyBound : SnsAccountAlreadyBound);
			SetLogin(account, type, Field(form, "login_id"), form);
			return LoggedIn(account, type);
		}

		static void SetLogin(JsonObject account, string type, string loginId, Dictionary<string, string> form)
		{
			account[IdKey(type)] = loginId;
			if (type == "email")
			{
				account["password"] = Field(form, "access_token");
				JsonObject info = JsonNode.Parse(Field(form, "account_info") == string.Empty ? "{}" : Field(form, "account_info")) as JsonObject;
				if (info != null && info["email"] != null)
					account["email"] = (string)info["email"];
			}
		}

		/// <summary>The login reply: a new token and session, the servers the account has entered, the edge address.</summary>
		Tuple<int, string> LoggedIn(JsonObject account, string type)
		{
			account["token"] = Guid.NewGuid().ToString("N");
			account["last_type"] = type;
			_data.Save();
			JsonArray servers = account["servers"] as JsonArray;
			JsonObject reply = new JsonObject
			{
				["token"] = (string)account["token"],
				["session_id"] = _data.OpenSession(account),
				["player_id"] = (string)account["id"],
				["last_type"] = type,
				// The client decodes the server names a second time: a JSON string of a list.
				["sname"] = (servers ?? new JsonArray()).ToJsonString(),
				["address"] = "127.0.0.1",
				["port"] = EdgePort,
			};
			return Tuple.Create(200, reply.ToJsonString());
		}
	}
}

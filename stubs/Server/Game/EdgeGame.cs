// Stand-in for the game's edge server logic (the server itself is not this project's): it answers the
// frames that SydanoCore sends (ssre select server, hbre heartbeat, bnre a route named by the payload's
// "messageType") from the store of GameData, computing each reply from the request and that state.
// The routes are grouped by the part of the game that sends them, one file each (Routes*.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandInServer
{
	public partial class EdgeGame
	{
		/// <summary>One bnre request: its body, and the account, player and role that its header names.</summary>
		public class Call
		{
			public JsonObject Body;
			public JsonObject Account;
			/// <summary>The account's player on the game server named in the header (sname); null before one exists.</summary>
			public JsonObject Player;
			public string Server;
			public string Role;
			/// <summary>The reply's extra_data, if a route adds to it.</summary>
			public JsonObject Extra;

			public string Str(string key)
			{
				JsonNode node = Body[key];
				return node == null ? null : node.GetValueKind() == JsonValueKind.String ? (string)node : node.ToJsonString();
			}

			public long Long(string key)
			{
				return Num(Body, key);
			}
		}

		/// <summary>Thrown by a route to answer with an error status (the client's error codes).</summary>
		public class Refused : Exception
		{
			public readonly int Status;

			public Refused(int status) : base("refused with " + status)
			{
				Status = status;
			}
		}

		/// <summary>A route: the reply's return_data (null for none), from the call.</summary>
		public delegate JsonNode Route(Call call);

		/// <summary>The status of a route that this stand-in does not know.</summary>
		public const int UnknownRoute = 5000;

		/// <summary>The client's SydanoErrorCode.GENERAL_PRECONDITION_FAILED: short of currency, items or trades, or asking for what is not there.</summary>
		public const int PreconditionFailed = 412;

		readonly Dictionary<string, Route> _routes = new Dictionary<string, Route>();

		public readonly GameData Data;
		public Action<string> Log;

		public EdgeGame(GameData data)
		{
			Data = data;
			AddAccountRoutes();
			AddStoreRoutes();
			AddSocialRoutes();
			AddBattleRoutes();
			AddTestRoutes();
		}

		partial void AddAccountRoutes();
		partial void AddStoreRoutes();
		partial void AddSocialRoutes();
		partial void AddBattleRoutes();
		partial void AddTestRoutes();
		/// <summary>Runs after each route that answered (RoutesSocial: what every reply carries).</summary>
		partial void AfterRoute(Call call);

		void On(string messageType, Route route)
		{
			_routes[messageType] = route;
		}

		public EdgeReply Handle(EdgeRequest request)
		{
			JsonObject body = JsonNode.Parse(string.IsNullOrEmpty(request.Payload) ? "{}" : request.Payload) as JsonObject ?? new JsonObject();
			lock (Data.Lock)
			{
				JsonObject account = Data.AccountOfSession((string)body["session_id"]);
				switch (request.Type)
				{
					case "hbre":
						return new EdgeReply { Type = "hbrp", Payload = "{}" };
					case "ssre":
						return SelectServer(account, (string)body["sname"]);
				}

				string messageType = (string)body["messageType"];
				Route route;
				if (account == null || messageType == null || !_routes.TryGetValue(messageType, out route))
				{
					if (Log != null)
						Log("edge: " + (account == null ? "no session for " : "no route ") + messageType);
					return new EdgeReply { Type = "bnrp", Status = UnknownRoute, Payload = "{}" };
				}

				string server = (string)body["sname"] ?? string.Empty;
				Call call = new Call
				{
					Body = body,
					Account = account,
					Server = server,
					Player = account["players"]?[server] as JsonObject,
					Role = (string)body["role_id"],
				};
				JsonObject reply = new JsonObject();
				try
				{
					JsonNode data = route(call);
					if (data != null)
						reply["return_data"] = data;
				}
				catch (Refused refused)
				{
					if (Log != null)
						Log("edge: " + messageType + " refused " + refused.Status);
					return new EdgeReply { Type = "bnrp", Status = refused.Status, Payload = "{}" };
				}
				AfterRoute(call);
				// the server's clock, by which the client keeps its timers and days (Timer.TrySyncServerTime)
				call.Extra = call.Extra ?? new JsonObject();
				call.Extra["server_time"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 - ClockBehind;
				reply["extra_data"] = call.Extra;
				Data.Save();
				if (Log != null)
					Log("edge: " + messageType);
				return new EdgeReply { Type = "bnrp", Payload = reply.ToJsonString(), Compress = true };
			}
		}

		/// <summary>ssre: the account enters a game server; its player there is made on the first visit.</summary>
		EdgeReply SelectServer(JsonObject account, string server)
		{
			if (account == null || string.IsNullOrEmpty(server))
				return new EdgeReply { Type = "ssrp", Status = UnknownRoute, Payload = "{}" };
			JsonObject players = account["players"] as JsonObject;
			if (players == null)
				account["players"] = players = new JsonObject();
			if (players[server] == null)
				players[server] = NewPlayer(account);
			JsonArray visited = account["servers"] as JsonArray;
			if (visited == null)
				account["servers"] = visited = new JsonArray();
			if (!visited.Any(s => (string)s == server))
				visited.Add(server);
			Data.Save();
			return new EdgeReply { Type = "ssrp", Payload = new JsonObject { ["return_data"] = new JsonObject { ["sname"] = server } }.ToJsonString() };
		}

		/// <summary>A new player: the values of Content/server.json's "newPlayer", and its own id.</summary>
		JsonObject NewPlayer(JsonObject account)
		{
			JsonObject player = NewPlayerTemplate != null ? (JsonObject)NewPlayerTemplate.DeepClone() : new JsonObject();
			// "role" is what each new role of the player starts with (account.get_role_info)
			player.Remove("role");
			// Shaped as the client parses leaderboard owners (LeaderBoardComponent: "<player>_<class>", the player "ab_12").
			player["player_id"] = (string)account["id"] + "_" + Data.NextId();
			player["account_id"] = (string)account["id"];
			return player;
		}

		/// <summary>
		/// The player's account data as the client reads it in user_profile.game_info (hc, nickname,
		/// current_role, roles, player_id ...); made on first use.
		/// </summary>
		public static JsonObject GameInfo(Call call)
		{
			return Section(call.Player, "game_info");
		}

		/// <summary>
		/// A role's data as the client reads it in role_profile (role_info, inventory, equipment,
		/// mission_progress, skill ...); the header's role unless one is named; made on first use.
		/// </summary>
		public static JsonObject RoleProfile(Call call, string role = null)
		{
			return Section(Section(call.Player, "roles"), role ?? call.Role);
		}

		/// <summary>Seconds by which the server's clock runs behind the machine's (0; a test may set its server at an earlier hour).</summary>
		public static long ClockBehind;

		/// <summary>The server's clock (seconds since 1970, UTC).</summary>
		public static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds() - ClockBehind;
		}

		/// <summary>o[key] as an object, made empty where it is missing.</summary>
		public static JsonObject Section(JsonObject o, string key)
		{
			if (o == null)
				throw new Refused(UnknownRoute);
			JsonObject section = o[key] as JsonObject;
			if (section == null)
				o[key] = section = new JsonObject();
			return section;
		}

		/// <summary>A number of o (0 where missing), as JSON numbers and numeric strings both come.</summary>
		public static long Num(JsonObject o, string key)
		{
			JsonNode node = o?[key];
			if (node == null)
				return 0;
			// Read from the text: a number made in code keeps its own type, one parsed from JSON does not.
			string text = node.GetValueKind() == JsonValueKind.String ? (string)node : node.ToJsonString();
			return (long)decimal.Parse(text, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The chat server's IDENTITY: (device id, session id) -> the player id of that session's account
		/// on the game server it last entered, or null to refuse.
		/// </summary>
		public string ChatIdentity(string device, string session)
		{
			lock (Data.Lock)
			{
				JsonObject account = Data.AccountOfSession(session);
				JsonArray servers = account?["servers"] as JsonArray;
				if (servers == null || servers.Count == 0)
					return null;
				return (string)account["players"]?[(string)servers[servers.Count - 1]]?["player_id"];
			}
		}

		/// <summary>The starting values of a new player (server.json "newPlayer").</summary>
		public JsonObject NewPlayerTemplate;
	}
}

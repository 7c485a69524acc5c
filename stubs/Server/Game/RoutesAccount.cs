// Stand-in for the game's edge server: the routes account.*, town.*, tutorial.*, login.* (the login rewards),
// and the rules of a player that the client shows and other routes share: a new role, XP and levels,
// items into the inventory, the role's power score and attributes, and the game's data tables they read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StandInServer
{
	public partial class EdgeGame
	{
		// The stand-in's own refusal codes where the client names none: it shows any code as the text of
		// IDS_CGS_ERROR_<code> (under the name for a rename, in its error box elsewhere).
		public const int NameRefused = 1101;
		public const int NameTaken = 1102;
		public const int NoSuchRole = 1103;
		public const int NoSuchPlayer = 1104;
		public const int RewardClaimed = 1201;
		public const int TutorialNotStarted = 1301;
		public const int NoSuchItem = 1401;

		/// <summary>The classes of the role_id header, as RoleInfo names them.</summary>
		public static readonly string[] Classes = { "warrior", "assassin", "mage", "paladin" };

		/// <summary>
		/// The text of a data table as the client loads it by path ("JsonData/PlayerLevelAttributesData"),
		/// or null: by default the file under the client's Resources folder beside this build's output
		/// (src/Resources, copied there with the game's scripts); a test may hand the stand-in its own tables.
		/// </summary>
		public Func<string, string> TableText = path =>
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			return File.Exists(file) ? File.ReadAllText(file) : null;
		};

		/// <summary>A data table (empty where there is none).</summary>
		public JsonObject Table(string path)
		{
			string text = TableText(path);
			return (string.IsNullOrEmpty(text) ? null : JsonNode.Parse(text) as JsonObject) ?? new JsonObject();
		}

		/// <summary>A number of a table's entry under a key of any case, as the client's parsers lower-case them.</summary>
		static long Field(JsonObject entry, string key)
		{
			JsonNode node = entry?.FirstOrDefault(kv => kv.Key.ToLowerInvariant() == key).Value;
			return node == null ? 0 : (long)double.Parse(node.ToString(), CultureInfo.InvariantCulture);
		}

		partial void AddAccountRoutes()
		{
			On("account.get_user_info", GetUserInfo);
			On("account.get_role_info", GetRoleInfo);
			On("account.get_player_info", GetPlayerInfo);
			On("account.change_nickname", ChangeNickname);
			On("account.delete_user", DeleteUser);
			On("town.enter_town", EnterTown);
			On("tutorial.start_tutorial", StartTutorial);
			On("tutorial.complete_tutorial", CompleteTutorial);
			On("login.login_reward", LoginReward);
			On("login.get_reward", ClaimLoginReward);
		}

		/// <summary>
		/// The account's data on this game server (AccountInfo): its game_info with the player's id, a
		/// nickname (the player's id until the player names himself) and the roles made so far with their levels.
		/// </summary>
		JsonNode GetUserInfo(Call call)
		{
			JsonObject info = GameInfo(call);
			info["player_id"] = (string)call.Player["player_id"];
			if (string.IsNullOrEmpty((string)info["nickname"]))
				info["nickname"] = (string)call.Player["player_id"];
			JsonArray roles = new JsonArray();
			JsonArray levels = new JsonArray();
			foreach (KeyValuePair<string, JsonNode> role in Section(call.Player, "roles"))
			{
				roles.Add(role.Key);
				levels.Add(new JsonObject { ["role_id"] = role.Key, ["level"] = Num(role.Value["role_info"] as JsonObject, "level") });
			}
			info["roles"] = roles;
			info["roles_info"] = levels;
			return new JsonObject { ["user_profile"] = new JsonObject { ["game_info"] = info.DeepClone() } };
		}

		/// <summary>
		/// The header's role (role_profile): made from the starting values (server.json's newPlayer.role) when
		/// the account has none of that class, as choosing a new class on the character screen does; it
		/// becomes the account's current role.
		/// </summary>
		JsonNode GetRoleInfo(Call call)
		{
			if (!Classes.Contains(call.Role))
				throw new Refused(NoSuchRole);
			JsonObject roles = Section(call.Player, "roles");
			if (roles[call.Role] == null)
				roles[call.Role] = NewPlayerTemplate?["role"]?.DeepClone() ?? new JsonObject { ["role_info"] = new JsonObject { ["level"] = 1 } };
			GameInfo(call)["current_role"] = call.Role;
			JsonObject profile = (JsonObject)RoleProfile(call).DeepClone();
			JsonObject roleInfo = Section(profile, "role_info");
			roleInfo["ps"] = PowerScore(profile);
			roleInfo["combat_attrs"] = CombatAttrs(profile, call.Role);
			return new JsonObject { ["role_profile"] = profile };
		}

		/// <summary>
		/// A player's page (PlayerDetailData): the account's name, VIP level and guild, and each role's level,
		/// XP and its level's need, power score, attributes and worn gear; an empty id asks for oneself.
		/// </summary>
		JsonNode GetPlayerInfo(Call call)
		{
			string id = call.Str("user_player_id");
			JsonObject player = string.IsNullOrEmpty(id) ? call.Player : Data.Player(call.Server, id);
			if (player == null)
				throw new Refused(NoSuchPlayer);
			JsonObject info = Section(player, "game_info");
			JsonObject levels = Table("JsonData/PlayerLevelAttributesData");
			JsonObject roleData = new JsonObject();
			foreach (KeyValuePair<string, JsonNode> pair in Section(player, "roles"))
			{
				JsonObject role = (JsonObject)pair.Value;
				JsonObject roleInfo = Section(role, "role_info");
				JsonObject equipment = new JsonObject();
				foreach (KeyValuePair<string, JsonObject> worn in Worn(role))
				{
					equipment[worn.Key] = new JsonObject
					{
						["id"] = worn.Value["id"]?.DeepClone(),
						["ps"] = Num(worn.Value, "ps"),
						["Attrs"] = worn.Value["Attrs"]?.DeepClone(),
						["Extra_Attrs"] = worn.Value["Extra_Attrs"]?.DeepClone(),
					};
				}
				roleData[pair.Key] = new JsonObject
				{
					["level"] = Num(roleInfo, "level"),
					["exp"] = Num(roleInfo, "exp"),
					["max_exp"] = Field(levels[Num(roleInfo, "level").ToString()] as JsonObject, "xp"),
					["ps"] = PowerScore(role),
					["attrs"] = CombatAttrs(role, pair.Key),
					["equipment"] = equipment,
				};
			}
			JsonObject account = new JsonObject
			{
				["nickname"] = info["nickname"]?.DeepClone() ?? (string)player["player_id"],
				["vip"] = Num(info, "vip"),
				["guild_name"] = info["guild_name"]?.DeepClone() ?? string.Empty,
			};
			return new JsonObject { ["account"] = account, ["role_data"] = roleData };
		}

		/// <summary>
		/// A new nickname, under the rules UIChangeNickName shows: the length of PlayerBasicData's
		/// name_min_length..name_max_length (6..12 where the table has none), letters and digits only, and
		/// no other player of this game server named so (in any case).
		/// </summary>
		JsonNode ChangeNickname(Call call)
		{
			string name = (call.Str("nickname") ?? string.Empty).Trim();
			JsonObject basic = Table("JsonData/PlayerBasicData");
			long min = Field(basic["name_min_length"] as JsonObject, "value");
			long max = Field(basic["name_max_length"] as JsonObject, "value");
			if (name.Length < (min == 0 ? 6 : min) || name.Length > (max == 0 ? 12 : max) || !Regex.IsMatch(name, "^[a-zA-Z0-9]*$"))
				throw new Refused(NameRefused);
			if (Data.Players(call.Server).Any(p => p != call.Player && string.Equals((string)p["game_info"]?["nickname"], name, StringComparison.OrdinalIgnoreCase)))
				throw new Refused(NameTaken);
			GameInfo(call)["nickname"] = name;
			return new JsonObject { ["account"] = new JsonObject { ["nickname"] = name } };
		}

		/// <summary>The account's player on this game server goes, roles and all; entering the server again starts a new one.</summary>
		JsonNode DeleteUser(Call call)
		{
			((JsonObject)call.Account["players"]).Remove(call.Server);
			JsonArray servers = call.Account["servers"] as JsonArray;
			JsonNode visited = servers?.FirstOrDefault(s => (string)s == call.Server);
			if (visited != null)
				servers.Remove(visited);
			return new JsonObject();
		}

		/// <summary>The other players of this game server with a role, as the town shows them (TownPlayerInfo).</summary>
		JsonNode EnterTown(Call call)
		{
			JsonArray around = new JsonArray();
			foreach (JsonObject player in Data.Players(call.Server))
			{
				JsonObject info = player["game_info"] as JsonObject;
				string role = (string)info?["current_role"];
				if (player == call.Player || role == null)
					continue;
				around.Add(new JsonObject
				{
					["player_id"] = (string)player["player_id"],
					["nickname"] = info["nickname"]?.DeepClone() ?? (string)player["player_id"],
					["role_type"] = role,
					["vip"] = Num(info, "vip"),
					["guild_name"] = info["guild_name"]?.DeepClone() ?? string.Empty,
					["equipment"] = WornIds(player["roles"]?[role] as JsonObject),
				});
			}
			return around;
		}

		/// <summary>The role's tutorials as the client keeps them (role_info.tutorial: name -> done).</summary>
		static JsonObject Tutorials(Call call)
		{
			return Section(Section(RoleProfile(call), "role_info"), "tutorial");
		}

		/// <summary>A tutorial is started (kept as not done, logged by name); no tutorial gives items here.</summary>
		JsonNode StartTutorial(Call call)
		{
			JsonObject tutorials = Tutorials(call);
			string name = call.Str("tutorial");
			if (tutorials[name] == null)
				tutorials[name] = false;
			if (Log != null)
				Log("edge: tutorial " + name + " started");
			return new JsonObject();
		}

		/// <summary>A started tutorial is done (logged by name); one never started is refused.</summary>
		JsonNode CompleteTutorial(Call call)
		{
			JsonObject tutorials = Tutorials(call);
			string name = call.Str("tutorial");
			if (tutorials[name] == null)
				throw new Refused(TutorialNotStarted);
			tutorials[name] = true;
			if (Log != null)
				Log("edge: tutorial " + name + " done");
			return new JsonObject();
		}

		/// <summary>
		/// The login rewards of the month: the day (now, or the time test.login_reward_cheat set, moved on
		/// by a day less GlobalConfigData's time_break_point minutes as UILoginRewardManager moves it), and
		/// the player's count of days claimed in its month (player.login_reward).
		/// </summary>
		DateTime RewardDay(JsonObject state)
		{
			string cheat = (string)state["cheat_time"];
			DateTime now = cheat != null ? DateTime.ParseExact(cheat, "yyyy/MM/dd/HH:mm", CultureInfo.InvariantCulture) : DateTime.UtcNow;
			long breakPoint = Field(Table("JsonData/GlobalConfigData")["time_break_point"] as JsonObject, "value");
			DateTime day = now.AddMinutes(24 * 60 - breakPoint).Date;
			string month = day.Year + "-" + day.Month;
			if ((string)state["month"] != month)
			{
				state["month"] = month;
				state["days"] = 0;
			}
			return day;
		}

		static string DayKey(DateTime day)
		{
			return day.Year + "-" + day.Month + "-" + day.Day;
		}

		/// <summary>
		/// Today's place in the month's rewards (index: the day to claim, 1-based; or the last claimed) and
		/// whether it is claimed and was shown already.
		/// </summary>
		JsonNode LoginReward(Call call)
		{
			JsonObject state = Section(call.Player, "login_reward");
			string today = DayKey(RewardDay(state));
			bool claimed = (string)state["claimed_on"] == today;
			bool popped = (string)state["popped_on"] == today;
			state["popped_on"] = today;
			return new JsonObject { ["index"] = Num(state, "days") + (claimed ? 0 : 1), ["is_claimed"] = claimed, ["is_popped"] = popped };
		}

		/// <summary>
		/// Claims today's reward: the month's next day of LoginRewardData (key year-month-day) into the
		/// account (hc), the role (sc) or the inventory; once a day.
		/// </summary>
		JsonNode ClaimLoginReward(Call call)
		{
			JsonObject state = Section(call.Player, "login_reward");
			DateTime day = RewardDay(state);
			if ((string)state["claimed_on"] == DayKey(day))
				throw new Refused(RewardClaimed);
			long days = Num(state, "days") + 1;
			state["days"] = days;
			state["claimed_on"] = DayKey(day);
			JsonObject reward = Table("JsonData/LoginRewardData")[day.Year + "-" + day.Month + "-" + days] as JsonObject;
			JsonObject reply = new JsonObject();
			if (reward != null)
				Give(call, (string)reward["Reward"], Num(reward, "Count"), reply);
			return reply;
		}

		/// <summary>
		/// Gives the header's role an amount of a currency (hc to the account, sc to the role) or an item,
		/// writing into reply what the client reads of it (account, role_info, or add/change of items).
		/// </summary>
		public void Give(Call call, string id, long count, JsonObject reply)
		{
			if (id == "hc")
			{
				JsonObject info = GameInfo(call);
				info["hc"] = Num(info, "hc") + count;
				reply["account"] = new JsonObject { ["hc"] = Num(info, "hc"), ["delta_hc"] = count };
			}
			else if (id == "sc")
			{
				JsonObject roleInfo = Section(RoleProfile(call), "role_info");
				roleInfo["sc"] = Num(roleInfo, "sc") + count;
				reply["role_info"] = new JsonObject { ["sc"] = Num(roleInfo, "sc"), ["delta_sc"] = count };
			}
			else
				AddItem(RoleProfile(call), id, count, reply);
		}

		/// <summary>
		/// Puts items into a role's inventory (inventory.item: slot -> {id, num, Part, new}), as the item
		/// tables (GearData, MaterialData, CrystalData) type them: each gear in a slot of its own, anything
		/// else on the stack of its id. Writes into reply the new slots (add.items) and changed stacks (change).
		/// </summary>
		public void AddItem(JsonObject role, string itemId, long count, JsonObject reply)
		{
			JsonObject described = null;
			foreach (string table in new[] { "GearData", "MaterialData", "CrystalData" })
				described = described ?? Table("JsonData/" + table)[itemId] as JsonObject;
			if (described == null || count <= 0)
				throw new Refused(NoSuchItem);
			JsonObject items = Section(Section(role, "inventory"), "item");
			string type = ((string)described.FirstOrDefault(kv => kv.Key.ToLowerInvariant() == "type").Value ?? string.Empty).ToLowerInvariant();
			string part = (string)described.FirstOrDefault(kv => kv.Key.ToLowerInvariant() == "part").Value;
			KeyValuePair<string, JsonNode> stack = items.FirstOrDefault(kv => (string)kv.Value["id"] == itemId);
			if (type != "gear" && stack.Value != null)
			{
				stack.Value["num"] = Num((JsonObject)stack.Value, "num") + count;
				Section(reply, "change")[stack.Key] = new JsonObject { ["num"] = Num((JsonObject)stack.Value, "num") };
				return;
			}
			for (long i = 0; i < (type == "gear" ? count : 1); i++)
			{
				long slot = items.Select(kv => long.Parse(kv.Key)).DefaultIfEmpty(0).Max() + 1;
				JsonObject item = new JsonObject { ["id"] = itemId, ["num"] = type == "gear" ? 1 : count, ["new"] = 1 };
				if (part != null)
					item["Part"] = part;
				items[slot.ToString()] = item;
				Section(Section(reply, "add"), "items")[slot.ToString()] = item.DeepClone();
			}
		}

		/// <summary>
		/// XP to a role's role_info: past the need of its level (PlayerLevelAttributesData's xp, which the
		/// client's XP bar fills up to) the level rises and the rest carries on, while the table has a next level.
		/// </summary>
		public void AddExp(JsonObject roleInfo, long exp)
		{
			JsonObject levels = Table("JsonData/PlayerLevelAttributesData");
			long level = Math.Max(1, Num(roleInfo, "level"));
			exp += Num(roleInfo, "exp");
			long need;
			while ((need = Field(levels[level.ToString()] as JsonObject, "xp")) > 0 && exp >= need && levels[(level + 1).ToString()] != null)
			{
				exp -= need;
				level++;
			}
			roleInfo["level"] = level;
			roleInfo["exp"] = exp;
		}

		/// <summary>The gear a role wears: part -> the inventory's item (inventory.equipment: part -> slot).</summary>
		static IEnumerable<KeyValuePair<string, JsonObject>> Worn(JsonObject role)
		{
			JsonObject inventory = role?["inventory"] as JsonObject;
			JsonObject equipment = inventory?["equipment"] as JsonObject;
			JsonObject items = inventory?["item"] as JsonObject;
			if (equipment == null || items == null)
				yield break;
			foreach (KeyValuePair<string, JsonNode> part in equipment)
			{
				JsonObject item = items[part.Value.ToString()] as JsonObject;
				if (item != null)
					yield return new KeyValuePair<string, JsonObject>(part.Key, item);
			}
		}

		/// <summary>The ids of the gear a role wears (a list, as the replies that show a role's gear give it).</summary>
		static JsonArray WornIds(JsonObject role)
		{
			return new JsonArray(Worn(role).Select(w => w.Value["id"]?.DeepClone()).ToArray());
		}

		/// <summary>A role's power score: that of the gear it wears.</summary>
		static long PowerScore(JsonObject role)
		{
			return Worn(role).Sum(w => Num(w.Value, "ps"));
		}

		/// <summary>
		/// A role's attributes (Attack, Defence, Hp and the like): its class's at its level
		/// (PlayerLevelAttributesData) and those of the gear it wears (Attrs, Extra_Attrs).
		/// </summary>
		JsonObject CombatAttrs(JsonObject role, string roleId)
		{
			Dictionary<string, double> sum = new Dictionary<string, double> { { "Attack", 0 }, { "Defence", 0 }, { "Hp", 0 } };
			string level = Num(role["role_info"] as JsonObject, "level").ToString();
			List<JsonObject> parts = new List<JsonObject> { Table("JsonData/PlayerLevelAttributesData")[level]?[roleId] as JsonObject };
			foreach (KeyValuePair<string, JsonObject> worn in Worn(role))
			{
				parts.Add(worn.Value["Attrs"] as JsonObject);
				parts.Add(worn.Value["Extra_Attrs"] as JsonObject);
			}
			foreach (KeyValuePair<string, JsonNode> attr in parts.Where(p => p != null).SelectMany(p => p))
			{
				double value;
				if (double.TryParse(attr.Value?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
					sum[attr.Key] = (sum.ContainsKey(attr.Key) ? sum[attr.Key] : 0) + value;
			}
			JsonObject attrs = new JsonObject();
			foreach (KeyValuePair<string, double> attr in sum)
				attrs[attr.Key] = attr.Value;
			return attrs;
		}
	}
}

// Stand-in for the game's edge server: the routes test.* (the cheats of EWCheat's panel, PlayerAccountManager's
// and CGSGenerator's builders), each answered with what its handler reads (EWCheat.OnCGSResponse: hc, sc, exp,
// level, role_profile; OnCGSAddItem: add/change of items).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace StandInServer
{
	public partial class EdgeGame
	{
		partial void AddTestRoutes()
		{
			On("test.buy_hc", call =>
			{
				JsonObject info = GameInfo(call);
				info["hc"] = Math.Max(0, Num(info, "hc") + call.Long("num"));
				return new JsonObject { ["hc"] = Num(info, "hc") };
			});
			On("test.buy_sc", call =>
			{
				JsonObject roleInfo = Section(RoleProfile(call), "role_info");
				roleInfo["sc"] = Math.Max(0, Num(roleInfo, "sc") + call.Long("num"));
				return new JsonObject { ["sc"] = Num(roleInfo, "sc") };
			});
			On("test.add_exp", call =>
			{
				JsonObject roleInfo = Section(RoleProfile(call), "role_info");
				AddExp(roleInfo, call.Long("num"));
				return new JsonObject { ["exp"] = Num(roleInfo, "exp"), ["level"] = Num(roleInfo, "level") };
			});
			On("test.change_stamina", call => ChangeEnergy(call, "_stamina", call.Long("num")));
			On("test.reduce_bp", call => ChangeEnergy(call, "_bp", call.Long("num")));
			On("test.reduce_ap", call => ChangeEnergy(call, "_ap", call.Long("num")));
			On("test.unlock_constellation", call => Starmap(call, true));
			On("test.lock_constellation", call => Starmap(call, false));
			On("test.unset_training_level", call =>
			{
				// back to the level a new role starts the part with
				string part = call.Str("part");
				JsonObject levels = Section(Section(RoleProfile(call), "role_info"), "training_level");
				levels[part] = Num(NewPlayerTemplate?["role"]?["role_info"]?["training_level"] as JsonObject, part);
				return RoleReply(new JsonObject { ["role_info"] = new JsonObject { ["training_level"] = new JsonObject { [part] = levels[part].DeepClone() } } });
			});
			On("test.add_friend_by_num", AddFriends);
			On("test.add_item", call =>
			{
				JsonObject reply = new JsonObject();
				AddItem(RoleProfile(call), call.Str("item_id"), call.Body["num"] == null ? 1 : call.Long("num"), reply);
				// new gear rolls its attributes and power score, as a drop's does
				JsonObject items = Section(Section(RoleProfile(call), "inventory"), "item");
				foreach (KeyValuePair<string, JsonNode> added in (reply["add"]?["items"] as JsonObject ?? new JsonObject()).ToList())
					if (Column(ItemRow(call.Str("item_id")), "Type")?.ToString().ToLowerInvariant() == "gear")
					{
						Roll(ItemRow(call.Str("item_id")), (JsonObject)items[added.Key]);
						reply["add"]["items"][added.Key] = items[added.Key].DeepClone();
					}
				return reply;
			});
			On("test.clear_login_reward", call =>
			{
				call.Player.Remove("login_reward");
				return new JsonObject();
			});
			On("test.login_reward_cheat", call =>
			{
				// the time the login rewards take for now, in the cheat panel's form
				string time = call.Str("cheat_time");
				DateTime parsed;
				if (!DateTime.TryParseExact(time, "yyyy/MM/dd/HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
					throw new Refused(UnknownRoute);
				Section(call.Player, "login_reward")["cheat_time"] = time;
				return new JsonObject();
			});
			On("test.clear_mails", call =>
			{
				call.Player.Remove("mails");
				return new JsonObject();
			});
			On("test.complete_all_tutorials", call =>
			{
				JsonObject tutorials = Tutorials(call);
				foreach (JsonNode name in call.Body["tutorials"] as JsonArray ?? new JsonArray())
					tutorials[(string)name] = true;
				return new JsonObject();
			});
			On("test.complete_tutorial", call =>
			{
				Tutorials(call)[call.Str("tutorial")] = true;
				return new JsonObject();
			});
			On("test.get_player_id", call => new JsonObject { ["player_id"] = (string)call.Player["player_id"] });
			On("test.kill_eventboss", KillEventBoss);
			On("test.unlock_story", call =>
			{
				// every story of StoryData not played yet becomes unlocked (-1)
				JsonObject progress = Section(Section(RoleProfile(call), "mission"), "mission_progress");
				foreach (KeyValuePair<string, JsonNode> story in Table("JsonData/StoryData"))
					if (progress[story.Key] == null)
						progress[story.Key] = -1;
				return new JsonObject { ["mission"] = new JsonObject { ["mission_progress"] = progress.DeepClone() } };
			});
		}

		/// <summary>A reply that the cheat panel hands to the role (role_profile).</summary>
		static JsonObject RoleReply(JsonObject profile)
		{
			return new JsonObject { ["role_profile"] = profile };
		}

		/// <summary>
		/// An energy of the role (energy._stamina, _bp, _ap) changed by num, not below 0: the cheat panel sends
		/// the change itself, also to its "Reduce" buttons (-1 by default).
		/// </summary>
		static JsonNode ChangeEnergy(Call call, string key, long delta)
		{
			JsonObject energy = Section(RoleProfile(call), "energy");
			energy[key] = Math.Max(0, Num(energy, key) + delta);
			return RoleReply(new JsonObject { ["energy"] = new JsonObject { [key] = Num(energy, key) } });
		}

		/// <summary>A star map unlocked (its sockets empty) or locked (constellation.starmap_data: star map -> socket -> crystal).</summary>
		JsonNode Starmap(Call call, bool unlocked)
		{
			JsonObject starmaps = Section(Section(RoleProfile(call), "constellation"), "starmap_data");
			string id = call.Str("starmap_id");
			// the panel's field names a star map by its number (its default "1": ConstellationData's Starmap_1)
			if (Row("ConstellationData", id) == null && Row("ConstellationData", "Starmap_" + id) != null)
				id = "Starmap_" + id;
			if (!unlocked)
				starmaps.Remove(id);
			else if (starmaps[id] == null)
				starmaps[id] = new JsonObject();
			return RoleReply(new JsonObject { ["constellation"] = new JsonObject { ["starmap_data"] = starmaps.DeepClone() } });
		}

		/// <summary>
		/// num new players of this game server (accounts of their own, each with a role of a class in turn
		/// and its nickname), made the player's friends on both sides (player.friends: player ids).
		/// </summary>
		JsonNode AddFriends(Call call)
		{
			long count = call.Long("num");
			JsonArray friends = call.Player["friends"] as JsonArray ?? (JsonArray)(call.Player["friends"] = new JsonArray());
			for (long i = 0; i < count; i++)
			{
				JsonObject account = new JsonObject { ["id"] = "a" + Data.NextId() };
				JsonObject player = NewPlayer(account);
				string role = Classes[i % Classes.Length];
				Section(player, "roles")[role] = NewPlayerTemplate?["role"]?.DeepClone() ?? new JsonObject();
				JsonObject info = Section(player, "game_info");
				info["player_id"] = (string)player["player_id"];
				info["nickname"] = "friend" + ((string)player["player_id"]).Replace("_", string.Empty);
				info["current_role"] = role;
				player["friends"] = new JsonArray((string)call.Player["player_id"]);
				account["players"] = new JsonObject { [call.Server] = player };
				account["servers"] = new JsonArray(call.Server);
				Data.Accounts.Add(account);
				friends.Add((string)player["player_id"]);
			}
			return new JsonObject { ["friends"] = friends.DeepClone() };
		}

		/// <summary>
		/// The boss the role fights now in its running boss event (the last reached of the event's bosses in
		/// EventData's order) counts as beaten, as a won fight of it does: its VPReward to the event's VP and
		/// progress, the boss it unlocks (UnlockEventID) reached.
		/// </summary>
		JsonNode KillEventBoss(Call call)
		{
			JsonObject ev = BossEvent(call);
			string eventId = (string)ev["event_id"];
			JsonObject bosses = ev["event_list"]?[eventId]?["boss_list"] as JsonObject;
			string boss = Table("JsonData/EventData").Where(e => (string)e.Value["EventId"] == eventId && bosses?[e.Key] != null)
				.OrderBy(e => Num((JsonObject)e.Value, "Order")).Select(e => e.Key).LastOrDefault();
			if (boss == null)
				throw new Refused(UnknownRoute);
			return RoleReply(new JsonObject { ["eventboss"] = BossDefeated(call, boss) });
		}
	}
}

// Stand-in for the game's edge server: the routes mail.*, friend.*, guild.*, leaderboard.*, and what
// the chat server asks of the store (the rooms a player may join, who is online).
// The other players are the store's other players on the same game server. Besides game_info (where
// the client reads guild_id, guild_name, new_mails, total_mail_num) and roles, a player keeps:
//   "mails":   { mail id: the mail as the client reads it }, "mails_told": the unread count last told
//   "friends": [ player id ... ]
//   "guild":   { "role": 9 leader / 8 officer / 7 member, "apply_info": { guild id: time applied },
//                "info": the guild's own data (id, name, intro, max_size), kept by its leader,
//                "removed": true from a removal by others until get_guild tells it }
//   "last_login_time": the time of the player's last request.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandInServer
{
	public partial class EdgeGame
	{
		// The codes that the client's handlers check (UIFriends, GuildManager).
		const int FriendCountExceedLimit = 1150;
		const int AlreadyFriend = 1152;
		const int NotInGuild = 1261;

		// Guild ranks, and the rules that the client shows (GuildManager: the creation's level, power
		// score and cost, an application's lifetime).
		const int Leader = 9, Officer = 8, Member = 7;
		const long GuildLevelRequired = 10, GuildPsRequired = 1000, GuildScCost = 5000;
		const long ApplyLifetime = 3 * 24 * 3600;
		/// <summary>The members a guild takes (its max_size).</summary>
		const int GuildMaxSize = 30;
		/// <summary>Guilds and players offered at once (recommended guilds and friends, helpers who are not friends).</summary>
		const int Offered = 20, StrangerHelpers = 6;
		// The gift of the cheat's test mail (mail.add_test_mail).
		const long TestMailSc = 1000, TestMailHc = 10;

		/// <summary>Whether a player is connected to the chat server (StandIns sets it); shown as a guild member's is_online.</summary>
		public Func<string, bool> Online;

		partial void AddSocialRoutes()
		{
			OnSocial("mail.get_mails", call => Inbox(call.Player).DeepClone());
			OnSocial("mail.handle_mails", HandleMails);
			OnSocial("mail.add_test_mail", AddTestMail);
			OnSocial("friend.get_friends", call => FriendList(Friends(call.Player).Select(f => Data.Player(call.Server, (string)f))));
			OnSocial("friend.get_recommend_friend", call => FriendList(Strangers(call).Take(Offered)));
			OnSocial("friend.search_friends", call => FriendList(Strangers(call, true).Where(p => Id(p) == call.Str("friend_id"))));
			OnSocial("friend.invite_friend", InviteFriend);
			OnSocial("friend.del_friend", DeleteFriend);
			OnSocial("friend.recommend_aibro", AiBros);
			OnSocial("guild.create_guild", CreateGuild);
			OnSocial("guild.get_guild", GetGuild);
			OnSocial("guild.get_recommend_guilds", RecommendGuilds);
			OnSocial("guild.search_guild", call => new JsonArray(Guilds(call).Where(g => ((string)g["guild_name"]).IndexOf(call.Str("guild_name") ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0)
				.Select(g => (JsonNode)GuildEntry(call, g)).ToArray()));
			OnSocial("guild.apply_guild", ApplyGuild);
			OnSocial("guild.manage_apply", ManageApply);
			OnSocial("guild.change_role", ChangeRole);
			OnSocial("guild.kick_player", KickPlayer);
			OnSocial("guild.edit_intro", EditIntro);
			OnSocial("guild.leave_guild", LeaveGuild);
			OnSocial("guild.invite_guild", InviteGuild);
			OnSocial("leaderboard.get_leaderboard", GetLeaderboard);
			OnSocial("leaderboard.get_player_leaderboard", GetPlayerLeaderboard);
		}

		/// <summary>
		/// A social route: its reply also carries the player's guild id (GuildManager.CheckGuild joins its
		/// room) and the new mails' count when it changed since last told (the HUD's badge).
		/// </summary>
		void OnSocial(string messageType, Route route)
		{
			On(messageType, call =>
			{
				JsonNode reply = route(call);
				JsonObject extra = call.Extra ?? (call.Extra = new JsonObject());
				extra["guild_id"] = GuildIdOf(call.Player) ?? string.Empty;
				CountMails(call.Player);
				long unread = Num(GameInfo(call), "new_mails");
				if (call.Player["mails_told"] == null || Num(call.Player, "mails_told") != unread)
				{
					call.Player["mails_told"] = unread;
					extra["new_mails"] = unread;
					extra["total_mail_num"] = Num(GameInfo(call), "total_mail_num");
				}
				return reply;
			});
		}

		/// <summary>After each route: the time of the player's last request (its friends and guild see it as its last login).</summary>
		partial void AfterRoute(Call call)
		{
			if (call.Player != null)
				call.Player["last_login_time"] = Now();
		}

		static string Id(JsonObject player)
		{
			return (string)player["player_id"];
		}

		static JsonObject Info(JsonObject player)
		{
			return Section(player, "game_info");
		}

		/// <summary>The player of another account on the call's game server, or a refusal.</summary>
		JsonObject Other(Call call, string playerId)
		{
			JsonObject other = string.IsNullOrEmpty(playerId) ? null : Data.Player(call.Server, playerId);
			if (other == null || other == call.Player)
				throw new Refused(PreconditionFailed);
			return other;
		}

		/// <summary>The player's roles that have role_info: role id -> the role (as role_profile).</summary>
		static IEnumerable<KeyValuePair<string, JsonObject>> Roles(JsonObject player)
		{
			JsonObject roles = player["roles"] as JsonObject;
			if (roles == null)
				yield break;
			foreach (KeyValuePair<string, JsonNode> role in roles)
				if (role.Value?["role_info"] is JsonObject)
					yield return new KeyValuePair<string, JsonObject>(role.Key, (JsonObject)role.Value);
		}

		static long Level(JsonObject role)
		{
			return Num(role?["role_info"] as JsonObject, "level");
		}

		/// <summary>The role that others see of a player: the current one if it has role_info, else the first.</summary>
		static KeyValuePair<string, JsonObject> ShownRole(JsonObject player)
		{
			string current = Text(player["game_info"] as JsonObject, "current_role");
			return Roles(player).OrderBy(r => r.Key == current ? 0 : 1).FirstOrDefault();
		}

		/// <summary>A player's power score on the boards and in the guild's total: its best role's.</summary>
		static long BestPs(JsonObject player)
		{
			return Roles(player).Select(r => PowerScore(r.Value)).DefaultIfEmpty(0).Max();
		}

		/// <summary>What the guild pages show of a player: nickname, vip, and the shown role's id, level and power score.</summary>
		static JsonObject Card(JsonObject player)
		{
			KeyValuePair<string, JsonObject> role = ShownRole(player);
			return new JsonObject
			{
				["nickname"] = Text(Info(player), "nickname") ?? string.Empty,
				["vip"] = Num(Info(player), "vip"),
				["role_id"] = role.Key ?? string.Empty,
				["level"] = Level(role.Value),
				["ps"] = PowerScore(role.Value),
			};
		}

		// ---- mail ----

		static JsonObject Inbox(JsonObject player)
		{
			return Section(player, "mails");
		}

		/// <summary>Puts a new unread mail in a player's box; more: keys of the mail beyond the common ones.</summary>
		void Deliver(JsonObject to, string type, string from, string subject, string content, JsonObject more = null)
		{
			JsonObject mail = new JsonObject
			{
				["type"] = type,
				["is_read"] = 0,
				["from"] = from,
				["subject"] = subject,
				["content"] = content,
				["create_at"] = Now(),
				["expired_datetime"] = 0,
			};
			if (more != null)
				foreach (KeyValuePair<string, JsonNode> pair in more.ToList())
				{
					more.Remove(pair.Key);
					mail[pair.Key] = pair.Value;
				}
			Inbox(to)["m" + Data.NextId()] = mail;
			CountMails(to);
		}

		/// <summary>game_info's new_mails (unread) and total_mail_num, as the client reads them.</summary>
		static void CountMails(JsonObject player)
		{
			JsonObject inbox = Inbox(player);
			Info(player)["new_mails"] = inbox.Count(m => Num(m.Value as JsonObject, "is_read") != 1);
			Info(player)["total_mail_num"] = inbox.Count;
		}

		/// <summary>
		/// mail.handle_mails: the ids of read_list are marked read; each entry of handle_list ([id] or [id,
		/// accept]) is done (a gift claimed, an invitation accepted or not) and the mail leaves the box.
		/// The reply carries the changed hc (account), currencies (role_info) and new items (add.items).
		/// </summary>
		JsonNode HandleMails(Call call)
		{
			JsonObject inbox = Inbox(call.Player);
			foreach (JsonNode id in call.Body["read_list"] as JsonArray ?? new JsonArray())
				if (inbox[(string)id] is JsonObject read)
					read["is_read"] = 1;
			JsonObject reply = new JsonObject();
			foreach (JsonArray entry in (call.Body["handle_list"] as JsonArray ?? new JsonArray()).OfType<JsonArray>())
			{
				string id = (string)entry[0];
				JsonObject mail = inbox[id] as JsonObject;
				if (mail == null)
					throw new Refused(PreconditionFailed);
				bool accept = entry.Count > 1 && entry[1]?.GetValueKind() == JsonValueKind.True;
				switch ((Text(mail, "type") ?? string.Empty).ToLowerInvariant())
				{
					case "gift":
						Claim(call, mail, reply);
						break;
					case "friend_invite":
						if (accept)
							AcceptFriend(call, Data.Player(call.Server, Text(mail, "sender_id")));
						break;
					case "guild_invite":
						if (accept)
							JoinInvitedGuild(call, Text(mail["extra_data"] as JsonObject, "guild_id"));
						break;
				}
				inbox.Remove(id);
			}
			CountMails(call.Player);
			return reply;
		}

		/// <summary>A gift's attachments for the call's role (those of another class stay out), given as the account's Give does.</summary>
		void Claim(Call call, JsonObject mail, JsonObject reply)
		{
			foreach (JsonObject item in (mail["attachments"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
			{
				string itemClass = Text(item, "class");
				if (itemClass == null || itemClass == "all" || itemClass == call.Role)
					Give(call, Text(item, "item_id"), Num(item, "count"), reply);
			}
		}

		/// <summary>mail.add_test_mail (a cheat): a gift of soft and hard currency to the player.</summary>
		JsonNode AddTestMail(Call call)
		{
			Deliver(call.Player, "gift", "GM", "Test gift", "A gift to test the mail box.", new JsonObject
			{
				["attachments"] = new JsonArray(
					new JsonObject { ["item_id"] = "sc", ["count"] = TestMailSc, ["currency"] = 1 },
					new JsonObject { ["item_id"] = "hc", ["count"] = TestMailHc, ["currency"] = 1 }),
			});
			return new JsonObject();
		}

		// ---- friends ----

		static JsonArray Friends(JsonObject player)
		{
			return player["friends"] as JsonArray ?? (JsonArray)(player["friends"] = new JsonArray());
		}

		static bool IsFriend(JsonObject player, string id)
		{
			return Friends(player).Any(f => (string)f == id);
		}

		/// <summary>Ends a friendship on one side; false when there was none.</summary>
		static bool Unfriend(JsonObject player, string id)
		{
			JsonNode friend = Friends(player).FirstOrDefault(f => (string)f == id);
			return friend != null && Friends(player).Remove(friend);
		}

		/// <summary>Refused as the client's "friend count exceeds the limit" when a player has max_friendsize friends.</summary>
		static void RequireRoomForFriend(JsonObject player)
		{
			if (Friends(player).Count >= Num(Info(player), "max_friendsize"))
				throw new Refused(FriendCountExceedLimit);
		}

		/// <summary>The players with a role other than the caller, without its friends unless friendsToo, the last seen first.</summary>
		IEnumerable<JsonObject> Strangers(Call call, bool friendsToo = false)
		{
			return Data.Players(call.Server).Where(p => p != call.Player && Roles(p).Any() && (friendsToo || !IsFriend(call.Player, Id(p))))
				.OrderByDescending(p => Num(p, "last_login_time"));
		}

		/// <summary>{friend: {friend_list: {id: nickname, vip, last_login_time, guild_name, roles [{role id: {level, gs}}]}}}, as FriendManager reads it.</summary>
		static JsonNode FriendList(IEnumerable<JsonObject> players)
		{
			JsonObject list = new JsonObject();
			foreach (JsonObject p in players.Where(p => p != null))
				list[Id(p)] = new JsonObject
				{
					["nickname"] = Text(Info(p), "nickname") ?? string.Empty,
					["vip"] = Num(Info(p), "vip"),
					["last_login_time"] = Num(p, "last_login_time"),
					["guild_name"] = Text(Info(p), "guild_name") ?? string.Empty,
					["roles"] = new JsonArray(Roles(p).Select(r => (JsonNode)new JsonObject
					{
						[r.Key] = new JsonObject { ["level"] = Level(r.Value), ["gs"] = PowerScore(r.Value) },
					}).ToArray()),
				};
			return new JsonObject { ["friend"] = new JsonObject { ["friend_list"] = list } };
		}

		/// <summary>friend.invite_friend: a friend invitation mail to the player (an earlier one from the caller is replaced).</summary>
		JsonNode InviteFriend(Call call)
		{
			JsonObject other = Other(call, call.Str("friend_id"));
			if (IsFriend(call.Player, Id(other)))
				throw new Refused(AlreadyFriend);
			RequireRoomForFriend(call.Player);
			DropMails(other, "friend_invite", m => Text(m, "sender_id") == Id(call.Player));
			string nickname = Text(GameInfo(call), "nickname");
			Deliver(other, "friend_invite", nickname, "Friend request", nickname + " would like to be your friend.",
				new JsonObject { ["sender_id"] = Id(call.Player) });
			return new JsonObject();
		}

		static void DropMails(JsonObject player, string type, Func<JsonObject, bool> match)
		{
			JsonObject inbox = Inbox(player);
			foreach (string id in inbox.Where(m => Text(m.Value as JsonObject, "type") == type && match((JsonObject)m.Value)).Select(m => m.Key).ToList())
				inbox.Remove(id);
			CountMails(player);
		}

		/// <summary>An accepted friend invitation: both become friends, if both have room (nothing when the inviter is gone or a friend already).</summary>
		void AcceptFriend(Call call, JsonObject inviter)
		{
			if (inviter == null || IsFriend(call.Player, Id(inviter)))
				return;
			RequireRoomForFriend(call.Player);
			RequireRoomForFriend(inviter);
			Friends(call.Player).Add(Id(inviter));
			Friends(inviter).Add(Id(call.Player));
		}

		JsonNode DeleteFriend(Call call)
		{
			string id = call.Str("friend_id");
			if (!Unfriend(call.Player, id))
				throw new Refused(PreconditionFailed);
			JsonObject other = Data.Player(call.Server, id);
			if (other != null)
				Unfriend(other, Id(call.Player));
			return new JsonObject();
		}

		/// <summary>
		/// friend.recommend_aibro: the helpers a mission may take, friends and a few others: {id: role,
		/// nickname, vip, ps, level, is_friend, intimacy (no shared missions are counted: 0)}.
		/// </summary>
		JsonNode AiBros(Call call)
		{
			IEnumerable<JsonObject> helpers = Friends(call.Player).Select(f => Data.Player(call.Server, (string)f)).Where(p => p != null && Roles(p).Any())
				.Concat(Strangers(call).Take(StrangerHelpers));
			JsonObject list = new JsonObject();
			foreach (JsonObject p in helpers)
			{
				KeyValuePair<string, JsonObject> role = ShownRole(p);
				list[Id(p)] = new JsonObject
				{
					["role"] = role.Key,
					["nickname"] = Text(Info(p), "nickname") ?? string.Empty,
					["vip"] = Num(Info(p), "vip"),
					["ps"] = PowerScore(role.Value),
					["level"] = Level(role.Value),
					["is_friend"] = IsFriend(call.Player, Id(p)),
					["intimacy"] = 0,
				};
			}
			return list;
		}

		// ---- guilds ----

		/// <summary>The guilds of the call's game server: the "info" that each leader keeps.</summary>
		IEnumerable<JsonObject> Guilds(Call call)
		{
			return Data.Players(call.Server).Select(p => p["guild"]?["info"] as JsonObject).Where(g => g != null);
		}

		JsonObject FindGuild(Call call, string guildId)
		{
			return Guilds(call).FirstOrDefault(g => (string)g["guild_id"] == guildId);
		}

		static string GuildIdOf(JsonObject player)
		{
			return Text(player["game_info"] as JsonObject, "guild_id");
		}

		IEnumerable<JsonObject> Members(Call call, JsonObject guild)
		{
			string id = (string)guild["guild_id"];
			return Data.Players(call.Server).Where(p => GuildIdOf(p) == id);
		}

		static long Rank(JsonObject player)
		{
			return Num(player["guild"] as JsonObject, "role");
		}

		/// <summary>The guild a player is in (null when none; a guild that is gone is forgotten).</summary>
		JsonObject GuildOf(Call call, JsonObject player)
		{
			string id = GuildIdOf(player);
			if (string.IsNullOrEmpty(id))
				return null;
			JsonObject guild = FindGuild(call, id);
			if (guild == null)
				Quit(player, true);
			return guild;
		}

		/// <summary>The caller's guild, refused as the client's "not in a guild" without one; minRank: the rank the request needs.</summary>
		JsonObject MyGuild(Call call, int minRank = Member)
		{
			JsonObject guild = GuildOf(call, call.Player);
			if (guild == null)
				throw new Refused(NotInGuild);
			if (Rank(call.Player) < minRank)
				throw new Refused(PreconditionFailed);
			return guild;
		}

		/// <summary>A member of the caller's guild other than the caller, or a refusal.</summary>
		JsonObject OtherMember(Call call, JsonObject guild, string playerId)
		{
			JsonObject other = Other(call, playerId);
			if (GuildIdOf(other) != (string)guild["guild_id"])
				throw new Refused(PreconditionFailed);
			return other;
		}

		/// <summary>A player joins a guild: game_info's guild_id and guild_name, the rank; its applications end.</summary>
		void Join(JsonObject player, JsonObject guild, int rank)
		{
			Info(player)["guild_id"] = (string)guild["guild_id"];
			Info(player)["guild_name"] = (string)guild["guild_name"];
			JsonObject membership = Section(player, "guild");
			membership["role"] = rank;
			membership["apply_info"] = new JsonObject();
			membership.Remove("removed");
			guild["last_update_time"] = Now();
		}

		/// <summary>A player leaves its guild (a leader's guild ends with it); removed: by others (kicked, or the guild ended), told once by get_guild.</summary>
		static void Quit(JsonObject player, bool removed = false)
		{
			Info(player)["guild_id"] = string.Empty;
			Info(player)["guild_name"] = string.Empty;
			JsonObject membership = Section(player, "guild");
			membership.Remove("role");
			membership.Remove("info");
			if (removed)
				membership["removed"] = true;
		}

		/// <summary>A player's applications that still stand (at most three days old, to guilds that exist): guild id -> time applied.</summary>
		JsonObject Applications(Call call, JsonObject player)
		{
			JsonObject applies = Section(Section(player, "guild"), "apply_info");
			foreach (string id in applies.Where(a => Now() - Num(applies, a.Key) >= ApplyLifetime || FindGuild(call, a.Key) == null).Select(a => a.Key).ToList())
				applies.Remove(id);
			return applies;
		}

		IEnumerable<JsonObject> Applicants(Call call, JsonObject guild)
		{
			string id = (string)guild["guild_id"];
			return Data.Players(call.Server).Where(p => p["guild"]?["apply_info"]?[id] != null && Applications(call, p).ContainsKey(id));
		}

		/// <summary>A guild as the guild list shows it: guild_id, guild_name, size, max_size, intro, last_update_time.</summary>
		JsonObject GuildEntry(Call call, JsonObject guild)
		{
			return new JsonObject
			{
				["guild_id"] = (string)guild["guild_id"],
				["guild_name"] = (string)guild["guild_name"],
				["size"] = Members(call, guild).Count(),
				["max_size"] = Num(guild, "max_size"),
				["intro"] = Text(guild, "intro") ?? string.Empty,
				["last_update_time"] = Num(guild, "last_update_time"),
			};
		}

		/// <summary>A guild as its page shows it (guild_info): the entry's fields, members, applications, total power score, leader, rank.</summary>
		JsonObject GuildView(Call call, JsonObject guild)
		{
			JsonObject view = GuildEntry(call, guild);
			view.Remove("size");
			JsonObject members = new JsonObject();
			JsonObject leader = null;
			foreach (JsonObject p in Members(call, guild))
			{
				JsonObject card = Card(p);
				card["role"] = Rank(p);
				card["last_login_time"] = Num(p, "last_login_time");
				card["is_online"] = Online != null && Online(Id(p)) ? 1 : 0;
				members[Id(p)] = card;
				if (Rank(p) == Leader)
					leader = p;
			}
			JsonObject applies = new JsonObject();
			foreach (JsonObject p in Applicants(call, guild))
			{
				JsonObject card = Card(p);
				card["apply_time"] = Num(Applications(call, p), (string)guild["guild_id"]);
				applies[Id(p)] = card;
			}
			view["members"] = members;
			view["apply_info"] = applies;
			view["ps"] = Members(call, guild).Sum(BestPs);
			view["owner_nickname"] = leader == null ? string.Empty : Text(Info(leader), "nickname");
			view["owner_vip"] = leader == null ? 0 : Num(Info(leader), "vip");
			view["rank"] = Board(call, "guild_ps_lb").FindIndex(e => e.Owner == (string)guild["guild_id"]) + 1;
			return view;
		}

		/// <summary>guild.create_guild: a new guild led by the caller, for the creation's cost; the reply's role_info carries the sc left.</summary>
		JsonNode CreateGuild(Call call)
		{
			string name = (call.Str("guild_name") ?? string.Empty).Trim();
			JsonObject roleInfo = Section(RoleProfile(call), "role_info");
			if (name.Length == 0 || GuildOf(call, call.Player) != null
				|| Guilds(call).Any(g => string.Equals((string)g["guild_name"], name, StringComparison.OrdinalIgnoreCase))
				|| Num(roleInfo, "level") < GuildLevelRequired || PowerScore(RoleProfile(call)) < GuildPsRequired || Num(roleInfo, "sc") < GuildScCost)
				throw new Refused(PreconditionFailed);
			roleInfo["sc"] = Num(roleInfo, "sc") - GuildScCost;
			JsonObject guild = new JsonObject
			{
				["guild_id"] = "g" + Data.NextId(),
				["guild_name"] = name,
				["intro"] = call.Str("intro") ?? string.Empty,
				["max_size"] = GuildMaxSize,
			};
			Section(call.Player, "guild")["info"] = guild;
			Join(call.Player, guild, Leader);
			return new JsonObject
			{
				["guild"] = new JsonObject { ["guild_info"] = GuildView(call, guild), ["apply_info"] = new JsonObject() },
				["role_info"] = new JsonObject { ["sc"] = Num(roleInfo, "sc") },
			};
		}

		/// <summary>guild.get_guild: {guild: {apply_info, guild_info (in a guild only)}}; refused as "not in a guild" once after a removal, so that the guild's page forgets it.</summary>
		JsonNode GetGuild(Call call)
		{
			if (Section(call.Player, "guild").Remove("removed"))
				throw new Refused(NotInGuild);
			JsonObject reply = new JsonObject { ["apply_info"] = Applications(call, call.Player).DeepClone() };
			JsonObject guild = GuildOf(call, call.Player);
			if (guild != null)
				reply["guild_info"] = GuildView(call, guild);
			return new JsonObject { ["guild"] = reply };
		}

		/// <summary>guild.get_recommend_guilds: a page of the other guilds, those with room first, then the latest changed.</summary>
		JsonNode RecommendGuilds(Call call)
		{
			string mine = GuildIdOf(call.Player);
			int page = (int)Math.Max(1, call.Long("page"));
			IEnumerable<JsonObject> guilds = Guilds(call).Where(g => (string)g["guild_id"] != mine).Select(g => GuildEntry(call, g))
				.OrderBy(g => Num(g, "size") >= Num(g, "max_size") ? 1 : 0).ThenByDescending(g => Num(g, "last_update_time"))
				.Skip((page - 1) * Offered).Take(Offered);
			return new JsonObject
			{
				["apply_info"] = Applications(call, call.Player).DeepClone(),
				["guilds"] = new JsonArray(guilds.ToArray<JsonNode>()),
			};
		}

		/// <summary>guild.apply_guild: an application to a guild with room, from a player in none; {guild: {apply_info}}.</summary>
		JsonNode ApplyGuild(Call call)
		{
			JsonObject guild = FindGuild(call, call.Str("guild_id"));
			if (guild == null || GuildOf(call, call.Player) != null || Members(call, guild).Count() >= Num(guild, "max_size"))
				throw new Refused(PreconditionFailed);
			JsonObject applies = Applications(call, call.Player);
			applies[(string)guild["guild_id"]] = Now();
			return new JsonObject { ["guild"] = new JsonObject { ["apply_info"] = applies.DeepClone() } };
		}

		/// <summary>guild.manage_apply (officers): an application approved (a notice mail brings the applicant in) or refused, or all refused.</summary>
		JsonNode ManageApply(Call call)
		{
			JsonObject guild = MyGuild(call, Officer);
			string id = (string)guild["guild_id"];
			List<JsonObject> refused = new List<JsonObject>();
			if (call.Long("reject_all") == 1)
				refused.AddRange(Applicants(call, guild));
			else
			{
				JsonObject applicant = Other(call, call.Str("apply_player_id"));
				if (!Applications(call, applicant).ContainsKey(id))
					throw new Refused(PreconditionFailed);
				if (call.Long("is_approve") != 1)
					refused.Add(applicant);
				else
				{
					if (GuildOf(call, applicant) != null || Members(call, guild).Count() >= Num(guild, "max_size"))
						throw new Refused(PreconditionFailed);
					Join(applicant, guild, Member);
					Deliver(applicant, "notice", (string)guild["guild_name"], "Welcome", "Your application to " + (string)guild["guild_name"] + " was approved.",
						new JsonObject { ["extra_data"] = new JsonObject { ["guild_id"] = id, ["guild_name"] = (string)guild["guild_name"] } });
				}
			}
			foreach (JsonObject applicant in refused)
			{
				Applications(call, applicant).Remove(id);
				Deliver(applicant, "notice", (string)guild["guild_name"], "Application", "Your application to " + (string)guild["guild_name"] + " was declined.");
			}
			return new JsonObject();
		}

		/// <summary>
		/// guild.change_role (the leader): a member made officer, an officer made leader (the leader becomes
		/// an officer and hands on the guild) or an officer made member; {members: {id: {role}}}.
		/// </summary>
		JsonNode ChangeRole(Call call)
		{
			JsonObject guild = MyGuild(call, Leader);
			JsonObject member = OtherMember(call, guild, call.Str("member_id"));
			long rank = Rank(member);
			bool promote = call.Str("action") == "promote";
			if (promote ? rank != Member && rank != Officer : rank != Officer)
				throw new Refused(PreconditionFailed);
			Section(member, "guild")["role"] = promote ? rank + 1 : Member;
			if (rank == Officer && promote)
			{
				Section(call.Player, "guild")["role"] = Officer;
				Section(call.Player, "guild").Remove("info");
				Section(member, "guild")["info"] = guild;
			}
			JsonObject roles = new JsonObject();
			foreach (JsonObject p in Members(call, guild))
				roles[Id(p)] = new JsonObject { ["role"] = Rank(p) };
			return new JsonObject { ["members"] = roles };
		}

		/// <summary>guild.kick_player (officers): a member of lower rank leaves, told by a notice mail.</summary>
		JsonNode KickPlayer(Call call)
		{
			JsonObject guild = MyGuild(call, Officer);
			JsonObject member = OtherMember(call, guild, call.Str("kick_player_id"));
			if (Rank(member) >= Rank(call.Player))
				throw new Refused(PreconditionFailed);
			Quit(member, true);
			guild["last_update_time"] = Now();
			Deliver(member, "notice", (string)guild["guild_name"], "Guild", "You are no longer a member of " + (string)guild["guild_name"] + ".");
			return new JsonObject();
		}

		JsonNode EditIntro(Call call)
		{
			JsonObject guild = MyGuild(call, Officer);
			guild["intro"] = call.Str("intro") ?? string.Empty;
			guild["last_update_time"] = Now();
			return new JsonObject { ["guild"] = new JsonObject { ["guild_info"] = GuildView(call, guild) } };
		}

		/// <summary>guild.leave_guild: a leader leaves only as the last member (the guild ends).</summary>
		JsonNode LeaveGuild(Call call)
		{
			JsonObject guild = MyGuild(call);
			if (Rank(call.Player) == Leader && Members(call, guild).Any(p => p != call.Player))
				throw new Refused(PreconditionFailed);
			Quit(call.Player);
			guild["last_update_time"] = Now();
			return new JsonObject();
		}

		/// <summary>guild.invite_guild (officers): a guild invitation mail to a player in no guild, while the guild has room.</summary>
		JsonNode InviteGuild(Call call)
		{
			JsonObject guild = MyGuild(call, Officer);
			JsonObject other = Other(call, call.Str("invitee_player_id"));
			string id = (string)guild["guild_id"];
			if (GuildOf(call, other) != null || Members(call, guild).Count() >= Num(guild, "max_size"))
				throw new Refused(PreconditionFailed);
			DropMails(other, "guild_invite", m => Text(m["extra_data"] as JsonObject, "guild_id") == id);
			Deliver(other, "guild_invite", Text(GameInfo(call), "nickname"), "Guild invitation", "Join " + (string)guild["guild_name"] + "!",
				new JsonObject { ["extra_data"] = new JsonObject { ["guild_id"] = id, ["guild_name"] = (string)guild["guild_name"] } });
			return new JsonObject();
		}

		/// <summary>An accepted guild invitation: the player joins, if in no guild and the guild (if it still exists) has room.</summary>
		void JoinInvitedGuild(Call call, string guildId)
		{
			JsonObject guild = FindGuild(call, guildId);
			if (guild == null)
				return;
			if (GuildOf(call, call.Player) != null || Members(call, guild).Count() >= Num(guild, "max_size"))
				throw new Refused(PreconditionFailed);
			Join(call.Player, guild, Member);
		}

		// ---- leaderboards ----

		class BoardEntry
		{
			public string Owner;
			public long Value;
			public JsonObject Extra;
		}

		/// <summary>
		/// A board computed from the players of the call's game server, highest value first: player_ps_lb
		/// (best role's power score), player_&lt;role&gt;_lb (that role's), guild_ps_lb (the members' total),
		/// player_pvp_score_lb_&lt;tournament&gt; (per role, pvp_info's score), player_&lt;event&gt;_lb and
		/// guild_&lt;event&gt;_lb (per role and per guild, eventboss's total_vp). Other boards are empty
		/// (player_pvp_fame_lb: ended tournaments are not kept).
		/// </summary>
		List<BoardEntry> Board(Call call, string name)
		{
			List<BoardEntry> board = new List<BoardEntry>();
			List<JsonObject> players = Data.Players(call.Server).Where(p => Roles(p).Any()).ToList();
			const string pvp = "player_pvp_score_lb_";
			if (name == "player_ps_lb" || Classes.Any(r => name == "player_" + r + "_lb"))
			{
				foreach (JsonObject p in players)
				{
					JsonObject role = Roles(p).FirstOrDefault(r => name == "player_" + r.Key + "_lb").Value;
					if (role != null || name == "player_ps_lb")
						board.Add(new BoardEntry { Owner = Id(p), Value = role == null ? BestPs(p) : PowerScore(role), Extra = new JsonObject
						{
							["vip"] = Num(Info(p), "vip"), ["nickname"] = Text(Info(p), "nickname"), ["guild_name"] = Text(Info(p), "guild_name") ?? string.Empty,
						} });
				}
			}
			else if (name == "guild_ps_lb")
			{
				foreach (JsonObject g in Guilds(call))
				{
					JsonObject leader = Members(call, g).FirstOrDefault(p => Rank(p) == Leader);
					// Guilds here have no levels to gain: every one is at level 1.
					board.Add(new BoardEntry { Owner = (string)g["guild_id"], Value = Members(call, g).Sum(BestPs), Extra = new JsonObject
					{
						["owner_vip"] = Num(leader?["game_info"] as JsonObject, "vip"), ["guild_owner_nickname"] = Text(leader?["game_info"] as JsonObject, "nickname"),
						["guild_name"] = (string)g["guild_name"], ["guild_level"] = 1,
					} });
				}
			}
			else if (name.StartsWith(pvp) || (name.StartsWith("player_") && name.EndsWith("_lb")))
			{
				string key = name.StartsWith(pvp) ? name.Substring(pvp.Length) : name.Substring(7, name.Length - 10);
				foreach (JsonObject p in players)
					foreach (KeyValuePair<string, JsonObject> role in Roles(p))
					{
						JsonNode value = RoleValue(p, role.Key, key, name.StartsWith(pvp));
						if (value != null)
							board.Add(new BoardEntry { Owner = Id(p) + "_" + role.Key, Value = (long)AsDouble(value),
								Extra = new JsonObject { ["nickname"] = Text(Info(p), "nickname") } });
					}
			}
			else if (name.StartsWith("guild_") && name.EndsWith("_lb"))
			{
				string eventId = name.Substring(6, name.Length - 9);
				foreach (JsonObject g in Guilds(call))
					board.Add(new BoardEntry { Owner = (string)g["guild_id"], Extra = new JsonObject { ["guild_name"] = (string)g["guild_name"] },
						Value = Members(call, g).Sum(p => Roles(p).Sum(r => (long)AsDouble(RoleValue(p, r.Key, eventId, false)))) });
			}
			return board.OrderByDescending(e => e.Value).ThenBy(e => e.Owner, StringComparer.Ordinal).ToList();
		}

		/// <summary>A role's score in a PvP tournament (pvp_info, while it is the current one) or an event (eventboss's total_vp), or null.</summary>
		static JsonNode RoleValue(JsonObject player, string role, string key, bool tournament)
		{
			JsonNode profile = player["roles"]?[role];
			if (tournament)
				return Text(profile?["pvp_info"] as JsonObject, "current_tid") == key ? profile["pvp_info"]["tournament_data"]?["score"] : null;
			return profile?["eventboss"]?["event_list"]?[key]?["total_vp"];
		}

		/// <summary>leaderboard.get_leaderboard: the rows from rank_start to rank_end: rank, value, owner_id, extra_data.</summary>
		JsonNode GetLeaderboard(Call call)
		{
			List<BoardEntry> board = Board(call, call.Str("leaderboard_name") ?? string.Empty);
			long start = Math.Max(1, call.Long("rank_start")), end = Math.Min(board.Count, call.Long("rank_end"));
			JsonArray rows = new JsonArray();
			for (long rank = start; rank <= end; rank++)
			{
				BoardEntry e = board[(int)rank - 1];
				rows.Add(new JsonObject { ["rank"] = rank, ["value"] = e.Value, ["owner_id"] = e.Owner, ["extra_data"] = e.Extra.DeepClone() });
			}
			return rows;
		}

		/// <summary>leaderboard.get_player_leaderboard: for each of owner_id_list, its rank and value (null when not on the board).</summary>
		JsonNode GetPlayerLeaderboard(Call call)
		{
			List<BoardEntry> board = Board(call, call.Str("leaderboard_name") ?? string.Empty);
			JsonArray rows = new JsonArray();
			foreach (JsonNode owner in call.Body["owner_id_list"] as JsonArray ?? new JsonArray())
			{
				int index = board.FindIndex(e => e.Owner == (string)owner);
				rows.Add(new JsonObject
				{
					["owner_id"] = (string)owner,
					["rank"] = index < 0 ? null : (JsonNode)(index + 1),
					["value"] = index < 0 ? null : (JsonNode)board[index].Value,
				});
			}
			return rows;
		}

		// ---- chat ----

		/// <summary>The chat server's JOIN: a player may enter its world room (game_info.chat_room) and its guild's room.</summary>
		public bool ChatMayJoin(string playerId, string room)
		{
			lock (Data.Lock)
			{
				JsonObject info = Data.Accounts.OfType<JsonObject>().Select(a => a["players"] as JsonObject).Where(ps => ps != null)
					.SelectMany(ps => ps.Select(p => p.Value as JsonObject)).FirstOrDefault(p => p != null && Id(p) == playerId)?["game_info"] as JsonObject;
				return !string.IsNullOrEmpty(room) && (room == Text(info, "chat_room") || room == Text(info, "guild_id"));
			}
		}
	}
}

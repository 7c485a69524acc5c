// Stand-in for the game's edge server: the routes mission.*, dungeon.*, pvp.*, raidboss.* (the battles
// and their rewards, story progress, bonus missions, daily dungeons, the arena with its combat log and
// the boss events, and the claims of both kinds of achievements). Costs, rewards and unlocks come from the
// game's tables that the client reads too (MissionData, StoryData, ChapterData, DailyDungeonData,
// EventData, LiveOpsData, PlayerLevelAttributesData, EnergyData, the achievement tables ...); the level of
// a mission (its scenes, triggers and enemy waves, the limits of its rating) is the server's own: the row
// of its QuestConfigID (else of the mission id) in the table QuestData, read the same way (Table).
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
		/// <summary>The arena's level in QuestData.</summary>
		public const string ArenaQuest = "pvp_arena";
		/// <summary>A new season's score, the most an arena fight moves it (Elo), its cost in AP.</summary>
		const int ArenaStartScore = 1000, ArenaScoreFactor = 32, ArenaApCost = 1;
		/// <summary>Opponents offered at once; seconds until they may be picked anew; minutes a lost defence may be revenged.</summary>
		const int ArenaOpponents = 3, ArenaRefreshSeconds = 60, RevengeMinutes = 60, ArenaRecordsKept = 20;
		/// <summary>How long a bonus mission (mission.refresh_random_story) stays on the map.</summary>
		const int RandomStorySeconds = 3600;

		readonly Random _battleRandom = new Random();

		partial void AddBattleRoutes()
		{
			On("mission.battle_start", BattleStart);
			On("mission.battle_end", BattleEnd);
			On("mission.auto_battle", AutoBattle);
			On("mission.refresh_random_story", RefreshRandomStory);
			On("dungeon.daily_dungeon", DailyDungeons);
			On("dungeon.clear_cooldown", ClearDungeonCooldown);
			On("pvp.get_pvp_data", call => new JsonObject { ["pvp_info"] = ArenaInfo(call.Player, call.Role).DeepClone(), ["pvp_config"] = Season(Now()) });
			On("pvp.match_making", MatchMaking);
			On("pvp.records", call => new JsonObject { ["revenge_minute"] = RevengeMinutes, ["records"] = ArenaRecords(call.Player, call.Role).DeepClone() });
			On("pvp.claim_reward", ClaimArenaAchievement);
			On("raidboss.get_event", call => new JsonObject { ["eventboss"] = BossEvent(call).DeepClone() });
			On("raidboss.claim_achievement_reward", ClaimBossEventAchievement);
		}

		// ---- battles ----

		/// <summary>
		/// mission.battle_start: checks that the player may fight (story unlocked, bonus mission offered,
		/// daily dungeon open with runs left, boss reached in the running event, the arena's opponent offered
		/// or the defeat to revenge), spends the energy, and answers the level with the role's attributes.
		/// The battle is kept until its battle_end.
		/// </summary>
		JsonNode BattleStart(Call call)
		{
			string type = call.Str("battle_type");
			if (type == "PVPAsync")
				return ArenaStart(call);
			JsonObject role = RoleProfile(call);
			string missionId = call.Str("mission_id");
			JsonObject mission = Row("MissionData", missionId);
			if (mission == null)
				throw new Refused(PreconditionFailed);
			JsonObject battle = new JsonObject { ["battle_type"] = type, ["mission_id"] = missionId, ["chapter_id"] = call.Str("chapter_id") };
			JsonObject level = QuestConfig(missionId, mission);
			long now = Now();
			switch (type)
			{
				case "PlayerStory":
					{
						string storyId = call.Str("story_id");
						if (Text(Row("StoryData", storyId), "MissionId") != missionId || Progress(role)[storyId] == null)
							throw new Refused(PreconditionFailed);
						battle["story_id"] = storyId;
						battle["chapter_id"] = Text(Row("StoryData", storyId), "Chapter");
						SpendEnergy(role, "stamina", (long)Number(mission, "EnergyCost"));
					}
					break;
				case "RandomMission":
					{
						JsonArray offered = Section(role, "mission")["random_story"]?[call.Str("chapter_id") ?? string.Empty] as JsonArray;
						if (offered == null || (string)offered[0] != missionId || AsLong(offered[2]) <= now)
							throw new Refused(PreconditionFailed);
						SpendEnergy(role, "stamina", (long)Number(mission, "EnergyCost"));
					}
					break;
				case "DailyDungeon":
					{
						string dungeonId = call.Str("daily_dungeon_id");
						JsonObject dungeon = Row("DailyDungeonData", dungeonId);
						JsonObject state = DungeonState(call, dungeonId, now);
						if (dungeon == null || Text(dungeon, "MissionId") != missionId || !DungeonOpen(role, dungeon, now)
							|| Num(state, "count") >= DungeonRuns(call, dungeon) || Num(state, "cooldown_end") > now)
							throw new Refused(PreconditionFailed);
						SpendEnergy(role, "stamina", (long)Number(mission, "EnergyCost"));
						// A run counts when it starts; the next waits out the dungeon's cooldown (seconds).
						state["count"] = Num(state, "count") + 1;
						state["cooldown_end"] = now + (long)Number(dungeon, "CooldownTime");
						battle["story_id"] = dungeonId;
					}
					break;
				case "BossEvent":
					{
						string bossId = call.Str("event_boss_id");
						JsonObject boss = Row("EventData", bossId);
						JsonObject ev = BossEvent(call);
						JsonObject progress = ev["event_list"]?[(string)ev["event_id"]] as JsonObject;
						if (boss == null || Text(boss, "MissionId") != missionId || Text(boss, "EventId") != (string)ev["event_id"]
							|| progress?["boss_list"]?[bossId] == null || AsLong(ev["event_config_data"]?["end_time"]) <= now)
							throw new Refused(PreconditionFailed);
						SpendEnergy(role, "bp", (long)Number(boss, "BPCost"));
						battle["story_id"] = bossId;
					}
					break;
				case "TutorialMission":
					break;
				default:
					throw new Refused(PreconditionFailed);
			}

			JsonObject reply = StartLevel(call, missionId, level, battle);
			string broId = call.Str("aibro_id"), broRole = call.Str("aibro_role_id");
			JsonObject bro = string.IsNullOrEmpty(broId) ? null : Data.Player(call.Server, broId);
			if (bro != null && bro["roles"]?[broRole ?? string.Empty] != null)
				reply["aibro_data"] = new JsonObject
				{
					["aibro_attrs"] = FightAttrs(bro, broRole),
					["equipment"] = WornIds(bro["roles"][broRole] as JsonObject),
				};
			return reply;
		}

		/// <summary>A mission's level in QuestData: the row of its QuestConfigID, else of its id; refused where there is none.</summary>
		JsonObject QuestConfig(string questId, JsonObject mission)
		{
			JsonObject config = Row("QuestData", Text(mission, "QuestConfigID") ?? questId);
			if (!(config?["MissionConfigID"] is JsonArray))
				throw new Refused(PreconditionFailed);
			return config;
		}

		/// <summary>The reply of a battle_start: the level (quest_data) and the role's attributes and energy; the battle is kept for its end.</summary>
		JsonObject StartLevel(Call call, string questId, JsonObject config, JsonObject battle)
		{
			JsonArray scenes = (JsonArray)config["MissionConfigID"];
			battle["time_limit"] = Number(config, "TimeLimit");
			battle["hurt_limit"] = Number(config, "HurtLimit");
			Section(call.Player, "battle")[call.Role] = battle;
			return new JsonObject
			{
				["quest_data"] = new JsonObject { ["QuestID"] = questId, ["RandomSeed"] = _battleRandom.Next(), ["MissionConfigID"] = scenes.DeepClone() },
				["role_profile"] = new JsonObject { ["player_attrs"] = FightAttrs(call.Player, call.Role), ["energy"] = Section(RoleProfile(call), "energy").DeepClone() },
			};
		}

		/// <summary>
		/// mission.battle_end of the battle the role started: a won battle gives the mission's XP, SC and
		/// HC, the loot picked up, the rating (one star for the win, one each for the time, the damage taken
		/// and fighting alone), the story's best rating and the stories it unlocks, a boss event's VP; a lost
		/// one only counts. mission_result: wins and losses of the mission, its number, kind and chapter.
		/// </summary>
		JsonNode BattleEnd(Call call)
		{
			JsonObject battles = Section(call.Player, "battle");
			JsonObject battle = battles[call.Role] as JsonObject;
			if (battle == null || (string)battle["battle_type"] != call.Str("battle_type"))
				throw new Refused(PreconditionFailed);
			battles.Remove(call.Role);
			bool won = Flag(call.Body["succ"]);
			if ((string)battle["battle_type"] == "PVPAsync")
				return ArenaEnd(call, battle, won);

			JsonObject role = RoleProfile(call);
			string type = (string)battle["battle_type"], missionId = (string)battle["mission_id"], storyId = (string)battle["story_id"];
			JsonObject mission = Row("MissionData", missionId);
			JsonObject reply = new JsonObject();
			JsonArray counts = Section(Section(call.Player, "mission_counts"), call.Role)[missionId] as JsonArray;
			if (counts == null)
				Section(Section(call.Player, "mission_counts"), call.Role)[missionId] = counts = new JsonArray(0, 0);
			counts[won ? 0 : 1] = AsLong(counts[won ? 0 : 1]) + 1;
			string kind = type == "PlayerStory" ? "story" : type == "BossEvent" ? "event"
				: type == "DailyDungeon" ? Text(Row("DailyDungeonData", storyId), "Type") : type;
			JsonObject missionOut = new JsonObject
			{
				["mission_result"] = new JsonArray(AsLong(counts[0]), AsLong(counts[1]), (long)Number(mission, "KontagentId"), kind, (string)battle["chapter_id"] ?? string.Empty),
				["last_mission"] = new JsonObject { [missionId] = won },
			};
			Section(role, "mission")["last_mission"] = new JsonObject { [missionId] = won };
			reply["mission"] = missionOut;
			if (!won)
				return reply;

			JsonObject rating = call.Body["rating"] as JsonObject;
			double timeLimit = AsDouble(battle["time_limit"]), hurtLimit = AsDouble(battle["hurt_limit"]);
			bool inTime = timeLimit <= 0 || AsDouble(rating?["time"]) <= timeLimit;
			bool unhurt = hurtLimit <= 0 || AsDouble(rating?["hurt"]) <= hurtLimit;
			bool solo = Flag(rating?["solo"]);
			int rate = 1 + (inTime ? 1 : 0) + (unhurt ? 1 : 0) + (solo ? 1 : 0);
			reply["rating"] = new JsonObject { ["rate"] = rate, ["succ"] = true, ["time"] = inTime, ["time_limit"] = timeLimit, ["hurt"] = unhurt, ["hurt_limit"] = hurtLimit, ["solo"] = solo };

			MissionRewards(call, mission, reply);
			JsonArray looted = new JsonArray();
			if (call.Body["loot"] is JsonObject loot)
				foreach (KeyValuePair<string, JsonNode> item in loot)
				{
					long slot = GiveItem(call, item.Key, AsLong(item.Value), reply);
					if (slot > 0)
						looted.Add(new JsonObject { ["item_pos"] = slot, ["count"] = AsLong(item.Value) });
				}
			// the battle of a tutorial's story (the client's flag) also gives the level's TutorialLoot (QuestData)
			if (Flag(call.Body["tutorial"]) && Row("QuestData", Text(mission, "QuestConfigID") ?? missionId)?["TutorialLoot"] is JsonObject tutorialLoot)
				foreach (KeyValuePair<string, JsonNode> item in tutorialLoot)
					looted.Add(new JsonObject { ["item_pos"] = GiveItem(call, item.Key, AsLong(item.Value), reply), ["count"] = AsLong(item.Value) });
			reply["loot_items"] = looted;

			if (type == "PlayerStory")
			{
				JsonObject progress = Progress(role);
				if (rate > Num(progress, storyId))
					progress[storyId] = rate;
				UnlockStories(role);
				missionOut["mission_progress"] = progress.DeepClone();
			}
			else if (type == "RandomMission")
				(Section(role, "mission")["random_story"] as JsonObject)?.Remove((string)battle["chapter_id"] ?? string.Empty);
			else if (type == "BossEvent")
				reply["eventboss"] = BossDefeated(call, storyId);
			return reply;
		}

		/// <summary>mission.auto_battle: a story rated S fought again at once: its energy, its rewards and one item of its loot for the role's class.</summary>
		JsonNode AutoBattle(Call call)
		{
			JsonObject role = RoleProfile(call);
			string storyId = call.Str("story_id");
			string missionId = Text(Row("StoryData", storyId), "MissionId");
			JsonObject mission = Row("MissionData", missionId);
			// Auto combat is a VIP perk: a level up to the account's with UnlockAutoCombat (VIPManager.GetAutoCombatUnlockLevel).
			long vip = Num(GameInfo(call), "vip");
			bool unlocked = !Table("JsonData/VIPData").Any() || Table("JsonData/VIPData").Any(v => AsDouble(JsonValue.Create(v.Key)) <= vip && Number(v.Value as JsonObject, "UnlockAutoCombat") != 0);
			if (mission == null || Num(Progress(role), storyId) < 4 || !unlocked)
				throw new Refused(PreconditionFailed);
			SpendEnergy(role, "stamina", (long)Number(mission, "EnergyCost"));
			JsonObject reply = new JsonObject { ["energy"] = Section(role, "energy").DeepClone() };
			MissionRewards(call, mission, reply);
			List<string> loot = ((Column(mission, "chaseloot") as JsonArray) ?? new JsonArray()).OfType<JsonObject>()
				.Where(l => { string c = Text(l, "class"); return string.IsNullOrEmpty(c) || c == "all" || c == call.Role; })
				.Select(l => Text(l, "loot")).Where(id => id != null).ToList();
			JsonArray looted = new JsonArray();
			if (loot.Count > 0)
			{
				long slot = GiveItem(call, loot[_battleRandom.Next(loot.Count)], 1, reply);
				if (slot > 0)
					looted.Add(new JsonObject { ["item_pos"] = slot, ["count"] = 1 });
			}
			reply["loot_items"] = looted;
			return reply;
		}

		/// <summary>A won mission's XP (AddExp: levels as PlayerLevelAttributesData has them), SC and HC.</summary>
		void MissionRewards(Call call, JsonObject mission, JsonObject reply)
		{
			JsonObject info = Section(RoleProfile(call), "role_info");
			long level = Num(info, "level");
			AddExp(info, (long)Number(mission, "RewardExp"));
			Give(call, "sc", (long)Number(mission, "RewardSC"), reply);
			if (Number(mission, "RewardHC") > 0)
				Give(call, "hc", (long)Number(mission, "RewardHC"), reply);
			JsonObject infoOut = Section(reply, "role_info");
			infoOut["exp"] = Num(info, "exp");
			// any level in role_info is a level up to the client
			if (Num(info, "level") != level)
				infoOut["level"] = Num(info, "level");
			UnlockStories(RoleProfile(call));
		}

		/// <summary>The role's story progress (story id -> -1 unlocked, 0 new, 1..4 rating C..S).</summary>
		static JsonObject Progress(JsonObject role)
		{
			return Section(Section(role, "mission"), "mission_progress");
		}

		/// <summary>Stories not yet in the progress become new once the story they follow is rated and the role has their level.</summary>
		void UnlockStories(JsonObject role)
		{
			JsonObject progress = Progress(role);
			long level = Num(role["role_info"] as JsonObject, "level");
			foreach (KeyValuePair<string, JsonNode> story in Table("JsonData/StoryData"))
			{
				string after = Text(story.Value as JsonObject, "UnlockStory");
				if (progress[story.Key] == null && (string.IsNullOrEmpty(after) || Num(progress, after) >= 1)
					&& level >= (long)Number(story.Value as JsonObject, "UnlockLevel"))
					progress[story.Key] = 0;
			}
		}

		/// <summary>
		/// mission.refresh_random_story: a bonus mission for the chapter, one of its stories' missions at
		/// random, shown for an hour; paid with the chapter's RefreshHC unless forced (the tutorial's).
		/// </summary>
		JsonNode RefreshRandomStory(Call call)
		{
			string chapterId = call.Str("chapter_id");
			List<KeyValuePair<string, JsonNode>> stories = Table("JsonData/StoryData").Where(s => Text(s.Value as JsonObject, "Chapter") == chapterId).ToList();
			if (Row("ChapterData", chapterId) == null || stories.Count == 0)
				throw new Refused(PreconditionFailed);
			JsonObject reply = new JsonObject();
			if (call.Long("force") == 0)
				Pay(call, "hc", (long)Number(Row("ChapterData", chapterId), "RefreshHC"), reply);
			KeyValuePair<string, JsonNode> story = stories[_battleRandom.Next(stories.Count)];
			JsonObject offered = Section(Section(RoleProfile(call), "mission"), "random_story");
			offered[chapterId] = new JsonArray(Text(story.Value as JsonObject, "MissionId"), story.Key, Now() + RandomStorySeconds);
			reply["mission"] = new JsonObject { ["random_story"] = offered.DeepClone() };
			return reply;
		}

		// ---- daily dungeons ----

		/// <summary>dungeon.daily_dungeon: the dungeons open to the role today, each with its cooldown left (seconds) and its runs left.</summary>
		JsonNode DailyDungeons(Call call)
		{
			JsonObject role = RoleProfile(call);
			long now = Now();
			JsonObject list = new JsonObject();
			foreach (KeyValuePair<string, JsonNode> dungeon in Table("JsonData/DailyDungeonData"))
			{
				JsonObject row = dungeon.Value as JsonObject;
				if (!DungeonOpen(role, row, now))
					continue;
				JsonObject state = DungeonState(call, dungeon.Key, now);
				list[dungeon.Key] = new JsonObject
				{
					["cooldown_time"] = (double)Math.Max(0, Num(state, "cooldown_end") - now),
					["remain_count"] = (double)Math.Max(0, DungeonRuns(call, row) - Num(state, "count")),
				};
			}
			return list;
		}

		/// <summary>dungeon.clear_cooldown: ends a dungeon's cooldown for its CooldownHc.</summary>
		JsonNode ClearDungeonCooldown(Call call)
		{
			string dungeonId = call.Str("daily_dungeon_id");
			JsonObject dungeon = Row("DailyDungeonData", dungeonId);
			long now = Now();
			JsonObject state = DungeonState(call, dungeonId, now);
			if (dungeon == null || Num(state, "cooldown_end") <= now)
				throw new Refused(PreconditionFailed);
			JsonObject reply = new JsonObject();
			Pay(call, "hc", (long)Number(dungeon, "CooldownHc"), reply);
			state["cooldown_end"] = 0;
			return reply;
		}

		/// <summary>A dungeon's runs a day: its DailyLimits and those the account's VIP level adds (VIPData's column of the dungeon's Type).</summary>
		long DungeonRuns(Call call, JsonObject dungeon)
		{
			JsonObject vip = Row("VIPData", Num(GameInfo(call), "vip").ToString());
			return (long)Number(dungeon, "DailyLimits") + (long)Number(vip, Text(dungeon, "Type") ?? string.Empty);
		}

		/// <summary>Open to the role: from EnableLevel, before DisableLevel, on OpenWeekDays (1 Monday .. 7 Sunday) where given.</summary>
		static bool DungeonOpen(JsonObject role, JsonObject dungeon, long now)
		{
			long level = Num(role["role_info"] as JsonObject, "level");
			long disable = (long)Number(dungeon, "DisableLevel");
			string days = Text(dungeon, "OpenWeekDays");
			string today = (((int)DateTimeOffset.FromUnixTimeSeconds(now).DayOfWeek + 6) % 7 + 1).ToString();
			return level >= (long)Number(dungeon, "EnableLevel") && (disable <= 0 || level < disable)
				&& (string.IsNullOrEmpty(days) || days.Split(',', ' ', ';').Contains(today));
		}

		/// <summary>The role's runs of a dungeon today and the end of its cooldown; a new day starts with none.</summary>
		JsonObject DungeonState(Call call, string dungeonId, long now)
		{
			JsonObject states = Section(Section(call.Player, "daily_dungeon"), call.Role);
			string day = DateTimeOffset.FromUnixTimeSeconds(now).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			JsonObject state = Section(states, dungeonId ?? string.Empty);
			if ((string)state["day"] != day)
			{
				state["day"] = day;
				state["count"] = 0;
			}
			return state;
		}

		// ---- the arena ----

		/// <summary>The arena's season now: a week from Monday 00:00 UTC, fought until two hours before the next begins.</summary>
		public static JsonObject Season(long now)
		{
			DateTime day = DateTimeOffset.FromUnixTimeSeconds(now).UtcDateTime.Date;
			long start = new DateTimeOffset(day.AddDays(-(((int)day.DayOfWeek + 6) % 7)), TimeSpan.Zero).ToUnixTimeSeconds();
			return new JsonObject
			{
				["tournament_id"] = "t" + DateTimeOffset.FromUnixTimeSeconds(start).ToString("yyyyMMdd", CultureInfo.InvariantCulture),
				["start_time"] = start,
				["end_time"] = start + 7 * 86400 - 7200,
				["next_start_time"] = start + 7 * 86400,
			};
		}

		/// <summary>A role's arena data (pvp_info), begun anew in each season.</summary>
		static JsonObject ArenaInfo(JsonObject player, string role)
		{
			JsonObject profile = Section(Section(player, "roles"), role);
			JsonObject info = Section(profile, "pvp_info");
			string season = (string)Season(Now())["tournament_id"];
			if ((string)info["current_tid"] != season || !(info["tournament_data"] is JsonObject))
			{
				info["current_tid"] = season;
				info["tournament_data"] = new JsonObject { ["score"] = ArenaStartScore, ["total_count"] = 0, ["win_count"] = 0, ["achievement_reward"] = new JsonObject(), ["progress"] = new JsonObject() };
			}
			profile["pvp_config"] = Season(Now());
			return info;
		}

		static JsonObject ArenaData(JsonObject player, string role)
		{
			return (JsonObject)ArenaInfo(player, role)["tournament_data"];
		}

		/// <summary>A role's combat log (event id -> record), newest kept.</summary>
		static JsonObject ArenaRecords(JsonObject player, string role)
		{
			return Section(Section(player, "pvp_records"), role);
		}

		/// <summary>The place of a score among the season's scores of the server's roles (1 the best).</summary>
		long ArenaRank(string server, long score)
		{
			string season = (string)Season(Now())["tournament_id"];
			long better = 0;
			foreach (JsonObject player in Data.Players(server))
				foreach (KeyValuePair<string, JsonNode> role in (player["roles"] as JsonObject) ?? new JsonObject())
				{
					JsonObject info = role.Value?["pvp_info"] as JsonObject;
					if ((string)info?["current_tid"] == season && Num(info["tournament_data"] as JsonObject, "score") > score)
						better++;
				}
			return better + 1;
		}

		/// <summary>
		/// pvp.match_making: the opponents offered (kept until their refresh time): roles of the store's
		/// other players that have the arena's level, at random, and AI bros (AIBroData: the player's own
		/// class attributes scaled by PSRatio) where too few; the player's score and rank.
		/// </summary>
		JsonNode MatchMaking(Call call)
		{
			long now = Now();
			JsonObject season = Season(now);
			JsonObject mine = ArenaData(call.Player, call.Role);
			JsonObject match = Section(Section(call.Player, "pvp_match"), call.Role);
			if (Num(match, "next_refresh_time") <= now || (string)match["tournament_id"] != (string)season["tournament_id"])
			{
				JsonArray players = new JsonArray();
				long unlock = (long)Setting("pvp_unlock_level", 0);
				List<JsonObject> others = Data.Players(call.Server).Where(p => p != call.Player).ToList();
				var candidates = others.SelectMany(p => ((p["roles"] as JsonObject) ?? new JsonObject())
					.Where(r => Num(r.Value?["role_info"] as JsonObject, "level") >= unlock && r.Value?["role_info"] != null)
					.Select(r => new { Player = p, Role = r.Key })).OrderBy(c => _battleRandom.Next()).Take(ArenaOpponents).ToList();
				foreach (var c in candidates)
					players.Add(PlayerOffer(call.Server, c.Player, c.Role));
				List<KeyValuePair<string, JsonNode>> bros = Table("JsonData/AIBroData").ToList();
				string[] classes = { "warrior", "assassin", "mage", "paladin" };
				for (int i = players.Count; i < ArenaOpponents && bros.Count > 0; i++)
				{
					KeyValuePair<string, JsonNode> bro = bros[_battleRandom.Next(bros.Count)];
					double ratio = Number(bro.Value as JsonObject, "PSRatio");
					JsonObject offer = Opponent("aibro" + bro.Key, classes[_battleRandom.Next(classes.Length)], new JsonObject { ["nickname"] = "AI Bro " + bro.Key },
						(long)(Num(Section(RoleProfile(call), "role_info"), "ps") * ratio), Num(mine, "score"), 0);
					offer["ratio"] = ratio;
					players.Add(offer);
				}
				match["tournament_id"] = (string)season["tournament_id"];
				match["players"] = players;
				match["next_refresh_time"] = now + ArenaRefreshSeconds;
			}
			return new JsonObject
			{
				["pvp_config"] = season,
				["players"] = new JsonArray(((JsonArray)match["players"]).OfType<JsonObject>().Select(p => (JsonNode)new JsonObject { ["owner_id"] = p["owner_id"].DeepClone(), ["extra_data"] = OfferNow(call.Server, p)["extra_data"].DeepClone() }).ToArray()),
				["rank_info"] = new JsonObject { ["score"] = Num(mine, "score"), ["score_rank"] = ArenaRank(call.Server, Num(mine, "score")) },
				["next_refresh_time"] = Num(match, "next_refresh_time"),
			};
		}

		/// <summary>A player's role as an opponent: its power, score and rank now.</summary>
		JsonObject PlayerOffer(string server, JsonObject player, string role)
		{
			long score = Num(ArenaData(player, role), "score");
			return Opponent((string)player["player_id"], role, player["game_info"] as JsonObject, Num(player["roles"][role]["role_info"] as JsonObject, "ps"), score, ArenaRank(server, score));
		}

		/// <summary>An opponent kept offered, as it stands now: a player's role after the fights since (a revenge moves its
		/// score), an AI bro as it was offered.</summary>
		JsonObject OfferNow(string server, JsonObject offer)
		{
			string owner = (string)offer["owner_id"];
			int cut = owner.LastIndexOf('_');
			JsonObject player = offer["ratio"] == null ? Data.Player(server, owner.Substring(0, cut)) : null;
			return player?["roles"]?[owner.Substring(cut + 1)] != null ? PlayerOffer(server, player, owner.Substring(cut + 1)) : offer;
		}

		static JsonObject Opponent(string playerId, string role, JsonObject gameInfo, long ps, long score, long rank)
		{
			return new JsonObject
			{
				["owner_id"] = playerId + "_" + role,
				["extra_data"] = new JsonObject { ["ps"] = ps, ["score"] = score, ["score_rank"] = rank, ["nickname"] = (string)gameInfo?["nickname"] ?? playerId, ["vip"] = Num(gameInfo, "vip") },
			};
		}

		/// <summary>
		/// battle_start of the arena: an opponent offered by the match making, or the attacker of a lost
		/// defence still in its revenge time; one AP; the arena's level with the opponent (its attributes,
		/// skills and worn gear) in the first trigger's wave.
		/// </summary>
		JsonNode ArenaStart(Call call)
		{
			long now = Now();
			if (AsLong(Season(now)["end_time"]) <= now)
				throw new Refused(PreconditionFailed);
			string oppoId = call.Str("pvp_player_id"), oppoRole = call.Str("pvp_role_id"), eventId = call.Str("pvp_event_id");
			bool revenge = call.Long("is_revenge") != 0;
			JsonObject offer = (Section(Section(call.Player, "pvp_match"), call.Role)["players"] as JsonArray)?.OfType<JsonObject>()
				.FirstOrDefault(p => (string)p["owner_id"] == oppoId + "_" + oppoRole);
			JsonObject record = revenge ? ArenaRecords(call.Player, call.Role)[eventId ?? string.Empty] as JsonObject : null;
			if (revenge ? record == null || (string)record["oppo_pid"] != oppoId || Flag(record["result"]) || Flag(record["attacked"]) || Flag(record["revenged"])
					|| AsLong(record["combat_time"]) + RevengeMinutes * 60 <= now
				: offer == null)
				throw new Refused(PreconditionFailed);
			JsonObject oppo = Data.Player(call.Server, oppoId);
			if (offer?["ratio"] == null && oppo?["roles"]?[oppoRole ?? string.Empty] == null)
				throw new Refused(PreconditionFailed);
			JsonObject level = QuestConfig(ArenaQuest, null);
			SpendEnergy(RoleProfile(call), "ap", ArenaApCost);

			// one opponent, who drops nothing (the level reads one loot entry per enemy)
			JsonObject group = new JsonObject { ["Amount"] = 1, ["DelayMin"] = 0.0, ["DelayMax"] = 0.0, ["BornPoint"] = 0, ["Loot"] = new JsonArray(new JsonObject()) };
			JsonObject attrs;
			if (oppo != null)
			{
				attrs = FightAttrs(oppo, oppoRole);
				JsonObject profile = (JsonObject)oppo["roles"][oppoRole];
				group["SkillList"] = (profile["skill"]?["skill_data"] as JsonObject)?.DeepClone() ?? new JsonObject();
				group["Equipment"] = WornIds(profile);
			}
			else
			{
				// An AI bro: the player's own attributes for the bro's class, scaled by its PSRatio.
				attrs = FightAttrs(call.Player, call.Role, AsDouble(offer["ratio"]), oppoRole);
			}
			attrs["ActorId"] = oppoRole + "_pvp";
			group["Attrs"] = attrs;

			JsonObject battle = new JsonObject
			{
				["battle_type"] = "PVPAsync", ["oppo_pid"] = oppoId, ["oppo_role_id"] = oppoRole, ["is_revenge"] = revenge ? 1 : 0, ["pvp_event_id"] = eventId,
				["oppo_nickname"] = oppo != null ? (string)oppo["game_info"]?["nickname"] ?? oppoId : (string)offer["extra_data"]["nickname"],
				["oppo_ps"] = oppo != null ? Num(oppo["roles"][oppoRole]["role_info"] as JsonObject, "ps") : Num(offer["extra_data"] as JsonObject, "ps"),
				["oppo_score"] = oppo != null ? Num(ArenaData(oppo, oppoRole), "score") : Num(offer["extra_data"] as JsonObject, "score"),
			};
			JsonObject reply = StartLevel(call, ArenaQuest, level, battle);
			JsonObject scene = ((JsonArray)reply["quest_data"]["MissionConfigID"])[0] as JsonObject;
			JsonObject waves = Section(Section(scene, "TriggerGroupID"), "EnemyTrigger");
			string trigger = (string)(scene["TriggerGroupID"]["TriggerConfig"]?["TRTD"] as JsonArray)?.OfType<JsonObject>().FirstOrDefault()?["TName"] ?? "opponent";
			if (!(waves[trigger] is JsonArray wave))
				waves[trigger] = wave = new JsonArray();
			wave.Add(group);
			return reply;
		}

		/// <summary>
		/// battle_end of the arena: the attacker's and a real defender's scores move by Elo, both get a
		/// record in their combat log (the defender's may be revenged), a revenge marks its record and counts
		/// toward the revenge achievement (PVPRevenge); pvp_result shows both sides before and after.
		/// </summary>
		JsonNode ArenaEnd(Call call, JsonObject battle, bool won)
		{
			long now = Now();
			string oppoId = (string)battle["oppo_pid"], oppoRole = (string)battle["oppo_role_id"];
			JsonObject oppo = Data.Player(call.Server, oppoId);
			JsonObject mine = ArenaData(call.Player, call.Role);
			JsonObject theirs = oppo != null ? ArenaData(oppo, oppoRole) : new JsonObject { ["score"] = Num(battle, "oppo_score") };
			long myScore = Num(mine, "score"), theirScore = Num(theirs, "score");
			long myRank = ArenaRank(call.Server, myScore), theirRank = oppo != null ? ArenaRank(call.Server, theirScore) : 0;
			long delta = (long)Math.Round(ArenaScoreFactor * ((won ? 1 : 0) - 1 / (1 + Math.Pow(10, (theirScore - myScore) / 400.0))));
			mine["score"] = Math.Max(0, myScore + delta);
			mine["total_count"] = Num(mine, "total_count") + 1;
			mine["win_count"] = Num(mine, "win_count") + (won ? 1 : 0);
			JsonObject progress = Section(mine, "progress");
			progress["PVPWinMatch"] = Num(mine, "win_count");
			progress["PVPScore"] = Num(mine, "score");
			if (oppo != null)
				theirs["score"] = Math.Max(0, theirScore - delta);

			JsonObject me = GameInfo(call);
			long myPs = Num(Section(RoleProfile(call), "role_info"), "ps");
			AddRecord(call.Player, call.Role, oppoId, (string)battle["oppo_nickname"], oppoRole, Num(battle, "oppo_ps"), won, myScore, Num(mine, "score"), myRank, ArenaRank(call.Server, Num(mine, "score")), true, now);
			if (oppo != null)
				AddRecord(oppo, oppoRole, (string)call.Player["player_id"], (string)me["nickname"], call.Role, myPs, !won, theirScore, Num(theirs, "score"), theirRank, ArenaRank(call.Server, Num(theirs, "score")), false, now);
			if (Num(battle, "is_revenge") != 0 && ArenaRecords(call.Player, call.Role)[(string)battle["pvp_event_id"]] is JsonObject revenged)
			{
				revenged["revenged"] = 1;
				progress["PVPRevenge"] = Num(progress, "PVPRevenge") + 1;
			}

			return new JsonObject
			{
				["pvp_result"] = new JsonObject
				{
					["succ"] = won,
					["is_revenge"] = Num(battle, "is_revenge"),
					["attack"] = new JsonObject { ["nickname"] = (string)me["nickname"], ["rank"] = ArenaRank(call.Server, Num(mine, "score")), ["score"] = Num(mine, "score"), ["origin_score"] = myScore },
					["defence"] = new JsonObject { ["nickname"] = (string)battle["oppo_nickname"], ["rank"] = oppo != null ? ArenaRank(call.Server, Num(theirs, "score")) : 0, ["score"] = Num(theirs, "score"), ["origin_score"] = theirScore },
				},
				["pvp_info"] = ArenaInfo(call.Player, call.Role).DeepClone(),
				["energy"] = Section(RoleProfile(call), "energy").DeepClone(),
			};
		}

		void AddRecord(JsonObject player, string role, string oppoId, string oppoName, string oppoRole, long oppoPs, bool won, long originScore, long score, long originRank, long rank, bool attacked, long now)
		{
			JsonObject records = ArenaRecords(player, role);
			records["e" + Data.NextId()] = new JsonObject
			{
				["oppo_pid"] = oppoId, ["oppo_nickname"] = oppoName, ["oppo_role_id"] = oppoRole, ["oppo_ps"] = oppoPs, ["result"] = won,
				["origin_score"] = originScore, ["score"] = score, ["origin_rank"] = originRank, ["rank"] = rank,
				["attacked"] = attacked ? 1 : 0, ["revenged"] = 0, ["combat_time"] = now,
			};
			foreach (string old in records.OrderByDescending(r => AsLong(r.Value["combat_time"])).Skip(ArenaRecordsKept).Select(r => r.Key).ToList())
				records.Remove(old);
		}

		/// <summary>pvp.claim_reward: an arena achievement (PVPAchievementData) reached in this season and not yet claimed.</summary>
		JsonNode ClaimArenaAchievement(Call call)
		{
			JsonObject info = ArenaInfo(call.Player, call.Role);
			if (call.Str("tournament_id") != (string)info["current_tid"])
				throw new Refused(PreconditionFailed);
			JsonObject reply = new JsonObject();
			ClaimAchievement(call, "PVPAchievementData", null, (JsonObject)info["tournament_data"], reply);
			reply["pvp_info"] = info.DeepClone();
			reply["pvp_config"] = Season(Now());
			return reply;
		}

		// ---- boss events ----

		/// <summary>
		/// The role's boss event (eventboss as the client reads it): the latest enabled "Event" live op
		/// (LiveOpsData, UTC) that has begun and whose id names bosses in EventData, with the role's bosses
		/// reached (the first ones open), VP and achievement progress; event_id empty when there is none.
		/// </summary>
		JsonObject BossEvent(Call call)
		{
			JsonObject role = RoleProfile(call);
			JsonObject ev = Section(role, "eventboss");
			long now = Now();
			JsonObject[] bosses = Table("JsonData/EventData").Select(b => b.Value as JsonObject).ToArray();
			JsonObject op = Table("JsonData/LiveOpsData").Select(o => o.Value as JsonObject)
				.Where(o => Text(o, "LiveOpType") == "Event" && Number(o, "IsEnable") == 1 && OpTime(o, "StartTime") <= now
					&& bosses.Any(b => Text(b, "EventId") == Text(o, "LiveOpId")))
				.OrderByDescending(o => OpTime(o, "StartTime")).FirstOrDefault();
			if (op == null)
			{
				ev["event_id"] = string.Empty;
				return ev;
			}
			string eventId = Text(op, "LiveOpId");
			ev["event_id"] = eventId;
			ev["event_config_data"] = new JsonObject { ["title"] = Text(op, "Title"), ["start_time"] = OpTime(op, "StartTime"), ["end_time"] = OpTime(op, "EndTime") };
			JsonObject mine = Section(Section(ev, "event_list"), eventId);
			if (mine["boss_list"] == null)
			{
				mine["achievement_reward"] = new JsonObject();
				mine["total_vp"] = 0;
				mine["progress"] = new JsonObject();
				mine["boss_list"] = new JsonObject();
				foreach (KeyValuePair<string, JsonNode> boss in Table("JsonData/EventData"))
					if (Text(boss.Value as JsonObject, "EventId") == eventId && string.IsNullOrEmpty(Text(boss.Value as JsonObject, "UnlockEventID")))
						mine["boss_list"][boss.Key] = 0;
			}
			return ev;
		}

		/// <summary>A boss beaten: its count, the bosses it opens, its VPReward to the event's VP; progress EventVPScore (VP) and EventKills (bosses beaten).</summary>
		JsonNode BossDefeated(Call call, string bossId)
		{
			JsonObject ev = BossEvent(call);
			JsonObject mine = (JsonObject)ev["event_list"][(string)ev["event_id"]];
			JsonObject list = Section(mine, "boss_list");
			list[bossId] = Num(list, bossId) + 1;
			foreach (KeyValuePair<string, JsonNode> boss in Table("JsonData/EventData"))
				if (Text(boss.Value as JsonObject, "UnlockEventID") == bossId && list[boss.Key] == null)
					list[boss.Key] = 0;
			long vp = (long)Number(Row("EventData", bossId), "VPReward");
			mine["total_vp"] = Num(mine, "total_vp") + vp;
			JsonObject progress = Section(mine, "progress");
			progress["EventVPScore"] = Num(progress, "EventVPScore") + vp;
			progress["EventKills"] = Num(progress, "EventKills") + 1;
			return ev.DeepClone();
		}

		/// <summary>raidboss.claim_achievement_reward: an achievement (EventAchievementData) of the role's event, reached and not yet claimed.</summary>
		JsonNode ClaimBossEventAchievement(Call call)
		{
			JsonObject ev = BossEvent(call);
			string eventId = (string)ev["event_id"];
			if (string.IsNullOrEmpty(eventId) || call.Str("event_id") != eventId)
				throw new Refused(PreconditionFailed);
			JsonObject reply = new JsonObject();
			ClaimAchievement(call, "EventAchievementData", eventId, (JsonObject)ev["event_list"][eventId], reply);
			reply["eventboss"] = ev.DeepClone();
			return reply;
		}

		/// <summary>
		/// Claims the achievement of call's achievement_id from the table (of the event, where given) for
		/// its progress holder (progress by AchievementType, achievement_reward by id): its reward, as
		/// AchievementData.GetRewardItem picks it (the only one, else the first for the role's class).
		/// </summary>
		void ClaimAchievement(Call call, string table, string eventId, JsonObject holder, JsonObject reply)
		{
			string id = call.Str("achievement_id");
			JsonObject row = Table("JsonData/" + table).Select(a => a.Value as JsonObject).FirstOrDefault(a => Text(a, "AchievementId") == id);
			JsonObject claimed = Section(holder, "achievement_reward");
			if (row == null || (eventId != null && Text(row, "EventId") != eventId) || claimed[id] != null
				|| Num(holder["progress"] as JsonObject, Text(row, "AchievementType") ?? string.Empty) < (long)Number(row, "ScoreRequired"))
				throw new Refused(PreconditionFailed);
			JsonObject[] rewards = ((Column(row, "reward_list") as JsonArray) ?? new JsonArray()).OfType<JsonObject>().ToArray();
			JsonObject reward = rewards.Length == 1 ? rewards[0]
				: rewards.FirstOrDefault(r => { string c = Text(r, "class"); return c == call.Role || c == "all" || !new[] { "warrior", "assassin", "mage", "paladin" }.Contains(c); });
			if (reward != null)
				GiveItem(call, Text(reward, "item_id"), (long)Number(reward, "count"), reply);
			claimed[id] = Now();
		}

		/// <summary>A time of LiveOpsData ("year,month,day,hour,minute,second", UTC) as a timestamp.</summary>
		static long OpTime(JsonObject op, string key)
		{
			int[] p = (Text(op, key) ?? "1970,1,1,0,0,0").Split(',').Select(s => int.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToArray();
			return new DateTimeOffset(p[0], p[1], p[2], p[3], p[4], p[5], TimeSpan.Zero).ToUnixTimeSeconds();
		}

		// ---- the role's attributes, energy, currencies and items ----

		/// <summary>A role's fighting attributes as a battle spawns it (CombatAttrs: its level's for its class, or for cls where given, and its gear's), times scale.</summary>
		JsonObject FightAttrs(JsonObject player, string role, double scale = 1, string cls = null)
		{
			JsonObject attrs = CombatAttrs((player?["roles"]?[role ?? string.Empty] as JsonObject) ?? new JsonObject(), cls ?? role ?? string.Empty);
			foreach (string name in attrs.Select(a => a.Key).ToList())
				attrs[name] = Math.Round(AsDouble(attrs[name]) * scale);
			return attrs;
		}

		/// <summary>
		/// Spends an energy ("stamina", "bp", "ap") of the role after adding what has come back since its
		/// last restore (EnergyData: RecoverAmount each RecoverInterval minutes, up to its max); refuses when
		/// short. The restore clock starts when energy falls from full.
		/// </summary>
		void SpendEnergy(JsonObject role, string kind, long amount)
		{
			JsonObject energy = Section(role, "energy");
			JsonObject row = Row("EnergyData", kind);
			long now = Now(), cur = Num(energy, "_" + kind), max = Num(energy, "max_" + kind), last = Num(energy, kind + "_recover_time");
			long step = (long)Number(row, "RecoverInterval") * 60, gain = (long)Number(row, "RecoverAmount");
			if (cur < max && last > 0 && step > 0)
			{
				long times = (now - last) / step;
				cur = Math.Min(max, cur + times * gain);
				last += times * step;
			}
			if (cur < amount)
				throw new Refused(PreconditionFailed);
			if (cur >= max || last <= 0)
				last = now;
			energy["_" + kind] = cur - amount;
			energy[kind + "_recover_time"] = last;
		}

		/// <summary>Takes amount of "hc" (the account's) or "sc" (the role's); refuses when short.</summary>
		void Pay(Call call, string currency, long amount, JsonObject reply)
		{
			JsonObject holder = currency == "hc" ? GameInfo(call) : Section(RoleProfile(call), "role_info");
			if (Num(holder, currency) < amount)
				throw new Refused(PreconditionFailed);
			Give(call, currency, -amount, reply);
		}

		/// <summary>Gives an item (or "hc", "sc") as Give does; returns the slot it went to, 0 for a currency.</summary>
		long GiveItem(Call call, string itemId, long count, JsonObject reply)
		{
			// what the tables do not know (a loot id the client made up) is not given
			if (string.IsNullOrEmpty(itemId) || count <= 0 || (itemId != "hc" && itemId != "sc" && ItemRow(itemId) == null))
				return 0;
			Give(call, itemId, count, reply);
			return Section(Section(RoleProfile(call), "inventory"), "item").Where(i => (string)i.Value?["id"] == itemId)
				.Select(i => long.Parse(i.Key, CultureInfo.InvariantCulture)).DefaultIfEmpty(0).Max();
		}

		// ---- the game's tables (the same helpers as RoutesStore's, over RoutesAccount's Table) ----

		/// <summary>A row of a data table (JsonData/&lt;table&gt;) by its key, or null.</summary>
		JsonObject Row(string table, string key)
		{
			return key == null ? null : Table("JsonData/" + table)[key] as JsonObject;
		}

		/// <summary>An item's row: the client joins GearData, MaterialData and CrystalData into one item list.</summary>
		JsonObject ItemRow(string itemId)
		{
			return Row("GearData", itemId) ?? Row("MaterialData", itemId) ?? Row("CrystalData", itemId);
		}

		/// <summary>A row's column, its name matched in any case as the client's parsers do; null where missing.</summary>
		static JsonNode Column(JsonObject row, string name)
		{
			return row?.FirstOrDefault(c => string.Equals(c.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
		}

		/// <summary>A numeric column (numbers and numeric text both), 0 where missing.</summary>
		static double Number(JsonObject row, string name)
		{
			JsonNode node = Column(row, name);
			return node == null ? 0 : double.Parse(node.ToString(), CultureInfo.InvariantCulture);
		}

		static string Text(JsonObject row, string name)
		{
			return Column(row, name)?.ToString();
		}

		/// <summary>PlayerBasicData's Value of a setting ("level_limit", "energy_limit" ...), or fallback where it has none.</summary>
		double Setting(string key, double fallback)
		{
			JsonObject row = Row("PlayerBasicData", key);
			return row == null ? fallback : Number(row, "Value");
		}

		static bool Flag(JsonNode node)
		{
			if (node == null)
				return false;
			switch (node.GetValueKind())
			{
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Number: return AsDouble(node) != 0;
				case JsonValueKind.String: return (string)node == "1" || string.Equals((string)node, "true", StringComparison.OrdinalIgnoreCase);
				default: return false;
			}
		}

		static double AsDouble(JsonNode node)
		{
			if (node == null)
				return 0;
			// Read from the text: a number made in code keeps its own type, one parsed from JSON does not.
			return double.Parse(node.GetValueKind() == JsonValueKind.String ? (string)node : node.ToJsonString(), CultureInfo.InvariantCulture);
		}

		static long AsLong(JsonNode node)
		{
			return (long)AsDouble(node);
		}
	}
}

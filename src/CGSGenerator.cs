/*
 * Builds request messages for a game server as Hashtables. Every static method creates a new
 * table, writes a "messageType" string in "category.action" form, adds that message's payload keys
 * and returns the table without sending anything. The class has no fields and its methods do not
 * call each other, so no state is shared and they can be called in any order. Most builders only
 * copy their arguments into the table. MissionEnd also reads the LevelManager and TutorialManager
 * singletons at call time.
 */
using System;
using System.Collections;

public class CGSGenerator
{
    /// <summary>
    /// The member names are lowercase because ReforgeGear sends type.ToString() as the "action"
    /// value. Renaming a member changes the string the server receives; for example,
    /// ReforgeType.save goes out as "save".
    /// </summary>
    public enum ReforgeType
    {
        preview,
            save,
            cancel
    }

    public CGSGenerator()
    {
    }

    /// <summary>
    /// The part name is lowercased with the current culture, so "Weapon" is sent as "weapon". A
    /// null name throws NullReferenceException before any table is returned.
    /// </summary>
    public static Hashtable TrainPart(string partName)
    {
        var param = new Hashtable();
        param["messageType"] = "training.upgrade";
        param["equipment_part"] = partName.ToLower();
        return param;
    }

    /// <summary>
    /// The arguments become a nested table stored under "item_to_buy" rather than top-level keys.
    /// </summary>
    public static Hashtable BuyMaterials(params object[] args)
    {
        var param = new Hashtable();
        param["messageType"] = "store.buy_material";
        Hashtable data = new Hashtable();
        // The arguments are read as alternating key and value pairs. BuyMaterials("a", 3, "b", 5)
        // visits i = 0 and then i = 2 and yields {a: 3, b: 5}. The count must be even, because an
        // odd count makes args[i + 1] read past the end and throw IndexOutOfRangeException. A
        // repeated key goes through the indexer, so its last value wins.
        for (int i = 0; i < args.Length; i += 2)
        {
            data[args[i]] = args[i + 1];
        }
        param["item_to_buy"] = data;
        return param;
    }

    /// <summary>
    /// count goes out as an int and costType as given; neither is range-checked here.
    /// </summary>
    public static Hashtable BuyGacha(string gachaId, int count, string costType)
    {
        var param = new Hashtable();
        param["messageType"] = "gacha.buy_gacha";
        param["gacha_id"] = gachaId;
        param["count"] = count;
        param["cost_type"] = costType;
        return param;
    }

    public static Hashtable RefreshEnergyExchange()
    {
        var param = new Hashtable();
        param["messageType"] = "store.refresh_energy_info";
        return param;
    }

    public static Hashtable RefreshSCExchange()
    {
        var param = new Hashtable();
        param["messageType"] = "store.refresh_sc_info";
        return param;
    }

    public static Hashtable BuyGearSet(string setId, string itemId)
    {
        var param = new Hashtable();
        param["messageType"] = "store.buy_gear_set";
        param["set_id"] = setId;
        param["item_id"] = itemId;
        return param;
    }

    /// <summary>
    /// The slot goes out as its decimal string, so slot 3 becomes "3", while the action is the enum
    /// member's name.
    /// </summary>
    public static Hashtable ReforgeGear(int slot, ReforgeType type)
    {
        var param = new Hashtable();
        param["messageType"] = "equipment.equipment_reforge";
        param["item_pos"] = slot.ToString();
        param["action"] = type.ToString();
        return param;
    }

    /// <summary>
    /// sellDict and changeEquip are stored by reference, not copied. Changes the caller makes to
    /// them before the table is serialized appear in the message. The slot is sent as a string, as
    /// in ReforgeGear.
    /// </summary>
    public static Hashtable BreakDownGear(Hashtable sellDict, ArrayList changeEquip, int slot)
    {
        Hashtable parameters = new Hashtable();
        parameters["messageType"] = "equipment.equipment_breakdown";
        parameters["item_pos"] = slot.ToString();
        parameters["item_to_sell"] = sellDict;
        parameters["new_equip"] = changeEquip;
        return parameters;
    }

    /// <summary>
    /// Sends the same two payload keys as BreakDownGear, without "item_pos", under the
    /// "store.inventory" type.
    /// </summary>
    public static Hashtable InventoryChange(Hashtable sellDict, ArrayList changeEquip)
    {
        Hashtable parameters = new Hashtable();
        parameters["messageType"] = "store.inventory";
        parameters["item_to_sell"] = sellDict;
        parameters["new_equip"] = changeEquip;
        return parameters;
    }


    #region Cheat Command

    /// <summary>
    /// These builders use Hashtable.Add instead of the indexer. Each key is added once to a fresh
    /// table, so Add never meets a duplicate here.
    /// </summary>
    public static Hashtable TestBuyHC(int count)
    {
        Hashtable parameters = new Hashtable();
        parameters.Add("messageType", "test.buy_hc");
        parameters.Add("num", count);
        return parameters;
    }

    public static Hashtable TestBuySC(int count)
    {
        Hashtable parameters = new Hashtable();
        parameters.Add("messageType", "test.buy_sc");
        parameters.Add("num", count);
        return parameters;
    }

    public static Hashtable TestExp(int count)
    {
        Hashtable parameters = new Hashtable();
        parameters.Add("messageType", "test.add_exp");
        parameters.Add("num", count);
        return parameters;
    }

    public static Hashtable TestChangeStamina(int count)
    {
        Hashtable parameters = new Hashtable();
        parameters.Add("messageType", "test.change_stamina");
        parameters.Add("num", count);
        return parameters;
    }

    public static Hashtable TestChangeBp(int count)
    {
        Hashtable parameters = new Hashtable();
        parameters.Add("messageType", "test.reduce_bp");
        parameters.Add("num", count);
        return parameters;
    }

    public static Hashtable TestChangeAp(int count)
    {
        Hashtable parameters = new Hashtable();
        parameters.Add("messageType", "test.reduce_ap");
        parameters.Add("num", count);
        return parameters;
    }

    public static Hashtable TestUnlockConstellation(string id)
    {
        Hashtable parameters = new Hashtable();
        parameters.Add("messageType", "test.unlock_constellation");
        parameters.Add("starmap_id", id);
        return parameters;
    }

    public static Hashtable TestLockConstellation(string id)
    {
        Hashtable parameters = new Hashtable();
        parameters.Add("messageType", "test.lock_constellation");
        parameters.Add("starmap_id", id);
        return parameters;
    }

    public static Hashtable TestResetTrainingLevel(string part)
    {
        Hashtable parameters = new Hashtable();
        parameters.Add("messageType", "test.unset_training_level");
        parameters.Add("part", part);
        return parameters;
    }

    /// <summary>
    /// count is a string in this builder, so "num" carries text rather than the int the
    /// neighbouring builders send.
    /// </summary>
    public static Hashtable TestAddFriend(string count)
    {
        Hashtable parameters = new Hashtable();
        parameters.Add("messageType", "test.add_friend_by_num");
        parameters.Add("num", count);
        return parameters;
    }

    public static Hashtable TestGetGiftMail()
    {
        Hashtable parameters = new Hashtable();
        parameters.Add("messageType", "mail.add_test_mail");
        return parameters;
    }

    /// <summary>
    /// Sends the same message type as GetMails, with no arguments.
    /// </summary>
    public static Hashtable TestRefreshMail()
    {
        Hashtable parameters = new Hashtable();
        parameters.Add("messageType", "mail.get_mails");
        return parameters;
    }

    /// <summary>
    /// Sends "test.kill_eventboss" with no arguments.
    /// </summary>
    public static Hashtable TestAddVP()
    {
        var param = new Hashtable();
        param["messageType"] = "test.kill_eventboss";
        return param;
    }

    public static Hashtable TestPlayerId()
    {
        var param = new Hashtable();
        param["messageType"] = "test.get_player_id";
        return param;
    }

    /// <summary>
    /// count defaults to 1, so TestAddItem(id) sends "num" = 1.
    /// </summary>
    public static Hashtable TestAddItem(string itemId, int count = 1)
    {
        var param = new Hashtable();
        param["messageType"] = "test.add_item";
        param["item_id"] = itemId;
        param["num"] = count;
        return param;
    }


    #endregion


    public static Hashtable GetPVPInfoAndConfig()
    {
        var param = new Hashtable();
        param["messageType"] = "pvp.get_pvp_data";
        return param;
    }

    public static Hashtable GetPVPCombatLog()
    {
        var param = new Hashtable();
        param["messageType"] = "pvp.records";
        return param;
    }

    /// <summary>
    /// Reads counters, elapsed time and damage from LevelManager.Instance when called, so the
    /// report reflects whatever the level holds at that moment. lootTable is stored by reference.
    /// </summary>
    public static Hashtable MissionEnd(LevelManager.Categorys category, bool isVictory, Hashtable lootTable)
    {
        var param = new Hashtable();

        param.Add("messageType", @"mission.battle_end");
        // battle_type is the enum member's name, and succ is sent as a bool rather than 1/0.
        param.Add("battle_type", category.ToString());
        param.Add("succ", isVictory);
        param.Add("loot", lootTable);
        // The "tutorial" flag is added only when three things hold: a tutorial needs activating,
        // the current story id is non-empty, and that id equals the tutorial's _storyId. Otherwise
        // the key is absent, not "0".
        var tutorial = Singleton<TutorialManager>.Instance.GetNeedActiveTutorial();
        if (null != tutorial && !string.IsNullOrEmpty(LevelManager.Instance.CurrentStoryOrLikeThisId)
            && tutorial._storyId == LevelManager.Instance.CurrentStoryOrLikeThisId)
        {
            param.Add("tutorial", "1");
        }

        // "cheat" holds four float arrays copied from fixed TotalCounter indices. hack_0 has one
        // entry, hack_1 has ten (55 to 64), hack_2 has twenty and hack_3 has five (81 to 85).
        // Reordering these lines changes which counter each array position carries.
        Hashtable cheat = new Hashtable();

        // hackData is reused, but each cheat.Add keeps the current array's reference before the
        // variable points to a new array. Each key therefore keeps its own array.
        float[] hackData = null;
        hackData = new float[1];
        hackData[0] = LevelManager.Instance.TotalCounter[66];
        cheat.Add("hack_0", hackData);
        hackData = new float[10];
        hackData[0] = LevelManager.Instance.TotalCounter[55];
        hackData[1] = LevelManager.Instance.TotalCounter[56];
        hackData[2] = LevelManager.Instance.TotalCounter[57];
        hackData[3] = LevelManager.Instance.TotalCounter[58];
        hackData[4] = LevelManager.Instance.TotalCounter[59];
        hackData[5] = LevelManager.Instance.TotalCounter[60];
        hackData[6] = LevelManager.Instance.TotalCounter[61];
        hackData[7] = LevelManager.Instance.TotalCounter[62];
        hackData[8] = LevelManager.Instance.TotalCounter[63];
        hackData[9] = LevelManager.Instance.TotalCounter[64];
        cheat.Add("hack_1", hackData);
        hackData = new float[20];
        // Positions 0 to 9 take counters 15 to 24; for example, i = 0 reads index 15.
        for (int i = 0; i < 10; i++)
        {
            hackData[i] = LevelManager.Instance.TotalCounter[i + 15];
        }
        // i = 10 reads 10 - 10 + 30 = 30 and i = 19 reads 39. Positions 10 to 19 therefore take
        // counters 30 to 39, and counters 25 to 29 are not sent.
        for (int i = 10; i < 20; i++)
        {
            hackData[i] = LevelManager.Instance.TotalCounter[i - 10 + 30];
        }
        cheat.Add("hack_2", hackData);
        hackData = new float[5];
        hackData[0] = LevelManager.Instance.TotalCounter[81];
        hackData[1] = LevelManager.Instance.TotalCounter[82];
        hackData[2] = LevelManager.Instance.TotalCounter[83];
        hackData[3] = LevelManager.Instance.TotalCounter[84];
        hackData[4] = LevelManager.Instance.TotalCounter[85];
        cheat.Add("hack_3", hackData);

        param.Add("cheat", cheat);

        // solo is true only when IsUsingBro() returns false. succ repeats the top-level isVictory
        // inside the rating table.
        Hashtable rating = new Hashtable();
        rating.Add("solo", !LevelManager.Instance.IsUsingBro());
        rating.Add("time", LevelManager.Instance.ElapsedTime);
        rating.Add("hurt", LevelManager.Instance.PlayerSelfHurtSumInBattle);
        rating.Add("succ", isVictory);
        param.Add("rating", rating);

        return param;
    }

    /// <summary>
    /// battle_type is always PVPAsync, whatever the caller's context. is_revenge goes out as 1 or
    /// 0, and pvp_event_id is added only for a revenge, so pvpEventId is ignored otherwise.
    /// </summary>
    public static Hashtable MissionPvPStart(string playerId, string roleTypeId, bool isRevenge, String pvpEventId)
    {
        var param = new Hashtable();

        param.Add("messageType", @"mission.battle_start");
        param.Add("battle_type", LevelManager.Categorys.PVPAsync.ToString());
        param.Add("pvp_player_id", playerId);
        param.Add("pvp_role_id", roleTypeId);
        param.Add("is_revenge", isRevenge ? 1 : 0);
        if (isRevenge)
        {
            param.Add("pvp_event_id", pvpEventId);
        }

        return param;
    }

    //用來通知Server戰鬥開始
    public static Hashtable MissionStart(LevelManager.Categorys category, string chapterId, string storyOrLikeThisId,
                                         string missionId, string aiBroId, string aiBroRoleType)
    {
        var param = new Hashtable();

        param.Add("messageType", @"mission.battle_start");

        // This mission id overrides the caller's category before battle_type is written. The
        // mission is reported as PVPAsync, and the switch below adds no id key for it.
        if (missionId == "TestQuest_PVP")
        {
            category = LevelManager.Categorys.PVPAsync;
        }

        param.Add("battle_type", category.ToString());

        // Only these three categories add an id, each under its own key, taken from
        // storyOrLikeThisId. Any other category ignores that argument.
        switch (category)
        {
        case LevelManager.Categorys.PlayerStory:
            param.Add("story_id", storyOrLikeThisId);
            break;
        case LevelManager.Categorys.DailyDungeon:
            param.Add("daily_dungeon_id", storyOrLikeThisId);
            break;
        case LevelManager.Categorys.BossEvent:
            param.Add("event_boss_id", storyOrLikeThisId);
            break;
        }

        // These four keys are written for every category, even when their values are null.
        param.Add("chapter_id", chapterId);
        param.Add("mission_id", missionId);
        param.Add("aibro_id", aiBroId);
        param.Add("aibro_role_id", aiBroRoleType);

        return param;
    }

    public static Hashtable GetMails()
    {
        var param = new Hashtable();
        param.Add("messageType", @"mail.get_mails");
        return param;
    }

    /// <summary>
    /// The copy leaves the caller's cacheData unchanged. Add throws ArgumentException if cacheData
    /// already has a "messageType" key, and a null cacheData throws ArgumentNullException from the
    /// Hashtable constructor.
    /// </summary>
    public static Hashtable HandleMails(Hashtable cacheData)
    {
        var param = new Hashtable(cacheData);
        param.Add("messageType", @"mail.handle_mails");
        return param;
    }

    public static Hashtable GetIapInfo()
    {
        var param = new Hashtable();
        param["messageType"] = "iap.get_iap_info";
        return param;
    }

    /// <summary>
    /// The receipt string is passed through unchanged.
    /// </summary>
    public static Hashtable BuyIap(string receipt)
    {
        var param = new Hashtable();
        param["messageType"] = "iap.verify_iap";
        param["receipt"] = receipt;
        return param;
    }

    /// <summary>
    /// force goes out as 1 or 0 and defaults to 0.
    /// </summary>
    public static Hashtable RefreshRandomMission(string chapterId, bool isForce = false)
    {
        var param = new Hashtable();
        param["messageType"] = "mission.refresh_random_story";
        param["chapter_id"] = chapterId;
        param["force"] = isForce ? 1 : 0;
        return param;
    }

    public static Hashtable GetFriendList()
    {
        var param = new Hashtable();
        param["messageType"] = "friend.get_friends";
        return param;
    }

    /// <summary>
    /// page defaults to 1 and is sent as an int.
    /// </summary>
    public static Hashtable GetRecommendedFriendList(int page = 1)
    {
        var param = new Hashtable();
        param["messageType"] = "friend.get_recommend_friend";
        param["page"] = page;
        return param;
    }

    public static Hashtable SearchPlayer(string playerId)
    {
        var param = new Hashtable();
        param["messageType"] = "friend.search_friends";
        param["friend_id"] = playerId;
        return param;
    }

    public static Hashtable InviteFriend(string playerId)
    {
        var param = new Hashtable();
        param["messageType"] = "friend.invite_friend";
        param["friend_id"] = playerId;
        return param;
    }

    public static Hashtable DeleteFriend(string playerId)
    {
        var param = new Hashtable();
        param["messageType"] = "friend.del_friend";
        param["friend_id"] = playerId;
        return param;
    }

    public static Hashtable ChangeNickname(string nickName)
    {
        var param = new Hashtable();
        param["messageType"] = "account.change_nickname";
        param["nickname"] = nickName;
        return param;
    }

    public static Hashtable BuyBp()
    {
        var param = new Hashtable();
        param["messageType"] = "store.buy_bp_energy";
        return param;
    }

    public static Hashtable BuyAp()
    {
        var param = new Hashtable();
        param["messageType"] = "store.buy_ap_energy";
        return param;
    }
    public static Hashtable HcExchangeSc()
    {
        var param = new Hashtable();
        param["messageType"] = "store.buy_sc";
        return param;
    }
    public static Hashtable HcExchangeEnergy()
    {
        var param = new Hashtable();
        param["messageType"] = "store.buy_energy";
        return param;
    }
    public static Hashtable GetPlayerDetail(string playerId)
    {
        var param = new Hashtable();
        param["messageType"] = "account.get_player_info";
        param["user_player_id"] = playerId;
        return param;
    }

    public static Hashtable EmbedCrystal(string starmapId, string socketId, string crystalId)
    {
        var param = new Hashtable();
        param["messageType"] = "constellation.embed";
        param["starmap_id"] = starmapId;
        param["socket_id"] = socketId;
        param["item_id"] = crystalId;
        return param;
    }

    /// <summary>
    /// The two location keys are left out when null or empty. UpgradeCrystal("c", null, "") sends
    /// only messageType and item_id.
    /// </summary>
    public static Hashtable UpgradeCrystal(string itemId, string starmapId, string socketId)
    {
        var param = new Hashtable();
        param["messageType"] = "constellation.convert";
        param["item_id"] = itemId;
        if (!string.IsNullOrEmpty(starmapId))
        {
            param["starmap_id"] = starmapId;
        }
        if (!string.IsNullOrEmpty(socketId))
        {
            param["socket_id"] = socketId;
        }
        return param;
    }

    public static Hashtable BuyCrystal(string crystalId)
    {
        var param = new Hashtable();
        param["messageType"] = "store.buy_gem";
        param["gem_id"] = crystalId;
        return param;
    }

    public static Hashtable GetAiBroList()
    {
        var param = new Hashtable();
        param["messageType"] = "friend.recommend_aibro";
        return param;
    }

    public static Hashtable SkillUpgrade(string skillId)
    {
        var param = new Hashtable();
        param["skill_id"] = skillId;
        param["messageType"] = "skill.upgrade";
        return param;
    }

    #region Login Reward

    public static Hashtable RequestLoginRewardData()
    {
        Hashtable param = new Hashtable();
        param["messageType"] = "login.login_reward";
        return param;
    }

    public static Hashtable ClaimLoginReward()
    {
        Hashtable param = new Hashtable();
        param["messageType"] = "login.get_reward";
        return param;
    }

    /// <summary>
    /// cheatTime is passed through as given; no format is checked here.
    /// </summary>
    public static Hashtable CheatLoginRewardServerTime(string cheatTime)
    {
        Hashtable param = new Hashtable();
        param["messageType"] = "test.login_reward_cheat";
        param["cheat_time"] = cheatTime;
        return param;
    }

    public static Hashtable CheatLoginRewardClear()
    {
        Hashtable param = new Hashtable();
        param["messageType"] = "test.clear_login_reward";
        return param;
    }

    #endregion

    #region AutoFight feature

    /// <summary>
    /// The parameter is stored under "story_id".
    /// </summary>
    public static Hashtable AutoFightMission(string stroyId)
    {
        Hashtable param = new Hashtable();
        param["messageType"] = "mission.auto_battle";
        param["story_id"] = stroyId;
        return param;
    }

    #endregion

    #region DailyDungeon

    public static Hashtable GetDailyDungeonList()
    {
        var param = new Hashtable();
        param["messageType"] = "dungeon.daily_dungeon";
        return param;
    }

    public static Hashtable DailyDungeonBuyCd(string dailyDungeonId)
    {
        Hashtable par = new Hashtable();
        par["messageType"] = "dungeon.clear_cooldown";
        par["daily_dungeon_id"] = dailyDungeonId;
        return par;
    }

    #endregion

    #region BossEvent

    public static Hashtable GetBossEventList()
    {
        Hashtable par = new Hashtable();
        par["messageType"] = "raidboss.get_event";
        return par;
    }

    public static Hashtable ClaimEventBossAchievement(string eventId, string achievementId)
    {
        Hashtable par = new Hashtable();
        par["messageType"] = "raidboss.claim_achievement_reward";
        par["event_id"] = eventId;
        par["achievement_id"] = achievementId;
        return par;
    }

    public static Hashtable ClaimPVPAchievement(string tournamentId, string achievementId)
    {
        Hashtable par = new Hashtable();
        par["messageType"] = "pvp.claim_reward";
        par["tournament_id"] = tournamentId;
        par["achievement_id"] = achievementId;
        return par;
    }

    #endregion

    #region Tutorial

    public static Hashtable StartTutorial(string tutorialName)
    {
        Hashtable par = new Hashtable();
        par["messageType"] = "tutorial.start_tutorial";
        par["tutorial"] = tutorialName;
        return par;
    }

    public static Hashtable CompleteTutorial(string tutorialName)
    {
        Hashtable par = new Hashtable();
        par["messageType"] = "tutorial.complete_tutorial";
        par["tutorial"] = tutorialName;
        return par;
    }

    /// <summary>
    /// The array is stored by reference, not copied.
    /// </summary>
    public static Hashtable TestCompleteAllTutorials(string[] allTutorialsName)
    {
        Hashtable par = new Hashtable();
        par["messageType"] = "test.complete_all_tutorials";
        par["tutorials"] = allTutorialsName;
        return par;
    }

    public static Hashtable TestCompleteTutorial(string tutorialsName)
    {
        Hashtable par = new Hashtable();
        par["messageType"] = "test.complete_tutorial";
        par["tutorial"] = tutorialsName;
        return par;
    }

    #endregion

    #region Guild

    public static Hashtable CreateGuild(string guildName, string guildIntro)
    {
        var param = new Hashtable();
        param["messageType"] = "guild.create_guild";
        param["intro"] = guildIntro;
        param["guild_name"] = guildName;
        return param;
    }

    public static Hashtable GetGuildInfo()
    {
        var param = new Hashtable();
        param["messageType"] = "guild.get_guild";
        return param;
    }

    public static Hashtable GetRecommendGuilds(int page)
    {
        var param = new Hashtable();
        param["page"] = page;
        param["messageType"] = "guild.get_recommend_guilds";
        return param;
    }

    public static Hashtable SearchGuild(string guildName)
    {
        var param = new Hashtable();
        param["messageType"] = "guild.search_guild";
        param["guild_name"] = guildName;
        return param;
    }

    public static Hashtable ApplyGuild(string guildID)
    {
        var param = new Hashtable();
        param["messageType"] = "guild.apply_guild";
        param["guild_id"] = guildID;
        return param;
    }

    public static Hashtable LeaveGuild()
    {
        var param = new Hashtable();
        param["messageType"] = "guild.leave_guild";
        return param;
    }

    public static Hashtable InviteGuild(string playerID)
    {
        var param = new Hashtable();
        param["messageType"] = "guild.invite_guild";
        param["invitee_player_id"] = playerID;
        return param;
    }

    /// <summary>
    /// Both flags go out as 1 or 0, and apply_player_id is sent even when rejectall is set.
    /// </summary>
    public static Hashtable ManageGuildApply(string applyplayerid, bool isapprove, bool rejectall)
    {
        var param = new Hashtable();
        param["messageType"] = "guild.manage_apply";
        param["apply_player_id"] = applyplayerid;
        param["is_approve"] = isapprove ? 1 : 0;
        param["reject_all"] = rejectall ? 1 : 0;
        return param;
    }

    /// <summary>
    /// isPromote becomes the string "promote" when true and "demote" when false.
    /// </summary>
    public static Hashtable ChangeGuildMemberRole(string memberId, bool isPromote)
    {
        var param = new Hashtable();
        param["messageType"] = "guild.change_role";
        param["member_id"] = memberId;
        param["action"] = isPromote ? "promote" : "demote";
        return param;
    }

    public static Hashtable KickGuildMember(string kickid)
    {
        var param = new Hashtable();
        param["messageType"] = "guild.kick_player";
        param["kick_player_id"] = kickid;
        return param;
    }

    public static Hashtable EditGuildMessege(string msg)
    {
        var param = new Hashtable();
        param["messageType"] = "guild.edit_intro";
        param["intro"] = msg;
        return param;
    }

    #endregion

    #region LeaderBoard

    /// <summary>
    /// The ranks go out as decimal strings, so 1 and 50 become "1" and "50". Nothing here checks
    /// that start is no greater than end.
    /// </summary>
    public static Hashtable RequestLeaderboard(string param, int start, int end)
    {
        var par = new Hashtable();
        par["messageType"] = "leaderboard.get_leaderboard";
        par["leaderboard_name"] = param;
        par["rank_start"] = start.ToString();
        par["rank_end"] = end.ToString();
        return par;
    }

    /// <summary>
    /// ownerIdList is stored by reference, not copied.
    /// </summary>
    public static Hashtable RequestMyLeaderboardRank(string leaderboardName, ArrayList ownerIdList)
    {
        var par = new Hashtable();
        par["messageType"] = "leaderboard.get_player_leaderboard";
        par["leaderboard_name"] = leaderboardName;
        par["owner_id_list"] = ownerIdList;
        return par;
    }

    #endregion

    public static Hashtable CheatClearMailBox()
    {
        Hashtable par = new Hashtable();
        par["messageType"] = "test.clear_mails";
        return par;
    }

    public static Hashtable RefreshMatchMaking(string tournament_id)
    {
        Hashtable par = new Hashtable();
        par["messageType"] = "pvp.match_making";
        par["tournament_id"] = tournament_id;
        return par;
    }

    public static Hashtable GetTownPlayerInfo()
    {
        Hashtable par = new Hashtable();
        par["messageType"] = "town.enter_town";
        return par;
    }

}

/*
 * Holds one game role's client-side state and rebuilds it from server Hashtables. Retrieve is the
 * entry point: the first call runs Init, which clears the role through ResetData and then runs
 * ParseData; later calls run Update, which parses on top of the existing state. Both recompute
 * validity afterwards. ParseData hands each top-level section to its own parser, and the public
 * ParseCgsResultFor methods feed single sections from later responses into those same parsers.
 * Static helpers translate between server strings, enum values and actor ids, and the nested types
 * hold inventory, energy, PVP, boss event and gacha records. Several parsers also push changes to
 * shared singletons such as TutorialManager, UIEventManager and UICurrencyBar.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;


public class RoleInfo
{
    /// <summary>
    /// Values 0 to 9 double as indices into equipmentPartNames, so the two must stay in the same
    /// order; Count has no name of its own and lies past the end of that array.
    /// </summary>
    public enum EquipmentPartTypes
    {
        FirstWeapon = 0,
        SecondWeapon = 1,
        Helm = 2,
        Chest = 3,
        Gloves = 4,
        Belt = 5,
        Boots = 6,
        Necklace = 7,
        Ring = 8,
        None = 9,
        Count = 10,
    }

    ////表示是否初次玩本角色
    public bool isPlayed = false;
    //角色类型
    public EW_CONST.ROLETYPE roleType;
    //经验值
    public int exp = 0;
    //等级
    public int level = 0;

    /// <summary>
    /// Replaced from the role_info "sc" key, which also fires an SC update event and marks the
    /// currency bar for refresh.
    /// </summary>
    public int sc = 0;
    /// <summary>
    /// Backing value for TotalPowerScore, written directly by ParseRoleInfoData from the role_info
    /// "ps" key.
    /// </summary>
    private int _totalPowerScore = 0;

    /// <summary>
    /// These are struct fields, so the parsers write exchangedCount and lastExchangedTime into them
    /// in place: exchangeToSc from role_info "sc_info" and exchangeToEnergy from energy
    /// "buy_energy_info".
    /// </summary>
    public HCExchangeInfo exchangeToSc;
    public HCExchangeInfo exchangeToEnergy;

    /// <summary>
    /// Merged by property name in ParseRoleInfoData, so the list keeps first-seen order and is not
    /// cleared between updates or by ResetData.
    /// </summary>
    private List<RoleDisplayProperty> _roleDisplayPropertyList = new List<RoleDisplayProperty>();

    /// <summary>
    /// Null when the last eventboss section had no event id; otherwise rebuilt from scratch on
    /// every ParseEventData call.
    /// </summary>
    public BossEvent bossEvent;

    /// <summary>
    /// Keyed by the part parsed from each training_level name. Entries are overwritten but never
    /// removed, and any name not found in equipmentPartNames lands under None.
    /// </summary>
    public Dictionary<EquipmentPartTypes, int> trainingLevel = new Dictionary<EquipmentPartTypes, int>();

    //物品栏
    public Dictionary<int, InventoryItemConfig> inventoryDict = new Dictionary<int, InventoryItemConfig>();

    //装备栏
    //EquipmentPartTypes 为index，int为inventory的slot
    public Dictionary<EquipmentPartTypes, int> equipmentDict = new Dictionary<EquipmentPartTypes, int>();

    //tokenDict 带token的数量
    public Dictionary<string, int> tokenDict = new Dictionary<string, int>();
    /// <summary>
    /// Grows across role_info updates: an existing set entry is reused and its per-item counts are
    /// overwritten.
    /// </summary>
    public Dictionary<string, GearSetBuyCntInfo> gearSetBuyCnt = new Dictionary<string, GearSetBuyCntInfo>();

    // random story
    private Hashtable _randomStoryData = new Hashtable();

    public List<string> _missionsUnlock = new List<string>();
    public List<string> _randomMissions = new List<string>();

    // skills
    public Dictionary<string, SkillInfo> skillsDict = new Dictionary<string, SkillInfo>();

    // gacha
    public Dictionary<string, CDAndCount> _gachaInfo = new Dictionary<string, CDAndCount>();

    /// <summary>
    /// pvpConfig is updated field by field in place, while pvpInfo is replaced by a fresh instance
    /// on every ParsePVPData call.
    /// </summary>
    public PVPConfig pvpConfig = new PVPConfig();
    public PVPInfo pvpInfo = new PVPInfo();

    //Energies
    public Energy stamina = new Energy();
    /// <summary>
    /// bp and ap follow the same pattern as stamina: each is reset by ResetData, parsed by
    /// _ParseEnergy with its own key prefix, and has its timer torn down by Destroy.
    /// </summary>
    public Energy bp = new Energy();
    public Energy ap = new Energy();

    /// <summary>
    /// Filled from the mission "last_mission" table; when that table holds several keys, the last
    /// one enumerated wins.
    /// </summary>
    public bool lastMissionIdResult = false;
    public string lastMissionId = string.Empty;

    /// <summary>
    /// Index i names ItemFilters value i, so GetItemFilterFromString and GetItemFilterNameByType
    /// depend on this order matching the enum.
    /// </summary>
    public static string[] ItemFilterStrings =
    {"weapons", "helm", "chest", "gloves","belt", "boots", "jewelry", "wing", "crystal", "other", "all"};
    /// <summary>
    /// Index i names EquipmentPartTypes value i; lookups compare lowercased input against these
    /// lowercase strings.
    /// </summary>
    public static string[] equipmentPartNames =
    {"1stweapon", "2ndweapon",  "helm", "chest", "gloves", "belt", "boots", "necklace", "ring", "none"};


    /// <summary>
    /// GetItemTypeFromString maps "gear", "material", "crystal" and "currency" onto these values;
    /// All has no string, and anything unmatched becomes None.
    /// </summary>
    public enum ItemTypes
    {
        Gear = 0,
        ItemMaterial = 1,
        Crystal = 2,
        None = 3,
        All = 4,
        currency = 5,
    }

    public enum ItemClass
    {
        Warrior = 0,
        Assassin = 1,
        Mage = 2,
        Paladin = 3,
        All = 4,
    }

    /// <summary>
    /// Count equals the length of ItemFilterStrings and has no string of its own.
    /// </summary>
    public enum ItemFilters
    {
        Weapons = 0,
        Helm = 1,
        Chest = 2,
        Gloves = 3,
        Belt = 4,
        Boots = 5,
        Jewelry = 6,        
        Wing = 7,
        Crystal = 8,
        Other = 9,       
        All = 10,
        Count = 11
    }

    public List<RoleDisplayProperty> RoleDisplayPropertyList
    {
        get { return _roleDisplayPropertyList; }
    }

    /// <summary>
    /// Compares a lowercased copy, so "Gear" and "GEAR" both give Gear. A null argument throws at
    /// ToLower.
    /// </summary>
    public static ItemTypes GetItemTypeFromString(string typeString)
    {
        if (typeString.ToLower() == "gear")
            return ItemTypes.Gear;

        if (typeString.ToLower() == "material")
            return ItemTypes.ItemMaterial;

        if (typeString.ToLower() == "crystal")
            return ItemTypes.Crystal;

        if (typeString.ToLower() == "currency")
            return ItemTypes.currency;

        return ItemTypes.None;
    }

    /// <summary>
    /// Case-insensitive. An unrecognised string falls back to All, which DoesClassMatch treats as
    /// fitting every role; for example "knight" gives All and therefore matches a warrior.
    /// </summary>
    public static ItemClass GetItemClassFromString(string classString)
    {
        if (classString.ToLower() == "warrior")
        {
            return ItemClass.Warrior;
        }
        else if (classString.ToLower() == "assassin")
        {
            return ItemClass.Assassin;
        }
        else if (classString.ToLower() == "mage")
        {
            return ItemClass.Mage;
        }
        
        else if (classString.ToLower() == "paladin")
        {
            return ItemClass.Paladin;
        }
        else if (classString.ToLower() == "all")
        {
            return ItemClass.All;
        }

        return ItemClass.All;
    }

    /// <summary>
    /// Builds an array sized to trainingLevel.Count and fills it by walking the enum in declared
    /// order, so parts come out sorted by enum value. For example, with Boots and Helm trained the
    /// result is {Helm, Boots}.
    /// </summary>
    public EquipmentPartTypes[] GetSortedEquipmentPartsForTraining()
    {
        EquipmentPartTypes[] parts = new EquipmentPartTypes[trainingLevel.Count];

        int i = 0;

        foreach (EquipmentPartTypes t in Enum.GetValues(typeof (EquipmentPartTypes)))
        {
            if (trainingLevel.ContainsKey(t))
            {
                parts[i++] = t;
            }
        }
        return parts;
    }

    /// <summary>
    /// Linear search over ItemFilterStrings after lowercasing; the matching index is cast to the
    /// enum. For example, "Boots" matches index 5 and returns ItemFilters.Boots. Unknown strings
    /// return All.
    /// </summary>
    public static ItemFilters GetItemFilterFromString(string filterString)
    {
        int itemFilterCount = ItemFilterStrings.Length;
        for (int i = 0; i < itemFilterCount; i++)
        {
            if (String.Equals(filterString.ToLower(), ItemFilterStrings[i]))
                return (ItemFilters) i;
        }
        return ItemFilters.All;
    }

    /// <summary>
    /// All matches any role up front. Each listed class matches exactly one role type, and a class
    /// value not in the switch leaves the result false.
    /// </summary>
    public static bool DoesClassMatch(ItemClass itemClass, EW_CONST.ROLETYPE roleType)
    {
        bool returnValue = false;
        if (itemClass == ItemClass.All)
            return true;

        switch (itemClass)
        {
            case ItemClass.Warrior:
                returnValue = (roleType == EW_CONST.ROLETYPE.WARRIOR);
                break;
            case ItemClass.Assassin:
                returnValue = (roleType == EW_CONST.ROLETYPE.ASSASSIN);
                break;
            case ItemClass.Paladin:
                returnValue = (roleType == EW_CONST.ROLETYPE.PALADIN);
                break;
            case ItemClass.Mage:
                returnValue = (roleType == EW_CONST.ROLETYPE.MAGE);
                break;
        }
        return returnValue;
    }

    /// <summary>
    /// Direct array lookup by enum value, the inverse of GetItemFilterFromString; for example
    /// Jewelry (6) gives "jewelry".
    /// </summary>
    public static string GetItemFilterNameByType(ItemFilters t)
    {
        return ItemFilterStrings[(int) t];
    }
    /// <summary>
    /// Case-insensitive linear search. For example, "Ring" lowercases to "ring", is found at index
    /// 8 and gives Ring. Unknown names and the literal "none" both give None.
    /// </summary>
    public static EquipmentPartTypes GetEquipmentPartTypeByName(string name)
    {
        string nameString = name.ToLower();
        int equipCount = equipmentPartNames.Length;
        for (int i = 0; i < equipCount; i++)
        {
            if (nameString == equipmentPartNames[i])
                return (EquipmentPartTypes) i;
        }
        return EquipmentPartTypes.None;
    }
    /// <summary>
    /// Inverse lookup by enum value; for example FirstWeapon (0) gives "1stweapon".
    /// </summary>
    public static string GetEquipmentPartNameByType(EquipmentPartTypes t)
    {
        return equipmentPartNames[(int) t];
    }

    /// <summary>
    /// Case-sensitive, unlike the item helpers: "Warrior" is not matched and gives NONE. "all" maps
    /// to COUNT rather than to a single role.
    /// </summary>
    public static EW_CONST.ROLETYPE ConvertRoleTypeFromStrToEnum(string type)
    {
        if (type == "warrior")
        {
            return EW_CONST.ROLETYPE.WARRIOR;
        }
        else if (type == "assassin")
        {
            return EW_CONST.ROLETYPE.ASSASSIN;
        }
        else if (type == "mage")
        {
            return EW_CONST.ROLETYPE.MAGE;
        }
        else if (type == "paladin")
        {
            return EW_CONST.ROLETYPE.PALADIN;
        }
        else if (type == "all")
        {
            return EW_CONST.ROLETYPE.COUNT;
        }

        return EW_CONST.ROLETYPE.NONE;
    }

    /// <summary>
    /// Returns an empty string for NONE, COUNT or any other unlisted value. The actor id helpers
    /// use that string as-is, so NONE yields "_player" from GetBattleActorID.
    /// </summary>
    public static string ConvertRoleTypeFromEnumToStr(EW_CONST.ROLETYPE type)
    {
        if (type == EW_CONST.ROLETYPE.WARRIOR)
        {
            return "warrior";
        }
        else if (type == EW_CONST.ROLETYPE.ASSASSIN)
        {
            return "assassin";
        }
        else if (type == EW_CONST.ROLETYPE.MAGE)
        {
            return "mage";
        }
        else if (type == EW_CONST.ROLETYPE.PALADIN)
        {
            return "paladin";
        }

        return String.Empty;
    }


    /// <summary>
    /// Prefixes the lowercase role name to the follower suffix; for example MAGE gives
    /// "mage_ai_follower".
    /// </summary>
    public static string ConvertToFollowerActorId(EW_CONST.ROLETYPE roleType)
    {
        string roleTypeStr = ConvertRoleTypeFromEnumToStr(roleType);
        return roleTypeStr + "_ai_follower";
    }
    /// <summary>
    /// Skips the enum conversion and uses the given string unchanged, so the caller controls its
    /// case.
    /// </summary>
    public static string ConvertToFollowerActorId(string roleTypeStr)
    {
        return roleTypeStr + "_ai_follower";
    }

    /// <summary>
    /// Each actor id helper here joins the role name from ConvertRoleTypeFromEnumToStr to a fixed
    /// suffix. For example, PALADIN gives "paladin_inventory" here and "paladin_townai" from
    /// GetTownAIActorID.
    /// </summary>
    public static string GetInventoryActorID(EW_CONST.ROLETYPE roleType)
    {
        return ConvertRoleTypeFromEnumToStr(roleType) + "_inventory";
    }

    public static string GetBattleActorID(EW_CONST.ROLETYPE roleType)
    {
        return ConvertRoleTypeFromEnumToStr(roleType) + "_player";
    }

    public static string GetPreviewActorID(EW_CONST.ROLETYPE roleType)
    {
        return ConvertRoleTypeFromEnumToStr(roleType) + "_preview";
    }

    public static string GetTownActorID(EW_CONST.ROLETYPE roleType)
    {
        return ConvertRoleTypeFromEnumToStr(roleType) + "_town";
    }

    public static string GetTownAIActorID(EW_CONST.ROLETYPE roleType)
    {
        return ConvertRoleTypeFromEnumToStr(roleType) + "_townai";
    }

    /// <summary>
    /// These instance shortcuts apply the static actor id helpers to this role's roleType and are
    /// recomputed on every read.
    /// </summary>
    public string roleBattleActorID
    {
        get { return GetBattleActorID(roleType); }
    }

    public string rolePreviewActorID
    {
        get { return GetPreviewActorID(roleType); }
    }

    public string roleInventoryActorID
    {
        get { return GetInventoryActorID(roleType); }
    }

    public string roleTownActorID
    {
        get { return GetTownActorID(roleType); }
    }

    public string roleTownAIActorID
    {
        get { return GetTownAIActorID(roleType); }
    }



    /// <summary>
    /// Plain wrapper around the backing field; ParseRoleInfoData writes the field directly from
    /// "ps" without going through this setter.
    /// </summary>
    public int TotalPowerScore
    {
        get { 
            return _totalPowerScore; 
        }

        set
        {
            _totalPowerScore = value;
        }
    }

    /// <summary>
    /// Returns null rather than creating an entry; ParseRoleInfoData relies on that null to decide
    /// when to add a new set.
    /// </summary>
    public GearSetBuyCntInfo GetGearSetBuyCntInfo(string gearSetId)
    {
        if (gearSetBuyCnt.ContainsKey(gearSetId))
        {
            return gearSetBuyCnt[gearSetId];
        }

        return null;
    }

    /// <summary>
    /// Null when the id never appeared in parsed skill data.
    /// </summary>
    public SkillInfo GetSkillInfo(string id)
    {
        if (skillsDict != null && skillsDict.ContainsKey(id))
        {
            return skillsDict[id];
        }
        return null;
    }

    /// <summary>
    /// Returns the table itself, so RemoveRandomStory and any caller edit the same object.
    /// ParseMissionData replaces the whole reference when "random_story" arrives.
    /// </summary>
    public Hashtable RandomStoryData
    {
        get { return _randomStoryData; }
    }

    /// <summary>
    /// Written only by Init and Update from CheckValid. Valid also needs initiated, so it stays
    /// false before the first Retrieve and after ResetData.
    /// </summary>
    bool valid = false;
    public bool Valid
    {
        get { return valid && initiated; }
    }

    bool initiated = false;

    /// <summary>
    /// Clears level, experience, inventory and energies, and restarts the shared task and tutorial
    /// managers. It does not clear equipment, skills, tokens, training levels, display properties
    /// or the role type, so those persist unless the following parse overwrites them.
    /// </summary>
    public void ResetData()
    {
        valid = false;
        initiated = false;
        exp = 0;
        level = 0;
        inventoryDict.Clear();
        ResetEnergies();
        PlayerTaskManager.Instance.Reload();
        TutorialManager.Instance.Reset();
    }

    /// <summary>
    /// Each Energy.Reset destroys the old timer and creates a new one wired to its restore
    /// callback.
    /// </summary>
    private void ResetEnergies()
    {
        stamina.Reset();
        bp.Reset();
        ap.Reset();
    }

    private void FakeData()
    {
    }

    /// <summary>
    /// Dispatches each optional top-level section to its parser in a fixed order. role_info runs
    /// before pvp_info, which matters when this instance is the account's current role, because
    /// PVPInfo.unlocked reads that role's level. Missing sections are skipped and leave earlier
    /// state untouched.
    /// </summary>
    private void ParseData(Hashtable table)
    {
        if (table.ContainsKey("energy"))
        {
            ParseEnergyData(table["energy"] as Hashtable);
        }


        if (table.ContainsKey("inventory"))
        {
            ParseInventoryData(table["inventory"] as Hashtable);
        }

        if (table.ContainsKey("role_info"))
        {
            ParseRoleInfoData(table["role_info"] as Hashtable);
        }


        if (table.ContainsKey("gacha"))
        {
            ParseGachaData(table["gacha"] as Hashtable);
        }

        if (table.ContainsKey("mission"))
        {
            ParseMissionData(table["mission"] as Hashtable);
        }
        if (table.ContainsKey("skill"))
        {
            ParseSkillData(table["skill"] as Hashtable);
        }
        if (table.ContainsKey("constellation"))
        {
            ParseConstellationData(table["constellation"] as Hashtable);
        }
        if (table.ContainsKey("eventboss"))
        {
            ParseEventData(table["eventboss"] as Hashtable);
        }
        if (table.ContainsKey("pvp_info"))
        {
            ParsePVPData(table["pvp_info"] as Hashtable);
        }
        if (table.ContainsKey("pvp_config"))
        {
            ParsePVPConfig(table["pvp_config"] as Hashtable);
        }

    }

    /// <summary>
    /// Each time value is parsed as a double and then truncated to long, so "1234.9" becomes 1234.
    /// </summary>
    private void ParsePVPConfig(Hashtable table)
    {
        if (table == null)
            return;
        pvpConfig.tournamentId = table["tournament_id"] as string;
        pvpConfig.startTime = (long)(double.Parse(table["start_time"].ToString()));
        pvpConfig.endTime = (long)(double.Parse(table["end_time"].ToString()));
        pvpConfig.nextSeasonStartTime = (long)(double.Parse(table["next_start_time"].ToString()));
    }
    /// <summary>
    /// Always starts from a fresh PVPInfo, so a null table or a still-locked PVP wipes earlier
    /// scores and rewards. Once the role level reaches the pvp_unlock_level config, it copies the
    /// tournament id, then the optional score, match counts, reward values and progress, each
    /// number parsed as a double and truncated.
    /// </summary>
    private void ParsePVPData(Hashtable table)
    {
        pvpInfo = new PVPInfo();
        if (table == null)
            return;

        // unlocked is a computed property that reads config and the current role's level on each
        // access.
        if (!pvpInfo.unlocked)
        {
            return;
        }

        pvpInfo.tournamentId = table["current_tid"] as string;


        // All counters live in the nested tournament_data table, not in the top-level pvp table.
        Hashtable t_table = table["tournament_data"] as Hashtable;
        if (t_table.ContainsKey("score"))
        {
            pvpInfo.curScore = (int) (double.Parse(t_table["score"].ToString()));
        }
        if (t_table.ContainsKey("total_count"))
        {
            pvpInfo.totalMatchCount = (int)(double.Parse(t_table["total_count"].ToString()));
        }
        if (t_table.ContainsKey("win_count"))
        {
            pvpInfo.winMatchCount = (int)(double.Parse(t_table["win_count"].ToString()));
        }
        if (t_table.ContainsKey("achievement_reward"))
        {
            Hashtable   a_table = t_table["achievement_reward"] as Hashtable;
            foreach (DictionaryEntry entry in a_table)
            {
                pvpInfo.achievedRewards[entry.Key.ToString()] = (long) (double.Parse(entry.Value.ToString()));
            }
        }

        if (t_table.ContainsKey("progress"))
        {
            Hashtable  p_table = t_table["progress"] as Hashtable;
            foreach (DictionaryEntry entry in p_table)
            {
                pvpInfo.progress[entry.Key.ToString()] = 
                    (int)(double.Parse(entry.Value.ToString()));
            }
        }
    }

    /// <summary>
    /// Clears bossEvent first, so a missing table or an empty event_id leaves no event. Otherwise
    /// it looks up the active event by id inside event_list and copies its achievement rewards,
    /// boss list, total VP and optional progress. It then takes the title and start and end times
    /// from the optional event_config_data.
    /// </summary>
    private void ParseEventData(Hashtable table)
    {
        bossEvent = null;
        if (table == null)
            return;
        string eventId = table["event_id"] as string;
        if (String.IsNullOrEmpty(eventId))
            return;

        bossEvent = new BossEvent();
        bossEvent.eventId = eventId;
     
        Hashtable eventList = table["event_list"] as Hashtable;
        Hashtable active_event = eventList[bossEvent.eventId] as Hashtable;

        Hashtable achievementT = active_event["achievement_reward"] as Hashtable;
        foreach (DictionaryEntry entry in achievementT)
        {
            bossEvent.achievedRewards[entry.Key as string] = (long)double.Parse(entry.Value.ToString());
        }

        Hashtable bossListT = active_event["boss_list"] as Hashtable;
        foreach (DictionaryEntry entry in bossListT)
        {
            // Boss values are unboxed as double directly, unlike the other fields here that go
            // through ToString and double.Parse. This entry must therefore hold a boxed double, or
            // the cast throws InvalidCastException.
            bossEvent.bossList[entry.Key as string] = (int)(double)entry.Value;
        }
     

        bossEvent.totalVp = (int)(double.Parse(active_event["total_vp"].ToString()));
        Hashtable t_table = active_event["progress"] as Hashtable;
        if (t_table != null)
        {
            foreach (DictionaryEntry entry in t_table)
            {
                
                bossEvent.progress[entry.Key.ToString()] =
                    (int)(double.Parse(entry.Value.ToString()));
            }
        }

        Hashtable activeEventConfig = table["event_config_data"] as Hashtable;
        if (activeEventConfig != null)
        {
            bossEvent.titleIds = activeEventConfig["title"] as string;
            bossEvent.startTime = (long)(double.Parse(activeEventConfig["start_time"].ToString()));
            bossEvent.endTime = (long)(double.Parse(activeEventConfig["end_time"].ToString()));
        }
    }

  

    /// <summary>
    /// Hands only the starmap_data subtable to the ConstellationManager singleton; nothing is
    /// stored on this role.
    /// </summary>
    private void ParseConstellationData(Hashtable table)
    {
        if (table.ContainsKey("starmap_data"))
        {
            ConstellationManager.Instance.ParsePlayerStarMapData(table["starmap_data"] as Hashtable);
        }
    }

    /// <summary>
    /// Replaces the random story data, records the last mission, and maps each mission_progress
    /// code onto the matching PlayerStory held by PlayerTaskManager. Stories the manager does not
    /// know are skipped.
    /// </summary>
    private void ParseMissionData(Hashtable table)
    {
        if (table.ContainsKey("random_story"))
        {
            _randomStoryData = table["random_story"] as Hashtable;
        }


        if (table.ContainsKey("last_mission"))
        {
            Hashtable lastMissionData = table["last_mission"] as Hashtable;
            if (lastMissionData != null)
            {
                // Walks every key, so the last key enumerated decides lastMissionId. The result is
                // true only when the value's string form is exactly "True", which is how a boxed
                // bool true prints.
                IEnumerator enumerator = lastMissionData.Keys.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    string key = enumerator.Current as string;
                    lastMissionId = key;
                    string value = lastMissionData[key].ToString();
                    lastMissionIdResult = (value == "True");
                }
            }
         
        }

        if (table.ContainsKey("mission_progress"))
        {
            Hashtable missionProgressData = table["mission_progress"] as Hashtable;
            foreach (DictionaryEntry entry in missionProgressData)
            {                
                PlayerStory playerStory = PlayerTaskManager.Instance.GetPlayerStory(entry.Key.ToString());
                if (playerStory == null)
                    continue;
                int progress = int.Parse(entry.Value.ToString());
                // Progress codes: -1 is Unlock, 0 is IsNew, and 1 to 4 are ratings C, B, A and S;
                // any other value leaves Locked. For example, 3 gives RatingA.
                PlayerStory.States state = PlayerStory.States.Locked;
                switch (progress)
                {                   
                    case -1:
                        state = PlayerStory.States.Unlock;
                        break;
                    case 0:
                        state = PlayerStory.States.IsNew;
                        // Each code-0 story overwrites this global, so the last such story in
                        // enumeration order ends up as the farthest mission id.
                        PluginManagerConst.FarestMissionID = playerStory._missionID;
                        break;
                    case 1:
                        state = PlayerStory.States.RatingC;
                        break;
                    case 2:
                        state = PlayerStory.States.RatingB;
                        break;
                    case 3:
                        state = PlayerStory.States.RatingA;
                        break;
                    case 4:
                        state = PlayerStory.States.RatingS;
                        break;
                }
                playerStory._state = state;
            }    
        }   
    }

    /// <summary>
    /// 解析GACHA信息 
    /// </summary>
    /// <param name="table"></param>
    private void ParseGachaData(Hashtable table)
    {
        // Entries are created on first sight and kept across calls, so a gacha missing from a
        // later response keeps its old values; keys that are present overwrite individual fields.
        if (table.ContainsKey("gacha_info"))
        {
            foreach (DictionaryEntry item in (table["gacha_info"] as Hashtable))
            {
                var itemKey = item.Key as string;
                if (!_gachaInfo.ContainsKey(itemKey))
                {
                    _gachaInfo.Add(item.Key as string, new CDAndCount());
                }

                Hashtable info = item.Value as Hashtable;
                if (info.ContainsKey("reward_info"))
                {
                    _gachaInfo[itemKey]._countsAlreadyPlay = int.Parse(info["reward_info"].ToString());
                }
                if (info.ContainsKey("total_count"))
                {
                    _gachaInfo[itemKey]._totalCount = int.Parse(info["total_count"].ToString());
                }
                if (info.ContainsKey("free_count"))
                {
                    // free_count is a two-element list: element 0 is stored as the last use time
                    // and element 1 as the remaining free count.
                    _gachaInfo[itemKey]._lastDoTime = long.Parse((info["free_count"] as ArrayList)[0].ToString());
                    _gachaInfo[itemKey]._countsCanPlay = int.Parse((info["free_count"] as ArrayList)[1].ToString());
                }

            }
        }
    }
    /// <summary>
    /// Reads only the buy_energy_info subtable and writes into the exchangeToEnergy struct field in
    /// place; absent keys keep their earlier values.
    /// </summary>
    private void ParseHCExchangeEnergy(Hashtable table)
    {
        if (table.ContainsKey("buy_energy_info"))
        {
            Hashtable exchangeInfoTable = table["buy_energy_info"] as Hashtable;
            if (exchangeInfoTable == null) return;
            if (exchangeInfoTable.ContainsKey("last_update"))
            {
                exchangeToEnergy.lastExchangedTime = long.Parse(exchangeInfoTable["last_update"].ToString());
            }
            if (exchangeInfoTable.ContainsKey("times"))
            {
                exchangeToEnergy.exchangedCount = int.Parse(exchangeInfoTable["times"].ToString());
            }
        }
    }
    /// <summary>
    /// 解析精力
    /// </summary>
    /// <param name="table"></param>
    private void ParseEnergyData(Hashtable table)
    {
        // Restore parameters come from the cached EnergyData config, so each energy's cooldown and
        // amount are refreshed on every energy parse, before its counts and timer are read.
        ParseHCExchangeEnergy(table);

        EnergyDataList energyTable = EWDataManager.Instance.GetDataFromCache<EnergyDataList>("JsonData/EnergyData");
        EnergyData energyData = energyTable.GetStaminaData();
        _ParseEnergy(table, stamina, energyData, "stamina");

        energyData = energyTable.GetBpData();
        _ParseEnergy(table, bp, energyData, "bp");

        energyData = energyTable.GetApData();
        _ParseEnergy(table, ap, energyData, "ap");
    }

    /// <summary>
    /// Keys are built from the energy name: "stamina" reads "_stamina", "max_stamina" and
    /// "stamina_recover_time". Each key is optional, and a present current count marks the currency
    /// bar for refresh.
    /// </summary>
    private void _ParseEnergy(Hashtable table, Energy energy, EnergyData energyData, string energyKey)
    {
        energy.SetRestoreParams(energyData);

        string curStr = "_" + energyKey;
        if (table.ContainsKey(curStr))
        {
            energy.curCount = int.Parse(table[curStr].ToString());
            UICurrencyBar.NeedRefresh = true;
        }
        string maxStr = "max_" + energyKey;
        if (table.ContainsKey(maxStr))
        {
            energy.maxCount = int.Parse(table[maxStr].ToString());
        }

        string timeStr = energyKey + "_recover_time";
        if (table.ContainsKey(timeStr))
        {
            // The recover time is taken as the moment of the last restore, and the timer ends
            // restoreCD seconds later. With restoreCD 300 and a restore at T, the next restore
            // fires at T+300. A zero timestamp sets EndTime to DateTime.MinValue instead.
            energy.lastRestoredTimestamp = double.Parse(table[timeStr].ToString());
            energy.timer.StartTime = Timer.ServerTime;
            if (energy.lastRestoredTimestamp == 0)
            {
                energy.timer.EndTime = DateTime.MinValue;
            }
            else
            {
                DateTime lastRestoredTime = Timer.ConvertTimestampToDatetime(energy.lastRestoredTimestamp);
                energy.timer.EndTime = lastRestoredTime.AddSeconds(energy.restoreCD);
            }
            
            energy.timer.Init();
        }
    }

    /// <summary>
    /// Public entry for skill updates outside ParseData; a null table, a missing "skill" key or a
    /// non-Hashtable value is ignored.
    /// </summary>
    public void ParseCgsSkillData(Hashtable table)
    {
        if (table != null && table.ContainsKey("skill"))
        {
            Hashtable tempHash = table["skill"] as Hashtable;
            if (tempHash != null)
            {
                ParseSkillData(tempHash);
            }
        }
    }

    /// <summary>
    /// Recreates skillsDict if a caller set it to null, then overwrites one SkillInfo per skill id
    /// with its parsed level. Skills absent from the data are kept.
    /// </summary>
    private void ParseSkillData(Hashtable table)
    {
        if (skillsDict == null)
        {
            skillsDict = new Dictionary<string, SkillInfo>();
        }

        if (table.ContainsKey("skill_data"))
        {
            Hashtable tempHash = table["skill_data"] as Hashtable;
            if (tempHash != null)
            {
                IEnumerator enumerator = tempHash.Keys.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    string key = enumerator.Current as string;

                    SkillInfo skill = new SkillInfo();
                    skill.skillId = key;
                    skill.skillLv = int.Parse(tempHash[key].ToString());

                    skillsDict[key] = skill;
                }
            }
        }
    }

    /// <summary>
    /// Counts achievements whose current score reaches the requirement and whose id is not yet in
    /// achievedRewards; returns 0 when PVP info is missing or locked. For example, scores 10/10,
    /// 12/10 and 5/10, with the second already claimed, give 1.
    /// </summary>
    public int GetAvailablePVPAchievement()
    {
        if (pvpInfo == null || !pvpInfo.unlocked)
            return 0;

        PVPAchievementDataList achievementList = EWDataManager.Instance.GetDataFromCache<PVPAchievementDataList>("JsonData/PVPAchievementData");
        List<AchievementData> templist = achievementList.GetAchievementList(pvpInfo.progress);
        int achievementCnt = 0;
        for (int i = 0; i < templist.Count; i++)
        {
            if (templist[i].curScore >= templist[i].scoreRequired && !pvpInfo.achievedRewards.ContainsKey(templist[i].achievementId))
                achievementCnt++;               
        }
        return achievementCnt;
    }

    /// <summary>
    /// Uses the same counting rule as the PVP version, with the cached event achievement list for
    /// the active event id. No event, or an empty id, gives 0.
    /// </summary>
    public int GetAvailableBossEventAchievement()
    {
        if (bossEvent == null || String.IsNullOrEmpty(bossEvent.eventId) )
            return 0;

        EventAchievementDataList achievementList = EWDataManager.Instance.GetDataFromCache<EventAchievementDataList>("JsonData/EventAchievementData");
        List<EventAchievementData> templist = achievementList.GetAchievementList(bossEvent.eventId, bossEvent.progress);
        int achievementCnt = 0;
        for (int i = 0; i < templist.Count; i++)
        {
            if (templist[i].curScore >= templist[i].scoreRequired && !bossEvent.achievedRewards.ContainsKey(templist[i].achievementId))
                achievementCnt++;
        }
        return achievementCnt;


    }

    /// <summary>
    /// Copies the values into a new list, so callers can change the list without touching
    /// skillsDict; order follows dictionary enumeration.
    /// </summary>
    public List<SkillInfo> GetSkillDataList()
    {
        List<SkillInfo> data = new List<SkillInfo>();
        foreach (SkillInfo info in skillsDict.Values)
        {
            data.Add(info);
        }
        return data;
    }

    /// <summary>
    /// The entry key is the slot index and the value is the item table. Returns -1 without changes
    /// if the slot is taken; otherwise it fills a new config, using defaults for optional keys
    /// (part None, count 1), and returns the slot. IsNew depends only on whether "new" is present,
    /// not on its value.
    /// </summary>
    private int AddNewItemToInventory(DictionaryEntry de)
    {
        Hashtable table = de.Value as Hashtable;
        InventoryItemConfig newConf = new InventoryItemConfig();
        newConf.slotIndex = int.Parse(de.Key.ToString());

        if (inventoryDict.ContainsKey(newConf.slotIndex))
        {
            return -1;
        }
        newConf.ItemID = table["id"].ToString();
        
        if (table.Contains("Part"))
        {
            newConf.part = GetEquipmentPartTypeByName(table["Part"].ToString());
        }
        else
        {
            newConf.part = EquipmentPartTypes.None; //default
        }
        if (table.ContainsKey("ps"))
            newConf.powerScore = (int) (double) table["ps"];

        if (table.Contains("num"))
        {
            newConf.ItemCount = int.Parse(table["num"].ToString());
        }
        else
        {
            newConf.ItemCount = 1;
        }

        newConf.IsNew = table.Contains("new");


        if (table.Contains("Attrs"))
        {
            Hashtable attrTable = table["Attrs"] as Hashtable;
            newConf.ItemBaseAttack = (int) (double) attrTable["Attack"];
            newConf.ItemBaseDefence = (int) (double) attrTable["Defence"];
            newConf.ItemBaseHp = (int) (double) attrTable["Hp"];
        }

        if (table.Contains("Extra_Attrs"))
        {
            Hashtable attrTable = table["Extra_Attrs"] as Hashtable;

            newConf._extraAtt = attrTable;
        }
        else
        {
            newConf._extraAtt = null;
        }

        inventoryDict.Add(newConf.slotIndex, newConf);

        return newConf.slotIndex;
    }

    /// <summary>
    /// Applies one changed attribute to an existing slot, or returns -1 if the slot is missing; num
    /// may arrive as a double or a string. After any attribute, a count at or below zero removes
    /// the item, yet the slot is still returned: num 0 on slot 7 removes it and returns 7.
    /// </summary>
    private int ResetItemAttInInventory(int slotID, DictionaryEntry de)
    {
        if (!inventoryDict.ContainsKey(slotID))
        {
            return -1;
        }
        InventoryItemConfig conf = inventoryDict[slotID];
        if (de.Key.ToString() == "num")
        {
            // de.Value maybe double or string
            if (de.Value is double)
                conf.ItemCount = (int) (double) de.Value;
            else
                conf.ItemCount = int.Parse(de.Value as string);
        }

        if (de.Key.ToString() == "Attrs")
        {
            Hashtable attrTable = de.Value as Hashtable;
            conf.ItemBaseAttack = (int) (double) attrTable["Attack"];
            conf.ItemBaseDefence = (int) (double) attrTable["Defence"];
            conf.ItemBaseHp = (int) (double) attrTable["Hp"];
        }

        if (de.Key.ToString() == "Extra_Attrs")
        {
            Hashtable attrTable = de.Value as Hashtable;
            conf._extraAtt = attrTable;
        }

        if (de.Key.ToString() == "ps")
            conf.powerScore = (int) (double) de.Value;

            if (conf.ItemCount <= 0)
            inventoryDict.Remove(conf.slotIndex);

        return conf.slotIndex;
    }

    /// <summary>
    /// An "item" section is a full snapshot: the inventory is cleared and refilled, and without
    /// that section the inventory stays as it is. Equipment, when present, is likewise rebuilt.
    /// </summary>
    private void ParseInventoryData(Hashtable table)
    {

        if (table.ContainsKey("item"))
        {
            inventoryDict.Clear();
            Hashtable itemHash = table["item"] as Hashtable;
            foreach (DictionaryEntry de in itemHash)
            {
                AddNewItemToInventory(de);
            }
        }

        if (table.ContainsKey("equipment"))
        {
            ParseEquipmentData(table["equipment"] as Hashtable);
        }
    }

    /// <summary>
    /// Maps each part name to an inventory slot; names not found in equipmentPartNames become None.
    /// </summary>
    private void ParseEquipmentData(Hashtable table)
    {
        equipmentDict.Clear();

        foreach (DictionaryEntry de in table)
        {
            equipmentDict.Add(GetEquipmentPartTypeByName(de.Key.ToString()), int.Parse(de.Value.ToString()));
        }
    }

    /// <summary>
    /// One inventory slot. _extraAtt keeps the server's Extra_Attrs table by reference and is null
    /// when the item had none.
    /// </summary>
    [Serializable]
    public class InventoryItemConfig
    {
        public int slotIndex;
        public string ItemID;
        public int powerScore;
        public int ItemCount;
        public int ItemBaseHp;
        public int ItemBaseAttack;
        public int ItemBaseDefence;
        public bool IsNew;
        public EquipmentPartTypes part;
        public Hashtable _extraAtt = null;
    }
    /// <summary>
    /// A skill id with its level, built by ParseSkillData.
    /// </summary>
    public class SkillInfo
    {
        public string skillId;
        public int skillLv;
    }
    /// <summary>
    /// Each key is optional and handled on its own; exp, level and sc also push UI events.
    /// training_level, tokens and gear set counts merge into the existing dictionaries rather than
    /// replacing them.
    /// </summary>
    private void ParseRoleInfoData(Hashtable table)
    {
        if (table.ContainsKey("exp"))
        {
            exp = int.Parse(table["exp"].ToString());
            UIEventManager.PushEvent(UIEventType._TYPE_ON_UPDATE_EXP, true);
        }
        if (table.ContainsKey("level"))
        {
            level = int.Parse(table["level"].ToString());
            UIEventManager.PushEvent(UIEventType._TYPE_ON_UPDATE_ROLE_LEVEL, true);
            // A level change also raises the tutorial's new-gear flag.
            TutorialManager.Instance.IsHaveNewGear = true;
        }
        
        if (table.ContainsKey("ps"))
        {
            _totalPowerScore = int.Parse(table["ps"].ToString());
        }
        if (table.ContainsKey("sc"))
        {
            sc = int.Parse(table["sc"].ToString());
            UIEventManager.PushEvent(UIEventType._TYPE_ON_UPDATE_SC, true);
            UICurrencyBar.NeedRefresh = true;
        }
        if (table.ContainsKey("sc_info"))
        {
            Hashtable exchangeInfoTable = table["sc_info"] as Hashtable;
            if (exchangeInfoTable != null && exchangeInfoTable.ContainsKey("last_update"))
            {
                exchangeToSc.lastExchangedTime = long.Parse(exchangeInfoTable["last_update"].ToString());
            }
            if (exchangeInfoTable != null && exchangeInfoTable.ContainsKey("times"))
            {
                exchangeToSc.exchangedCount = int.Parse(exchangeInfoTable["times"].ToString());
            }
        }
        if (table.ContainsKey("training_level"))
        {
            Hashtable tempHash = table["training_level"] as Hashtable;
            foreach (DictionaryEntry kvp in tempHash)
            {
                EquipmentPartTypes type = GetEquipmentPartTypeByName(kvp.Key.ToString());
                int level = int.Parse(kvp.Value.ToString());
                trainingLevel[type] = level;
            }
        }

        //Role Properties
        if (table.ContainsKey("combat_attrs"))
        {
            Hashtable tempHash = table["combat_attrs"] as Hashtable;
            IEnumerator enumerator = tempHash.Keys.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string key = enumerator.Current as string;
                RoleDisplayProperty rdp = new RoleDisplayProperty();
                rdp.propertyName = key;
                rdp.propertyValue = float.Parse(tempHash[key].ToString());
                // Update-or-append by name: a matching property takes the new value and rdp is
                // nulled so it is not added again. Receiving Attack twice therefore keeps a single
                // Attack entry.
                foreach (RoleDisplayProperty p in _roleDisplayPropertyList)
                {
                    if (rdp.propertyName == p.propertyName)
                    {
                        p.propertyValue = rdp.propertyValue;
                        rdp = null;
                        break;
                    }
                }
                if (rdp != null)
                {
                    _roleDisplayPropertyList.Add(rdp);
                }
            }
        }

        if (table.ContainsKey("tutorial"))
        {
            // SaveData is assigned before Init so the tutorial initialises from the new data.
            TutorialManager.Instance.SaveData = table["tutorial"] as Hashtable;
            TutorialManager.Instance.Init();
        }
        // The Hashtable indexer yields null for a missing key, so a response without tokens simply
        // skips the merge.
        Hashtable token = table["token"] as Hashtable;
        if (token != null)
        {
            foreach (DictionaryEntry de in token)
            {
                tokenDict[de.Key.ToString()] = int.Parse(de.Value.ToString());
            }
        }
        // For each set id, the existing GearSetBuyCntInfo is reused or a new one is created, then
        // per-item buy counts are overwritten, each parsed as a double and truncated. setId on the
        // info object is not filled here.
        if (table.ContainsKey("gear_set_info"))
        {
            Hashtable tempHash = table["gear_set_info"] as Hashtable;
            if (tempHash != null)
            {
                IEnumerator allGearSetIdEnumerator = tempHash.Keys.GetEnumerator();
                while (allGearSetIdEnumerator.MoveNext())
                {
                    string setId = allGearSetIdEnumerator.Current as string;
                    GearSetBuyCntInfo setItemInfo = GetGearSetBuyCntInfo(setId);
                    if (setItemInfo == null)
                    {
                        setItemInfo = new GearSetBuyCntInfo();
                        gearSetBuyCnt[setId] = setItemInfo;
                    }
                    Hashtable setItemTable = tempHash[setId] as Hashtable;
                    if (setItemTable != null)
                    {
                        IEnumerator itemIdEnumerator = setItemTable.Keys.GetEnumerator();
                        while (itemIdEnumerator.MoveNext())
                        {
                            string setItemKey = itemIdEnumerator.Current as string;
                            setItemInfo.setItemCnt[setItemKey] = (int)double.Parse(setItemTable[setItemKey].ToString());
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Per-item purchase counts for one gear set, keyed by item id.
    /// </summary>
    public class GearSetBuyCntInfo
    {
        public string setId;
        public Dictionary<string, int> setItemCnt = new Dictionary<string, int>();
    }

    /// <summary>
    /// 解析数据, 从其他地方获得的数据在该处处理
    /// </summary>
    /// <param name="table"></param>
    public void Retrieve(Hashtable table)
    {
        // initiated decides between a full rebuild and an incremental merge; the role-updated
        // callback fires in both cases.
        if (!initiated)
        {
            Init(table);
        }
        else
        {
            Update(table);
        }

        PlayerAccountManager.Instance.InvokeCallbackOnRoleUpdated();
    }

    /// <summary>
    /// The order matters: ResetData clears initiated, so initiated is set only after parsing, and
    /// validity is computed last.
    /// </summary>
    public void Init(Hashtable table)
    {
        ResetData();
        ParseData(table);
        FakeData();
        initiated = true;

        this.valid = CheckValid();
    }

    public void Update(Hashtable table)
    {
        // Ignores data until Init has run.
        if (!initiated) return;

        ParseData(table);

        this.valid = CheckValid();
    }

    /// <summary>
    /// Stops the three energy timers; unlike Energy.Reset, it does not replace the timer objects.
    /// </summary>
    public void Destroy()
    {
        if (stamina.timer != null)
            stamina.timer.Destroy();

        if (bp.timer != null)
            bp.timer.Destroy();

        if (ap.timer != null)
            ap.timer.Destroy();
    }

    /// <summary>
    /// Only the role type is checked; parsed content does not affect validity.
    /// </summary>
    bool CheckValid()
    {
        return (roleType != EW_CONST.ROLETYPE.NONE);
    }

    /// <summary>
    /// Null for an empty slot.
    /// </summary>
    public InventoryItemConfig GetInventoryItemConfig(int slot)
    {
        return inventoryDict.ContainsKey(slot) ? inventoryDict[slot] : null;
    }

    //检查属性是否已经穿戴
    public bool IsEquipped(InventoryItem itemInventory)
    {
        // Searches the values, so the answer is true if the slot is equipped in any part.
        return equipmentDict.ContainsValue(itemInventory.slot);
    }

    //穿戴属性
    public void EquipItem(InventoryItem itemInventory)
    {
        // Ignores slots that are not in the inventory and items that are not gear; the target part
        // comes from the InventoryItem itself.
        if (inventoryDict.ContainsKey(itemInventory.slot) && itemInventory.IsGear())
        {
            //may replace the item in the part
            equipmentDict[itemInventory.itemPart] = itemInventory.slot;
        }
    }
    public string[] GetCurrentEquipedGearIds()
    {
        return GetEquippedGearIds(equipmentDict);
    }
    /// <summary>
    /// Resolves each equipped slot through this role's inventory. The array has one entry per
    /// equipped part, in dictionary enumeration order.
    /// </summary>
    public string[] GetEquippedGearIds(Dictionary<EquipmentPartTypes, int> equipDict)
    {
        string[] strs = new string[equipDict.Count];

        int i = 0;
        foreach (KeyValuePair<EquipmentPartTypes, int> kvp in equipDict)
        {
            InventoryItemConfig itemConfig = inventoryDict[kvp.Value];
            strs[i++] = itemConfig.ItemID;
        }
        return strs;
    }
    /// <summary>
    /// Reads the part-to-slot map from the account's current role, which is not necessarily this
    /// instance, but resolves the slot in this instance's inventory. Returns null if either lookup
    /// fails.
    /// </summary>
    public InventoryItemConfig GetCurrentEquipedGearInfo(EquipmentPartTypes gearType)
    {
        Dictionary<EquipmentPartTypes, int> dict = PlayerAccountManager.Instance.accountInfo.curRoleInfo.equipmentDict;
        if (dict != null &&
            dict.ContainsKey(gearType))
        {
            int gearSlot = dict[gearType];
            if (inventoryDict != null &&
                inventoryDict.ContainsKey(gearSlot))
            {
                return inventoryDict[gearSlot];
            }
        }

        return null;
    }

    /// <summary>
    /// Partial update from a later response: only role_info is parsed, and the role-updated
    /// callback fires only when that section exists.
    /// </summary>
    public void ParseCgsResultForRole(Hashtable data)
    {
        if (data == null)
            return;
        Hashtable role_info = data["role_info"] as Hashtable;
        
        if (role_info != null)
        {
            ParseRoleInfoData(role_info);
            PlayerAccountManager.Instance.InvokeCallbackOnRoleUpdated();
        }
    }

    /// <summary>
    /// This and the pvp_config, eventboss, energy and gacha variants below each parse their section
    /// only when it is a Hashtable; unlike the role_info variant, they fire no callback.
    /// </summary>
    public void ParseCgsResultForPVP(Hashtable data)
    {
        if (data == null)
            return;
        Hashtable table = data["pvp_info"] as Hashtable;
        if (table != null)
        {
            ParsePVPData(table);
        }
    }
    public void ParseCgsResultForPVPConfig(Hashtable data)
    {
        if (data == null)
            return;
        Hashtable table = data["pvp_config"] as Hashtable;
        if (table != null)
        {
            ParsePVPConfig(table);
        }
    }
    public void ParseCgsResultForEvent(Hashtable data)
    {
        if (data == null)
            return;
        Hashtable table = data["eventboss"] as Hashtable;
        if (table != null)
        {
            ParseEventData(table);
        }
    }
    public void ParseCgsResultForEnergy(Hashtable data)
    {
        if (data == null)
            return;
        Hashtable table = data["energy"] as Hashtable;
        if (table != null)
        {
            ParseEnergyData(table);
        }
    }
    public void ParseCgsResultForGacha(Hashtable data)
    {
        if (data == null)
            return;
        Hashtable table = data["gacha"] as Hashtable;
        if (table != null)
        {
            ParseGachaData(table);
        }
    }
    /// <summary>
    /// Unlike the other partial updates, this one forwards the section whenever the key exists.
    /// </summary>
    public void ParseCgsResultForConstellation(Hashtable data)
    {
        if (data == null)
            return;
        if (data.ContainsKey(("constellation")))
        {
            ParseConstellationData(data["constellation"] as Hashtable);
        }
    }
    
    /// <summary>
    /// Applies an item result: the "items" table inside "add" inserts new slots, and "change" maps
    /// slot ids to changed attributes. Touched slots are appended to slots when it is non-null.
    /// Returns true if an add list was present or any known slot changed, and in that case
    /// refreshes inventory tips and the tutorial gear flag.
    /// </summary>
    public bool ParseCgsResultForItem(Hashtable table, ref List<int> slots)
    {
        bool ret = false;
        int targetSlotIndex = -1;

        Hashtable new_items = table["add"] as Hashtable;
        if (new_items != null)
        {
            Hashtable items_added = new_items["items"] as Hashtable;
            if (items_added != null)
            {
                foreach (DictionaryEntry de in items_added)
                {
                    targetSlotIndex = AddNewItemToInventory(de);
                    if (targetSlotIndex < 0)
                    {
                        // A taken slot is logged and skipped; the rest of the add list still
                        // applies.
                        Debug.LogError("item " + de.Key + " is already in inventory!");
                    }
                    else if (slots != null)
                    {
                        slots.Add(targetSlotIndex);
                    }
                }
                ret = true;
            }
        }

        if (table["change"] != null)
        {
            Hashtable items_change = table["change"] as Hashtable;
            if (items_change != null)
            {
                foreach (DictionaryEntry de in items_change)
                {
                    targetSlotIndex = int.Parse(de.Key as string);
                    if (inventoryDict.ContainsKey(targetSlotIndex))
                    {
                        ret = true;
                        Hashtable attributes = de.Value as Hashtable;
                        foreach (DictionaryEntry item in attributes)
                        {
                            // Each attribute goes through ResetItemAttInInventory. A result of -1
                            // means the slot has gone, so the remaining attributes for that slot
                            // are skipped.
                            targetSlotIndex = ResetItemAttInInventory(targetSlotIndex, item);
                            if (targetSlotIndex < 0)
                            {
                                Debug.LogError("item " + de.Key + " is not in inventory!");
                                break;
                            }

                        }
                        if (targetSlotIndex > 0 && slots != null)
                        {
                            slots.Add(targetSlotIndex);
                        }

                    }
                    else
                    {
                        Debug.LogError("wrong slot id " + de.Key);
                    }
                }
            }
        }
        if (ret)
        {
            GeneralTipsManager.Instance.RefreshInventory();
            TutorialManager.Instance.IsHaveNewGear = true;
        }

        return ret;
    }

    /// <summary>
    /// Counts entries whose IsNew flag is set; FlagAllItemsToOld clears every such flag.
    /// </summary>
    public int NewItemsCount()
    {
        int count = 0;
        foreach (var item in inventoryDict)
        {
            if (item.Value.IsNew) count ++;
        }

        return count;
    }

    public void FlagAllItemsToOld()
    {
        foreach (var item in inventoryDict)
        {
            item.Value.IsNew = false;
        }
    }

    /// <summary>
    /// Removes from inventoryDict only; equipmentDict entries are left as they are. A missing slot
    /// is ignored.
    /// </summary>
    public void RemoveItem(int slot)
    {
        if (inventoryDict.ContainsKey(slot))
        {
            inventoryDict.Remove(slot);
        }
    }

    /// <summary>
    /// Null, empty or unknown ids count as zero.
    /// </summary>
    public int GetTokenCount(string tokenId)
    {
        if (String.IsNullOrEmpty(tokenId) || !tokenDict.ContainsKey(tokenId))
            return 0;
        return tokenDict[tokenId];
    }
    
    /// <summary>
    /// Linear search by exact name; returns null if absent.
    /// </summary>
    public RoleDisplayProperty GetRoleDisplayProperty(string propertyName)
    {
        foreach (RoleDisplayProperty propertyInfo in _roleDisplayPropertyList)
        {
            if (propertyInfo.propertyName == propertyName)
                return propertyInfo;
        }
        return null;
    }

    /// <summary>
    /// Removes the chapter entry by id when present.
    /// </summary>
    public void RemoveRandomStory(string randomChapterId, string missionId)
    {
        if (_randomStoryData.Contains(randomChapterId))
        {
            _randomStoryData.Remove(randomChapterId);
        }
    }

    /// <summary>
    /// Returns true as soon as any unlocked constellation has an empty socket whose enable level
    /// this role has reached. For example, level 20 with an empty socket enabled at 15 returns
    /// true.
    /// </summary>
    public bool IsHaveEmptyConstellationSocket()
    {
        foreach (ConstellationConfig config in ConstellationManager.Instance.configMap.Values)
        {
            if (!config.unlocked) continue;

            for (int startIndex = 0; startIndex < config.sockets.Count; startIndex++)
            {
                if (level >= config.sockets[startIndex].enableLevel && String.IsNullOrEmpty(config.sockets[startIndex].socketedId))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true if any trained part's level is below the role level, for example role level 12
    /// with a part at 10.
    /// </summary>
    public bool IsHaveAvailableTrainingItem()
    {
        foreach (KeyValuePair<EquipmentPartTypes, int> kvp in trainingLevel)
        {
            if (kvp.Value < level)
                return true;
        }
        return false;

    }
    /// <summary>
    /// One combat attribute for display; IsPercentage looks up the cached attribute list on every
    /// read.
    /// </summary>
    public class RoleDisplayProperty
    {
        public string propertyName = string.Empty;
        public float propertyValue = 0;
        public bool isGroupTitle = false;

        public bool IsPercentage
        {
            get
            {
                UIAttributeList attributeList = EWDataManager.Instance.GetObjFromCache<UIAttributeList>("Assets/UI/ScriptObjects/UIAttributeList.asset");
                return attributeList.IsAttributePercentage(propertyName);
            }
        }
    }

    /// <summary>
    /// A regenerating pool: a Timer counts down to the next restore, and when it ends the count
    /// grows by restoreAmount.
    /// </summary>
    public class Energy
    {
        public int curCount = 0;
        public int maxCount = 0;
        // in second
        public double lastRestoredTimestamp = 0;
        /// <summary>
        /// These defaults of 300 seconds and 1 point apply until SetRestoreParams runs.
        /// </summary>
        public int restoreCD = 300;
        public int restoreAmount = 1;

        public Timer timer = new Timer();

        /// <summary>
        /// Takes the interval and amount from config; an interval of 5 gives restoreCD 300.
        /// </summary>
        public void SetRestoreParams(EnergyData energyData)
        {
            restoreCD = energyData.recoverInterval * 60; // from minute to second
            restoreAmount = energyData.recoverAmount;
        }

        /// <summary>
        /// Destroys any existing timer before replacing it, then wires the end callback onto the
        /// new one.
        /// </summary>
        public void Reset()
        {
            curCount = 0;
            maxCount = 0;
            if (timer != null)
                timer.Destroy();
            timer = new Timer();
            timer.CallbackEnd = OnTimerEnd;
        }

        private void OnTimerEnd()
        {
            // The count is clamped to the range 0 to maxCount, and the timer restarts only while
            // still below the maximum. At 3 of 5 with amount 1 it becomes 4 and schedules another
            // restore restoreCD seconds on; at 4 of 5 it reaches 5 and stops.
            curCount = Mathf.Clamp(curCount + restoreAmount, 0, maxCount);
            if (curCount < maxCount)
            {
                timer.StartTime = Timer.ServerTime;
                timer.EndTime = timer.StartTime.AddSeconds(restoreCD);
                timer.Init();
            }

            // notify office bar to refresh
            UICurrencyBar.NeedRefresh = true;
        }
    }
    /// <summary>
    /// A value type, so updates must go through the field that holds it, as the parsers do.
    /// </summary>
    public struct HCExchangeInfo
    {
        public int exchangedCount;
        public long lastExchangedTime;
    }

    public class PVPConfig
    {
        public string tournamentId;
        public long startTime;
        public long endTime;
        public long nextSeasonStartTime;

        /// <summary>
        /// Negative remaining time means the next season's start timestamp has already passed.
        /// </summary>
        public bool IsNextSeasonStarted()
        {
            return Timer.GetRemainingTime(Timer.ConvertTimestampToDatetime(nextSeasonStartTime)) < TimeSpan.Zero;
        }
    }

    public class PVPInfo
    {
        public string tournamentId;
        public int curScore;
        public int totalMatchCount;
        public int winMatchCount;
        public Dictionary<string, long> achievedRewards = new Dictionary<string, long>();
        public Dictionary<string, int> progress = new Dictionary<string, int>();

        /// <summary>
        /// Computed on every read from the pvp_unlock_level config and the account's current role
        /// level, not from this object's data.
        /// </summary>
        public bool unlocked
        {
            get
            {
                PlayerBasicDataList data = EWDataManager.Instance.GetDataFromCache<PlayerBasicDataList>("JsonData/PlayerBasicData");
                int unlockLevel = (int)(data.GetPlayerBasicData("pvp_unlock_level").configVal);
                return PlayerAccountManager.Instance.accountInfo.curRoleInfo.level >= unlockLevel;
            }
        }
    }

    public class BossEvent
    {
        public string eventId;
        public int totalVp;
        public string titleIds;   
        public long startTime;
        public long endTime;

        public Dictionary<string, long> achievedRewards = new Dictionary<string, long>();      
        public Dictionary<string, int> progress = new Dictionary<string, int>();
        public Dictionary<string, int> bossList = new Dictionary<string, int>();

        /// <summary>
        /// Returns the progress value for the type, or 0 when none was reported.
        /// </summary>
        public int GetCurrentScore(string achievementType)
        {
            if (progress.ContainsKey(achievementType))
            {
                return progress[achievementType];
            }
            return 0;
        }
    }

    /// <summary>
    /// Per-gacha counters: _countsAlreadyPlay comes from reward_info, _totalCount from total_count,
    /// and the other two from the free_count pair.
    /// </summary>
    public class CDAndCount
    {
        public long _lastDoTime;
        public int _countsCanPlay;
        public int _countsAlreadyPlay;

        public int _totalCount;

    }
}

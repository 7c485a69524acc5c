/*
 * Game-wide enums and constants cover data sync timing, layer numbers, input key slots, battle
 * tuning, currency names and network connection strings. Most are compile-time const values. A few
 * are static fields that are set when the class is first initialized and can still be reassigned
 * at runtime.
 */
using UnityEngine;

/// <summary>
/// class EW_CONST
/// </summary>
public class EW_CONST
{
    public enum DATA_SYNC_TYPE
    {
        POSITION = 0,
        ROTATION,
        AI_STATE,
        /// <summary>
        /// NUM follows AI_STATE, so it equals 3, the number of sync types before it.
        /// </summary>
        NUM
    }
    /// <summary>
    /// Both arrays hold two entries, and both entries are 0.1.
    /// </summary>
    public static float[] DATA_REFRESH_TIME = { 0.1f, 0.1f };
    public static float[] DATA_SYNC_THRESHOLD = { 0.1f, 0.1f };


    public enum NET_POSITION_SYNC_LEVEL
    {
        LEVEL_0 = 0,
        LEVEL_1,
        LEVEL_2,
        LEVEL_3,
        /// <summary>
        /// LEVEL_0 to LEVEL_3 run 0 to 3, while LEVEL_MAX is set to 10 rather than following on as
        /// 4.
        /// </summary>
        LEVEL_MAX = 10
    }

    public enum ROLETYPE
    {
        NONE = -1,
        WARRIOR,
        ASSASSIN,
        MAGE,
        PALADIN,
        /// <summary>
        /// NONE is -1, so WARRIOR starts at 0 and COUNT ends at 4, the number of real roles.
        /// </summary>
        COUNT
    }

    /// <summary>
    /// A member's guild role as the server numbers it, the same numbers as GuildManager.GuildAccess.
    /// </summary>
    public enum Guild_role
    {
        /// <summary>
        /// The casts tie each value to GuildAccess, so these values track any renumbering there.
        /// </summary>
        ROLE_GUILD_LEADER = (int)GuildManager.GuildAccess.ROLE_GUILD_OWNER,
        ROLE_GUILD_OFFICER = (int)GuildManager.GuildAccess.ROLE_GUILD_MANAGER,
        ROLE_GUILD_MEMBER = (int)GuildManager.GuildAccess.ROLE_GUILD_MEMBER
    }


    //================================================================
    // Basic
    //================================================================
    public const string BUNDLE_BASE_FILTER = "^base_.*";
    public const string CONST_SAVE_VERSION = "3.0.0";

    /// <summary>
    /// k_difficulty_level_names has three entries. In order they line up with
    /// DIFFICULTY_LEVEL_NORMAL, HARD and LEGENDARY (0, 1, 2) further down.
    /// </summary>
    public const int k_max_difficulty_level = 1;
    public const int k_difficulty_level_count = 2;
    public static string[] k_difficulty_level_names =
    {
        "IDS_DIFFICULTY_LEVEL_NORMAL",
        "IDS_DIFFICULTY_LEVEL_HARD",
        "IDS_DIFFICULTY_LEVEL_LEGENDARY",
    };

    public const int MAX_PLAYERS = 2;
    public const int MAX_DAMAGE_TYPE = 5;
    public const int MAX_EQUIP = 14;
    public const string NONE_STR = "none";

    public const int NORMAL_SIGHT_LEVEL = 5;


    /// <summary>
    /// All layer numbers here fall inside Unity's 32 layers, 0 to 31.
    /// </summary>
    public const int LAYER_DEFAULT = 0;
    public const int LAYER_NEUTRAL_1 = 11;
    public const int LAYER_NEUTRAL_WEAPON_DAMAGE_1 = 12;
    public const int LAYER_NEUTRAL_2 = 13;
    public const int LAYER_NEUTRAL_WEAPON_DAMAGE_2 = 14;
    public const int LAYER_NEUTRAL_WEAPON_PHYSICAL_1 = 15;
    public const int LAYER_NEUTRAL_WEAPON_PHYSICAL_2 = 16;
    public const int LAYER_NEUTRAL_BODY_1 = 17;
    public const int LAYER_NEUTRAL_BODY_2 = 18;

    public const int LAYER_ENEMY = 19;
    public const int LAYER_ENEMY_WEAPON = 20;

    public const int LAYER_FRIENT = 21;
    public const int LAYER_FRIENT_WEAPON = 22;

    public const int LAYER_NONE = 23;

    public const int LAYER_WALL = 26;
    public const int LAYER_WALL_AIR = 27;
    public const int LAYER_GROUND = 28;

    public const int LAYER_TRIGGER = 30;

    public const int LAYER_UNSTATIC_OBJ = 9;


    public const float FLASH_NO_TARGET_LENGTH = 3.0f;


    //================================================================
    // 操作mapping
    //================================================================
    public const int EW_KEY_DIRECTION = 0;

    public const int EW_KEY_ATTACK_1 = 1;
    public const int EW_KEY_ATTACK_2 = 2;
    public const int EW_KEY_ATTACK_3 = 3;
    public const int EW_KEY_ATTACK_4 = 4;
    public const int EW_KEY_ATTACK_5 = 5;
    /// <summary>
    /// EW_KEY_FOR_TOUCH and EW_KEY_ATTACK_6 share the value 6.
    /// </summary>
    public const int EW_KEY_FOR_TOUCH = 6;

    public const int EW_KEY_ATTACK_6 = 6;
    public const int EW_KEY_ATTACK_7 = 7;
    public const int EW_KEY_ATTACK_8 = 8;
    public const int EW_KEY_ATTACK_9 = 9;
    public const int EW_KEY_ATTACK_10 = 10;

    public const int EW_KEY_ACTION_1 = 11;
    public const int EW_KEY_ACTION_2 = 12;
    /// <summary>
    /// EW_KEY_MAX is 13, one past EW_KEY_ACTION_2 (12), so the key slots are 0 through 12.
    /// </summary>
    public const int EW_KEY_MAX = 13;


    // Battle
    public const float SLOW_DAMAGE_SCALE = 1.2f;
    public const int NETWORK_ID_ENEMY_START = 0;
    public const int NETWORK_ID_HERO_START = 10000;
    public const string LEVEL_TOWN = "town";
    public const string LEVEL_TUTORIAL = "village";
    public const float NETWORK_POS_RANGE = 0.5f;
    public const int GLOBAL_EFFECT_START = 100;
    public const int EOT_REFRESH_TIME = 1;        // seconds
    public const int SEEK_ANGLE_NORMAL = 60;      // degrees
    public const int SEEK_ANGLE_PRO = 180;      // degrees
    public const int HILL_WEIGHT = 99999;
    public const int GLOBAL_EFFECT_COUNT = 50;
    public const int MAX_BLEND_FRAMECOUNT = 999;
    /// <summary>
    /// This works out to 999 - 2 = 997.
    /// </summary>
    public const int MAX_SAFE_FRAMECOUNT = EW_CONST.MAX_BLEND_FRAMECOUNT - 2;
    public const float ATTACK_COMBO_LAST_TIME = 0.3f;
    public const float TIME_FIXEDSTEP = 0.02f;
    public const int ELITE_DANGER_LEVEL = 10;
    public const int BOSS_DANGER_LEVEL = 20;
    /// <summary>
    /// At -1 this value sits below every non-negative index, so it cannot match a real attack
    /// index.
    /// </summary>
    public const int UNVIABLE_ATTACK_INDEX = -1;
    public const int MAX_ATTACK_INDEX = 256;

    public const int MAX_WEIGHT_FOR_ACTOR = 550;
    public const int MIN_WEIGHT_FOR_ACTOR = 1;
    public const int MID_WEIGHT_FOR_ACTOR = 50;

    public const int SUPER_ARMOR_LVL0 = 0;
    public const int SUPER_ARMOR_LVL1 = 1;
    public const int SUPER_ARMOR_LVL2 = 2;
    /// <summary>
    /// The armor levels run 0 to 2, and SUPER_ARMOR_LVL_MAX (3) is one past the last of them.
    /// </summary>
    public const int SUPER_ARMOR_LVL_MAX = 3;

    public const int k_max_evolution_level = 4;
    public const int k_evolution_material_count = 3;

    public const float k_juhua_speed = 0.1f;

    public const float GLUON_ATTRIBUTE_TIMEOUT = 15f;
    public const float GLUON_REQUEST_LONG_TIMEOUT = 30f;
    public const float GLUON_REQUEST_TIMEOUT = 15f;
    public const float GLUON_RECONNECT_TIMEOUT = 16f;
    public const float GLUON_RECONNECT_DELAY = 3f;
    public const float GLUON_BLOCK_LV1_TIMEOUT = 0.001f;

    public const int WEIGHT_FOR_G_EFFECT = 100;
    public const int WEIGHT_MAX_FOR_G_EFFECT = 1000;

    public const float POTION_TIME = 6.0f;

    public const string WEAPON_HIT_SOUND_SLASH = "sfx_weapon_slash";
    public const string WEAPON_HIT_SOUND_BLUNT = "sfx_weapon_blunt";
    public const string WEAPON_HIT_SOUND_CLAW = "sfx_weapon_claw";


    public const int WALKMASK_ALL = -1;
    public const int WALKMASK_NORMAL = 1;

    public const string k_soft_currency = "money";
    public const string k_hard_currency = "hard_currency";
    public const string k_valor_point = "valor_point";
    public static string[] k_token_names =
    {
        "token_wood",
        "token_iron",
        "token_gold",
        "token_springfestival",
        "token_rune",
        "token_rune1",
        "token_pvp",
        "token_live1",
    };
    /// <summary>
    /// This is static rather than const, so it can be changed at runtime. It caps the display at
    /// eight digits of nines.
    /// </summary>
    public static int MAX_CURRENCY_VALUE_FOR_DISPLAY = 99999999;

    public const float REAL_G = -15f;


    public const string k_last_level_id = "Gothic_boss";

    public const int k_required_quest_id_normal = 2024;
    /// <summary>
    /// Both difficulties name the same quest id.
    /// </summary>
    public const int k_required_quest_id_hard = 2024;

    public const int DIFFICULTY_LEVEL_NORMAL = 0;
    public const int DIFFICULTY_LEVEL_HARD = 1;
    public const int DIFFICULTY_LEVEL_LEGENDARY = 2;

    public const int BATTLE_COUNTER_ATTACK_PARAM = 3;

    /// <summary>
    /// Both timeouts hold 30: one is typed short and the other int.
    /// </summary>
    public const short PHOTON_TIMEOUT = 30;
    public const int PHOTON_TIME_OUT = 30;

    public static string PHOTON_CONNECT_VERSION_STAGE = "v_1.0.0_stage";
    /// <summary>
    /// The text is built when the class is first initialized by appending the name of the
    /// RuntimePlatform enum value, giving "v_1.0.0_live_Android" on Android.
    /// </summary>
    public static string PHOTON_CONNECT_VERSION_LIVE = "v_1.0.0_live_" + Application.platform;

    public const string PVP_STRING = "pvp";
}

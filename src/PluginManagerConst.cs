using System;
using Zenmetor.ZenmetorAnalytic;

/// <summary>
/// Settings of the third-party services that PluginManager starts, and the game state that its
/// tracking events report (current mission, last purchase, play time).
/// </summary>
public class PluginManagerConst
{
	#region Service settings
	// The services are stand-ins here, so no account keys are set.
	public const string ADCOLONY_APP_ID = "";
	public const string ADCOLONY_ZONE_ID_VIDEO_REWARD = "";
	public const string ADCOLONY_ZONE_ID_MORE_APPS = "";
	public const string ADX_URL_SCHEME = "";
	public const string ADX_CLIENT_ID = "";
	public const string ADX_APPLE_ID = "";
	public const string CHARTBOOST_APP_ID = "";
	public const string CHARTBOOST_APP_SIGNATURE = "";
	public const string FLURRYADS_API_KEY = "";
	public const string FLURRYADS_ADSPACE_NAME = "";
	/// <summary>
	/// Hard currency granted for one rewarded video.
	/// </summary>
	public const uint FLURRYADS_REWARD_AMOUNT = 1;
	public const AnalyticsClient.AWSRegion GLUANALYTIC_REGION = AnalyticsClient.AWSRegion.Unknown;
	public const string GLUANALYTIC_ACCOUNT_ID = "";
	public const string GLUANALYTIC_POOL_ID = "";
	public const string GLUANALYTIC_AUTH_ROLE = "";
	public const string GLUANALYTIC_UNAUTH_ROLE = "";
	public const string GLUANALYTIC_STREAM_NAME = "";
	public const string GLUANALYTIC_APP_NAME = "";
	public const string GLUANALYTIC_ENVIRONMENT = "";
	public const string HELPSHIFT_API_KEY = "";
	public const string HELPSHIFT_DOMAIN_NAME = "";
	public const string HELPSHIFT_APP_ID = "";
	public const string KONTAGENT_API_KEY = "";
	public const string MOPUB_ITUNES_APP_ID = "";
	public const string MOPUB_UNIT_ID_PHONE = "";
	public const string MOPUB_UNIT_ID_TABLET = "";
	public const string NANIGANS_FACEBOOK_ID = "";
	public const string PLAYHAVEN_TOKEN = "";
	public const string PLAYHAVEN_SECRET = "";
	public const string TRIALPAY_INTEGRATION_CODE = "";
	#endregion

	#region Battle end info
	/// <summary>
	/// Positions in the "mission_result" array of a battle end reply.
	/// </summary>
	public const int BATTLE_END_INFO_INDEX_VICTORY_COUNT = 0;
	public const int BATTLE_END_INFO_INDEX_LOSE_COUNT = 1;
	public const int BATTLE_END_INFO_INDEX_MISSION_ID = 2;
	public const int BATTLE_END_INFO_INDEX_MISSION_TYPE = 3;
	public const int BATTLE_END_INFO_INDEX_MISSION_REGION = 4;
	#endregion

	#region Tracked state
	/// <summary>
	/// Tracking id of the current mission; 0 outside a mission.
	/// </summary>
	public static int MissionID = 0;
	public static string MissionIDString = string.Empty;
	public static string MissionType = string.Empty;
	public static string MissionRegion = string.Empty;
	public static string MissionRate = string.Empty;
	/// <summary>
	/// "success" or "fail" for the last mission.
	/// </summary>
	public static string MissionResult = string.Empty;
	public static string FarestMissionID = string.Empty;
	public static string LastGachaId = string.Empty;
	public static int LastGachaSpinNum = 0;
	public static string LastIAPID = string.Empty;
	public static string TournamentID = string.Empty;
	public static int ValorPoint = 0;
	public static string GuildGUID = string.Empty;

	public static string ABGroup
	{
		get { return SydanoConfigs.ABGroup; }
	}

	public static DateTime GameStartTime = DateTime.Now;
	public static DateTime GameEndSplashLoadTime = DateTime.Now;
	/// <summary>
	/// Seconds spent paused, taken off the time in game.
	/// </summary>
	public static double PauseTime = 0;

	/// <summary>
	/// Whole seconds from the game's start to the end of the splash loading.
	/// </summary>
	public static int GameLoadingTime
	{
		get { return (int)(GameEndSplashLoadTime - GameStartTime).TotalSeconds; }
	}
	#endregion
}

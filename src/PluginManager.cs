#define LOGGING_LEVEL_ERROR

#if UNITY_EDITOR
#define UNITY_EDITOR
#endif

using System;
using System.Text;
using Zenmetor;
using Zenmetor.ZenmetorAnalytic;
using Zenmetor.Geolocation;
using Zenmetor.MoPub;
using Zenmetor.AsyncOperations.Coroutines;
using Zenmetor.PushNotifications;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// In this class, we will hold all  3rd party call list.
/// AdColony.
/// MobileDevice.
/// PlayHaven.
/// All these plugin will be trigger in this class.
/// </summary>
public class PluginManager : MonoBehaviour
{
    //AdColony
    private static PluginManager _instance;
    public static PluginManager Instance
    {
        get
        {
            return _instance;
        }
    }

    private bool _isVideoInited = false;

    //PlayHaven
    private bool _isPHLaunched = false;

    //ZenmetorAnalytic
    private AnalyticsClient _analytics = null;
    private Locator _locator = null;
	
    //HelpShift
    private string _helpShiftNotificationCountStr = null;
    private bool IsPlayHavenUrl = false;// Support pause music when url;

    public AnalyticsClient AnalyticsInstance
    {
        get
        {
            return _analytics;
        }
    }

    //Local push
    private static int _badgeCount = 1;

    //MoPub
	IMoPub moPub;
	IMoPubInterstitialPrefetch moPubInterstialPrefecth;
    private static int moPubShowIntervalMinitues = 5;
    private bool isTutorialFinished = false;
    private bool isTutorialEndPHEd = false;
    private DateTime lastMoPubTime = DateTime.MinValue;

    // A map between mission id and quest id. Only called for GA.
    Dictionary<string, string> midDict = new Dictionary<string, string>();
    Dictionary<string, string> mtDict = new Dictionary<string, string>();

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        if (_instance == null || (!_instance))
        {
            _instance = this;
        }

        DontDestroyOnLoad(_instance);
    }

    private void Start()
    {
		// Erase localpush notifications.
        CleanPN();
	}

    private void OnDestroy()
    {
        Zenmetor.PlayHavenInterface.OnDismiss -= PlayHaven_OnDismiss;
        Zenmetor.PlayHavenInterface.OnError -= PlayHaven_OnError;
        Zenmetor.PlayHavenInterface.OnShouldOpenContentNotification -= PlayHaven_OnPushContent;
        Zenmetor.PlayHavenInterface.OnShouldOpenUrlNotification -= PlayHaven_OnPushURL;
        Zenmetor.PlayHavenInterface.Destroy();

        Zenmetor.HelpShift.onNotificationCountReceived -= HelpShift_OnNotificationCountReceived;
    }

    private void Update()
    {
    }

    /// <summary>
    /// This function is used to init all plugin In this class.
    /// </summary>
    public void InitPluginAfterStart()
    {
		// Init ZenmetorAnalytics and Geolocation for 7.0.0 and later others.
		if (PluginManager.CompareIOSVersion("6.9.9") > 0)
		{
			LoggerSingleton<AppLogger>.Info("Init Plugin For 7.0.0 and Later");
			InitZenmetorAnalytics();
			InitGeolocation();
		}
		else
		{
			LoggerSingleton<AppLogger>.Info("Not Plugin For 7.0.0 and Later");
		}
		
        InitKontagent();
        InitPlayHaven();
        InitCharBoost();
        InitAdX();
        InitMoPub();
    }

    public void InitPluginAfterLogin()
    {
        string curUserId = PlayerAccountManager.Instance.accountInfo.curUserId.ToString();
        InitVideoAds(curUserId);
        InitTrialPay(curUserId);
        InitHelpShift(curUserId);
        InitNanigans(curUserId);
    }

    private void InitZenmetorAnalytics()
    {
        _analytics = new AnalyticsClient(PluginManagerConst.GLUANALYTIC_REGION,
            PluginManagerConst.GLUANALYTIC_ACCOUNT_ID,
            PluginManagerConst.GLUANALYTIC_POOL_ID,
            PluginManagerConst.GLUANALYTIC_AUTH_ROLE,
            PluginManagerConst.GLUANALYTIC_UNAUTH_ROLE,
            PluginManagerConst.GLUANALYTIC_STREAM_NAME,
            PluginManagerConst.GLUANALYTIC_APP_NAME,
            PluginManagerConst.GLUANALYTIC_ENVIRONMENT);
    }

    private void InitGeolocation()
    {
        _locator = new Locator("http://geo.example:8025/geoservice/v1/getlocation");
        _locator.Start();
    }

    private void InitNanigans(string playerId)
    {
        Nanigans.Init(PluginManagerConst.NANIGANS_FACEBOOK_ID, playerId);
    }

    private void InitPlayHaven()
    {
        Zenmetor.PlayHavenInterface.OnDismiss += PlayHaven_OnDismiss;
        Zenmetor.PlayHavenInterface.OnShouldOpenContentNotification += PlayHaven_OnPushContent;
        Zenmetor.PlayHavenInterface.OnShouldOpenUrlNotification += PlayHaven_OnPushURL;
        LoggerSingleton<AppLogger>.Info("PlayHaven Token : " + PluginManagerConst.PLAYHAVEN_TOKEN);
        Zenmetor.PlayHavenInterface.Init(PluginManagerConst.PLAYHAVEN_TOKEN, PluginManagerConst.PLAYHAVEN_SECRET);
        Zenmetor.PlayHavenInterface.RegisterForPushNotifications();
        TutorialManager.Instance.onAllNormalTutorialsComplete = DoOnTutorialComplete;
    }

    public void InitVideoAds(string playerId)
    {
        if (!_isVideoInited)
        {
            Zenmetor.VideoAds.VideoAds.Init (new Zenmetor.VideoAds.IProvider[] {
                new Zenmetor.VideoAds.Providers.AdColonyProvider (
                    Zenmetor.UnityBuildSystem.BuildInfo.bundleVersion,
                    PluginManagerConst.ADCOLONY_APP_ID,
                    PluginManagerConst.ADCOLONY_ZONE_ID_VIDEO_REWARD,
                    playerId,
                    new string[] { PluginManagerConst.ADCOLONY_ZONE_ID_MORE_APPS }
                ),
                new Zenmetor.VideoAds.Providers.FlurryAdsProvider (
                    PluginManagerConst.FLURRYADS_API_KEY,
                    PluginManagerConst.FLURRYADS_ADSPACE_NAME,
                    PluginManagerConst.FLURRYADS_REWARD_AMOUNT,
                    playerId
                )} );

            _isVideoInited = true;

            Zenmetor.VideoAds.VideoAds.onReward += VideoAds_OnReward;
            Zenmetor.VideoAds.VideoAds.onStarted += VideoAds_OnVideoStart;
            Zenmetor.VideoAds.VideoAds.onFinished += VideoAds_OnVideoFinished;

            AdColony.OnVideoStarted = AdColony_OnVideoStart;
            AdColony.OnVideoFinished = AdColony_OnVideoFinished;
            AdColony.OnV4VCResult = AdColony_OnResult;
        }
        else
        {
            AdColony.SetCustomID(playerId);
            Zenmetor.FlurryAds.FlurryAds.SetUserID(playerId);
        }
    }

    public void InitTrialPay(string playerId)
    {
        Zenmetor.TrialPay.Init(playerId, PluginManagerConst.TRIALPAY_INTEGRATION_CODE, false);
        Zenmetor.TrialPay.onOfferwallClosed += TrialPay_OnOfferwallClosed;
        Zenmetor.TrialPay.onReward += TrialPay_OnReward;
    }

    public void InitAdX()
    {
        Zenmetor.AdX.AdX.Init(
            PluginManagerConst.ADX_URL_SCHEME,
            PluginManagerConst.ADX_CLIENT_ID,
            PluginManagerConst.ADX_APPLE_ID
        );
    }

    public void InitCharBoost()
    {
        Zenmetor.ChartBoost.ChartBoost.Init(PluginManagerConst.CHARTBOOST_APP_ID, PluginManagerConst.CHARTBOOST_APP_SIGNATURE, new string[] { });
    }

    public void InitHelpShift(string playerId)
    {
        Zenmetor.HelpShift.Init(
            PluginManagerConst.HELPSHIFT_API_KEY,
            PluginManagerConst.HELPSHIFT_DOMAIN_NAME,
            PluginManagerConst.HELPSHIFT_APP_ID);
        Zenmetor.HelpShift.SetUserIdentifier(playerId);
        Zenmetor.HelpShift.onNotificationCountReceived += HelpShift_OnNotificationCountReceived;
        ActiveHelpShiftNotification();
    }

    public void InitKontagent()
    {
        Zenmetor.Kontagent.Kontagent.StartSession(PluginManagerConst.KONTAGENT_API_KEY, false);
    }

    public void InitMoPub()
    {
		if (moPub == null)
		{
		    moPub = new MoPub_Cocoa (PluginManagerConst.MOPUB_ITUNES_APP_ID);
		}
    }

    string GetMoPubAdUnitId()
    {
        string _adUnitId=string.Empty;
        if(iPhone.generation.ToString().IndexOf("iPad")>-1)
        {
            _adUnitId=PluginManagerConst.MOPUB_UNIT_ID_TABLET;
        }
        else
        {
            _adUnitId=PluginManagerConst.MOPUB_UNIT_ID_PHONE;
        }
        return _adUnitId;
    }

    public void MoPubRequest(string triggerPoint="None")
    {
        if (Application.internetReachability == NetworkReachability.NotReachable) return; //net not useful

        if (TutorialManager.Instance == null || !TutorialManager.Instance.IsCompleteAllNormalTutorial()) return; //new player in tutorial
        if (PluginManager.Instance.IsPaidPlayer()) return; //paid player

        //Show MoPUB 5 minuites coodown
        DateTime now = Timer.GetLocalTime();
        TimeSpan diff = now - lastMoPubTime;
        if (diff.TotalMinutes < moPubShowIntervalMinitues) return;
        else lastMoPubTime = now;

        LoggerSingleton<Logger>.Debug("MoPubRequest -- {0}", triggerPoint);

        if (moPubInterstialPrefecth != null) moPubInterstialPrefecth = null;

        string _adUnitId= GetMoPubAdUnitId();
        InitMoPub();

        try
        {
            moPubInterstialPrefecth = moPub.RequestInterstitialAd(_adUnitId,
                null,
                (x) => { OnMoPubRequestFinished(x); });
        }
        catch (Exception ex)
        {
            LoggerSingleton<Logger>.Error (ex.ToString ());
        }
    }

    private void OnMoPubRequestFinished(IMoPubInterstitialPrefetch prefetch)
	{
		if (prefetch.result != null)
		{
			try
			{
				prefetch.result.Show((x) => { OnMoPubShowFinished(x); });
			}
			catch (Exception ex)
			{
				LoggerSingleton<Logger>.Error (ex.ToString ());
			}
		}
    }

    private void OnMoPubShowFinished(IMoPubInterstitialShow moPubShow)
	{
        moPubInterstialPrefecth = null;
    }

    public void ShowHelpShift()
    {
        Zenmetor.HelpShift.Launch ();
    }

    public int GetHelpShiftNotificationCount()
    {
        return Zenmetor.HelpShift.NotificationCount;
    }

    public string GetHelpShiftNotificationCountStr()
    {
        return _helpShiftNotificationCountStr;
    }

    public bool IsZenmetorAnalyticsEnable()
    {
        return _analytics != null && _locator != null;
    }

    /// <summary>
    /// This function is used to check whether a video can be shown.
    /// </summary>
    public bool IsVideoReady()
    {
        return Zenmetor.VideoAds.VideoAds.isAvailable;
    }

    public void ShowVideo()
    {
        TraceOnEvent("AD", "AD", "AD_CLICKED", "VIDEO");
        Zenmetor.VideoAds.VideoAds.Show();
    }

    public void OnEnterTown()
    {
    }

    public enum TutorialCatergory
    {
        PROG
    };

    public enum TutorialActionId
    {
        TUTORIAL_STEP_COMPLETED
    };

    /// <summary>
    /// Tutorial step numbers, in the numbering TutorialManager reports its steps with.
    /// </summary>
    public enum TutorialId
    {
        SELECT_FIGHT_WITH_FRIEND = 43
    };

    public enum IAPResult
    {
        IAP_RESULT_SUCCESS = 0,
        IAP_RESULT_FAIL = 1,
        IAP_RESULT_CANCEL = 2
    };

    public void PHIAPTrace(string productId, IAPResult result)
    {
        LoggerSingleton<Logger>.Debug("PHIAPTrace-{0}-{1}", productId, result.ToString());
        Zenmetor.PlayHavenInterface.PurchaseResult iapResult = Zenmetor.PlayHavenInterface.PurchaseResult.Buy;
        if (result == IAPResult.IAP_RESULT_SUCCESS)
        {
            iapResult = Zenmetor.PlayHavenInterface.PurchaseResult.Buy;
        }
        else if (result == IAPResult.IAP_RESULT_CANCEL)
        {
            iapResult = Zenmetor.PlayHavenInterface.PurchaseResult.Cancel;
        }
        else if (result == IAPResult.IAP_RESULT_FAIL)
        {
            iapResult = Zenmetor.PlayHavenInterface.PurchaseResult.Error;
        }

        Zenmetor.PlayHavenInterface.SendIapTrackingRequest(productId, iapResult);
    }

    public void ShowPHWindow(string placement, bool launchGameCheck = false)
    {
        placement = placement.ToLower ();
        LoggerSingleton<Logger>.Debug("ShowPHWindow: {0}", placement);

        if (Application.internetReachability == NetworkReachability.NotReachable) return; //net not useful

        if (TutorialManager.Instance == null || !TutorialManager.Instance.IsCompleteAllNormalTutorial()) return; //new player in tutorial

        if (launchGameCheck && _isPHLaunched) return;

        /// PlayHaven need to trigger every time when users entry game. 
        if(launchGameCheck && !_isPHLaunched)
        {
            _isPHLaunched = true;
        }

        TraceOnEvent("AD", "AD", "AD_CLICKED", "PLAYHAVEN");
        Zenmetor.PlayHavenInterface.ContentRequest(placement);
    }

    /// <summary>
    /// This function is used to show other AddColony video.
    /// </summary>
    public bool IsMoreAppsReady()
    {
        return AdColony.IsVideoAvailable (PluginManagerConst.ADCOLONY_ZONE_ID_MORE_APPS);
    }

    public void ShowMoreApps()
    {
        TraceOnEvent("AD", "AD", "AD_CLICKED", "VIDEO");
        AdColony.ShowVideoAd (PluginManagerConst.ADCOLONY_ZONE_ID_MORE_APPS);
    }

    public void DoOnIAPFinish(string iapId, IAPResult result)
    {
        PHIAPTrace(iapId, result);
        IAPDataObject iapdata = EWDataManager.Instance.GetDataFromCache<IAPDataObject>("JsonData/IAPData");
        System.Single iapUSDPrice = iapdata.GetIapData(iapId)._usePrice;

        if (result == IAPResult.IAP_RESULT_SUCCESS)
        {
            Zenmetor.IAP.IIAPProduct product = IAPUtil.GetIAPInstance().GetValidatedProduct(iapId);
            Zenmetor.AdX.AdX.TrackSuccessfulPurchase(product.price, product.currencyCode);
            Zenmetor.HelpShift.TrackRevenueInUSD(iapUSDPrice / 100f); // As APP IAP price is unit。 It should be dollor
            string[] arr = iapId.Split('.');
            Nanigans.TrackPurchase(arr[arr.Length - 1], (uint)iapUSDPrice);
            TraceOnEvent(iapId, "IAP", "IAP_SUCCESS", string.Empty, true, PluginManagerConst.MissionID, (int)iapUSDPrice, new string[] { "iap_pack", iapId });
        }
        else if (result == IAPResult.IAP_RESULT_CANCEL)
        {
            TraceOnEvent(iapId, "IAP", "IAP_CANCEL_CLICKED", string.Empty, true, PluginManagerConst.MissionID, (int)iapUSDPrice, new string[] { "iap_pack", iapId });
            ShowPHWindow("iap_cancelled_in_store");
        }
        else if (result == IAPResult.IAP_RESULT_FAIL)
        {
            TraceOnEvent(iapId, "IAP", "IAP_FAIL", string.Empty, true, PluginManagerConst.MissionID, (int)iapUSDPrice, new string[] { "iap_pack", iapId });
        }
    }

    public void DoOnTutorialComplete()
    {
        Zenmetor.AdX.AdX.TrackAction("tutorial_complete");
        Zenmetor.Nanigans.TrackTutorialComplete();
        ShowPHWindow("tutorial_end");
        isTutorialFinished = true;
    }
    
    public void TraceOnEvent(string name, string str1, string str2, string str3 = "", bool extraBaseData = true, int? level = null, int? val = null, params string[] userData)
    {
        if (!EWCheat._enableTraceEvent) return;

        Dictionary<string, string> param = new Dictionary<string, string>();
        GenerateBaseData(ref param, extraBaseData);
        GenerateExtralData(ref param, userData);

        Zenmetor.Kontagent.Kontagent.LogEvent(name, str1, str2, str3, level, val, param);

        if (IsZenmetorAnalyticsEnable())
        {
            Dictionary<string, object> logParams = new Dictionary<string, object>();
            int lvl = level.HasValue ? (int)level : 0;
            string mid = string.Empty;

            if (param.ContainsKey("mid")) mid = param["mid"].ToString();

            int val_int = val.HasValue ? (int)val : 0;
            foreach (string key in param.Keys) logParams[key] = param[key];
            logParams["source"] = name;

            // Log Analytics
            if (str2 == "IAP_SUCCESS")
            {
                
                _analytics.LogIAP(val_int, name, mid, param["mt"].ToString(), param["tier"].ToString(), int.Parse(param["hc"].ToString()), int.Parse(param["sc"].ToString()), int.Parse(param["tig"].ToString()), logParams);
            }
            else if (str2 == "HC_SINK")
            {
                _analytics.LogCurrencySink(val_int, AnalyticsClient.CurrencySinkType.HC_SINK, string.Empty, param["item"].ToString(), param["item_category"].ToString(), mid, param["mt"].ToString(), param["tier"].ToString(), int.Parse(param["hc"].ToString()), int.Parse(param["sc"].ToString()), int.Parse(param["tig"].ToString()), logParams);
            }
            else if (str2 == "SC_SINK")
            {
                _analytics.LogCurrencySink(val_int, AnalyticsClient.CurrencySinkType.SC_SINK, string.Empty, param["item"].ToString(), param["item_category"].ToString(), mid, param["mt"].ToString(), param["tier"].ToString(), int.Parse(param["hc"].ToString()), int.Parse(param["sc"].ToString()), int.Parse(param["tig"].ToString()), logParams);
            }
            else if (str2 == "HC_SOURCE")
            {
                _analytics.LogCurrencySource(val_int, AnalyticsClient.CurrencySourceType.HC_SOURCE, string.Empty, param["source"].ToString(), param["source_type"].ToString(), mid, param["mt"].ToString(), param["tier"].ToString(), int.Parse(param["hc"].ToString()), int.Parse(param["sc"].ToString()), int.Parse(param["tig"].ToString()), logParams);
            }
            else if (str2 == "SC_SOURCE")
            {
                _analytics.LogCurrencySource(val_int, AnalyticsClient.CurrencySourceType.SC_SOURCE, string.Empty, param["source"].ToString(), param["source_type"].ToString(), mid, param["mt"].ToString(), param["tier"].ToString(), int.Parse(param["hc"].ToString()), int.Parse(param["sc"].ToString()), int.Parse(param["tig"].ToString()), logParams);
            }
            else if (str2 == "TUTORIAL_STEP_COMPLETED")
            {
                _analytics.LogTutorialStepComplete(str2, name, lvl, int.Parse(param["tig"].ToString()), logParams);
            }
            else if (str2 == "MISSION_STARTED")
            {
                _analytics.LogMissionResolution(AnalyticsClient.MissionResolution.MISSION_STARTED, string.Empty, mid, param["mt"].ToString(), param["tier"].ToString(), int.Parse(param["hc"].ToString()), int.Parse(param["sc"].ToString()), int.Parse(param["tig"].ToString()), logParams);
            }
            else if (str2 == "MISSION_FAILED")
            {
                _analytics.LogMissionResolution(AnalyticsClient.MissionResolution.MISSION_FAILED, name, mid, param["mt"].ToString(), param["tier"].ToString(), int.Parse(param["hc"].ToString()), int.Parse(param["sc"].ToString()), int.Parse(param["tig"].ToString()), logParams);
            }
            else if (str2 == "MISSION_COMPLETED")
            {
                _analytics.LogMissionResolution(AnalyticsClient.MissionResolution.MISSION_COMPLETED, string.Empty, mid, param["mt"].ToString(), param["tier"].ToString(), int.Parse(param["hc"].ToString()), int.Parse(param["sc"].ToString()), int.Parse(param["tig"].ToString()), logParams);
            }
            else
            {
                _analytics.LogEvent(name, str1, str2, str3, lvl, val_int, logParams);
            }
        }

        LoggerSingleton<Logger>.Info("Trace Event : name " + name + " str1 " + str1 + " str2 " + str2 + " str3 " + str3 + " l " + level + " val " + val);
    }

    public void ActiveHelpShiftNotification()
    {
        Zenmetor.HelpShift.PauseDispayOfInAppNotification(false);
    }

    public void InactiveHelpShiftNotification()
    {
        Zenmetor.HelpShift.PauseDispayOfInAppNotification(true);
    }

    public static int CompareIOSVersion(string versionStr)
    {
        System.Version currentVersion = new System.Version(GetUserInfo.GetIOSVersionString());
        System.Version compareVersion = new System.Version(versionStr);

        return currentVersion.CompareTo(compareVersion);
    }

    private void AdColony_OnVideoStart()
    {
        SoundManager.Instance.EnableBGMForVideo = false;
        SoundManager.Instance.EnableSFX = false;
        Instance.TraceOnEvent("AdColony", "AD", "AD_DISPLAYED", "VIDEO", true, PluginManagerConst.MissionID);
    }

    private void AdColony_OnVideoFinished(bool showAd)
    {
        SoundManager.Instance.EnableBGMForVideo = true;
        SoundManager.Instance.EnableSFX = true;
    }

    private void AdColony_OnResult(bool success, string name, int amount)
    {
    }

    private void VideoAds_OnReward(uint count)
    {
        Instance.TraceOnEvent("VIDEO", "AD", "AD_CONVERSION", "VIDEO", true, PluginManagerConst.MissionID);
        Instance.TraceOnEvent("VIDEOADS", "ECO", "HC_SOURCE", string.Empty, true, PluginManagerConst.MissionID, (int)count, new string[] { "source_type", "video_ad", "source", "VIDEO", "cur", "HC" });
        SDK_RewardHcTip(count, "VideoAds");
    }

    private void SDK_RewardHcTip(uint count, string type)
    {
        PlayerAccountManager.Instance.accountInfo.HCCount += (int)count;
        UICurrencyBar.NeedRefresh = true;
        string tip = string.Empty;
        if (count == 1)
            tip = Localization.instance.Get("IDS_RECEIVED_AD_ONE_HC");
        else
            tip = string.Format(Localization.instance.Get("IDS_RECEIVED_AD_HC"), count);
        UIMessageBoxManager.Instance.ShowMessageBox(tip, string.Empty, MB_TYPE.MB_OK);
        TraceCurrencyEvents((int)count, 0, "AD", type, string.Empty, string.Empty, string.Empty, 0);
    }

    private void VideoAds_OnVideoStart()
    {
        Instance.TraceOnEvent("VideoAds", "AD", "AD_DISPLAYED", "VIDEO", true, PluginManagerConst.MissionID);
        SoundManager.Instance.EnableBGMForVideo = false;
        SoundManager.Instance.EnableSFX = false;
    }

    private void VideoAds_OnVideoFinished()
    {
        SoundManager.Instance.EnableBGMForVideo = true;
        SoundManager.Instance.EnableSFX = true;
    }

    // pause music and sound , when come to url of placehaven ads
    private void SetPlayHavenUrlSFX()
    {
        SoundManager.Instance.EnableBGMForVideo = false;
        SoundManager.Instance.EnableSFX = false;
    }

    private void ResetPlayHavenUrlSFX()
    {
        if (IsPlayHavenUrl) {
            IsPlayHavenUrl = false;
            // resume music and sound
            SoundManager.Instance.EnableBGMForVideo = true;
            SoundManager.Instance.EnableSFX = true;
        }

    }

    // Open url of playhaven ads
    private bool PlayHaven_OnPushURL(string url)
    {
        // not  open in webview, the system web view controller will be open.
        IsPlayHavenUrl = true;
        SetPlayHavenUrlSFX();
        return true;
    }

    //never trigger
    private bool PlayHaven_OnPushContent(string content)
    {
        return true;
    }

    private void PlayHaven_OnDismiss(string placement)
    {
        Instance.TraceOnEvent(placement, "AD", "AD_DISPLAYED", "PLAYHAVEN", true, PluginManagerConst.MissionID);
    }

    private void PlayHaven_OnError(string placement, string desc)
    {
    }

    private void TrialPay_OnOfferwallClosed()
    {
        ShowPHWindow("offerwall_closed" ,false);
        SoundManager.Instance.EnableBGMForVideo = true;
        SoundManager.Instance.EnableSFX = true;
    }

    private void TrialPay_OnReward(uint count)
    {
        Instance.TraceOnEvent("VIDEOADS", "ECO", "HC_SOURCE", string.Empty, true, PluginManagerConst.MissionID, (int)count, new string[] { "source_type", "trialpay", "source", "VIDEO", "cur", "HC" });
        SDK_RewardHcTip(count, "TrailPay");
    }

    public void HelpShift_OnNotificationCountReceived(int count)
    {
        _helpShiftNotificationCountStr = count.ToString();
    }
    
    //此方法只有在应用内进行跳入或跳出前后台才会被调用
    //当启动时或者被源用程序杀死时不会调用：如双击Home键non killbackground或者唤出非background程序等
    IEnumerator OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            if (!IAPManager.Instance.IsInTransctionActive)
            {
                ShowPHWindow("game_launch", false);
            }

            CleanPN();

            ResetPlayHavenUrlSFX();
        }
        else
        {
            ProcessEnergyPN();
            ProcessDailyCallPN();
        }
        yield return null;
    }

    private void ProcessRemotePN()
    {
    }
    
    private void ProcessEnergyPN()
    {
        if (!CheckRoleInfo())
            return;

        int staminaCurrent = PlayerAccountManager.Instance.accountInfo.curRoleInfo.stamina.curCount;
        int stamiaMax = PlayerAccountManager.Instance.accountInfo.curRoleInfo.stamina.maxCount;

        // Stamina full.
        if (staminaCurrent >= stamiaMax)
            return;
        // Check if this notification sent today.
        if (PlayerPrefs.HasKey("enpn") && DateTime.Parse(PlayerPrefs.GetString("enpn")) == DateTime.Today)
            return;
        
        Dictionary<string, string> param = new Dictionary<string, string>();
        param["pushName"] = "energy";
        int staminRestoreRemainingSeconds = (int)Timer.GetRemainingTime(PlayerAccountManager.Instance.accountInfo.curRoleInfo.stamina.timer.EndTime).TotalSeconds;
        int totalSeconds = ((stamiaMax - staminaCurrent) - 1) * PlayerAccountManager.Instance.accountInfo.curRoleInfo.stamina.restoreCD + staminRestoreRemainingSeconds;

        // Set stamina full notification.
        PushNotifications.ILocalNotification notification = PushNotifications.GetInstance().CreateLocalNotification();
        DateTime fireDate = DateTime.Now.AddSeconds(totalSeconds).AddHours(1);
        notification.fireDate = fireDate;
        notification.alertBody = Localization.instance.Get("IDS_NOTIFICATION_ENERGY_FULL");
        notification.applicationIconBadgeNumber = _badgeCount++;
        notification.hasAction = false;
        notification.userInfo = param;

        // Determine the sound played when come to notification.
        int fireHour = fireDate.Hour;
        if (fireHour < 22 && fireHour > 10)
        {
            notification.soundName = LocalNotification.defaultSoundName;
        }
        else
        {
            notification.soundName = null;
        }
        PushNotifications.GetInstance().ScheduleLocalNotification(notification);

        // Record when sent this notification.
        PlayerPrefs.SetString("enpn", DateTime.Today.ToString());
        PlayerPrefs.Save();
    }
    
    public void CleanPN()
    {
        Zenmetor.PushNotifications.PushNotifications.ILocalNotification[] notifications = Zenmetor.PushNotifications.PushNotifications.GetInstance().GetScheduledLocalNotifications();
        if (notifications != null)
        {
            foreach (var item in notifications)
            {
                if(item.userInfo != null && item.userInfo.Contains("pushName"))
                {
                    if(item.userInfo["pushName"].ToString() == "energy")
                    {
                        PlayerPrefs.DeleteKey("enpn"); // Remove energy flag.
                        PlayerPrefs.Save();
                    }
                }
            }
        }
        _badgeCount = 1;
        Zenmetor.PushNotifications.PushNotifications.GetInstance().SetBadgeNumber(-1);
        Zenmetor.PushNotifications.PushNotifications.GetInstance().CancelAllLocalNotifications();
        Zenmetor.PushNotifications.PushNotifications.GetInstance().ClearLocalNotifications();
        Zenmetor.PushNotifications.PushNotifications.GetInstance().ClearRemoteNotifications();
    }
    
    private void ProcessDailyCallPN()
    {
        if (!CheckRoleInfo())
        {
            return;
        }

        DateTime fireDate = DateTime.Today.AddDays(1).AddHours(10);
        DateTime fireDate2 = DateTime.Today.AddDays(2).AddHours(10);

        PushNotifications.ILocalNotification notification = PushNotifications.GetInstance().CreateLocalNotification();
        notification.fireDate = fireDate;
        notification.alertBody = Localization.instance.Get("IDS_NOTIFICATION_DAILY_1_CALLBACK");
        notification.applicationIconBadgeNumber = _badgeCount++;
        notification.hasAction = false;
        notification.soundName = LocalNotification.defaultSoundName;
        PushNotifications.GetInstance().ScheduleLocalNotification(notification);

        PushNotifications.ILocalNotification notification2 = PushNotifications.GetInstance().CreateLocalNotification();
        notification2.fireDate = fireDate2;
        notification2.alertBody = Localization.instance.Get("IDS_NOTIFICATION_DAILY_2_CALLBACK");
        notification2.applicationIconBadgeNumber = _badgeCount++;
        notification2.hasAction = false;
        notification2.soundName = LocalNotification.defaultSoundName;
        PushNotifications.GetInstance().ScheduleLocalNotification(notification2);
    }
    
    private bool CheckAccountInfo()
    {
        if (PlayerAccountManager.Instance == null || PlayerAccountManager.Instance.accountInfo == null)
            return false;
        return true;
    }
    
    private bool CheckRoleInfo()
    {
        if (CheckAccountInfo() && PlayerAccountManager.Instance.accountInfo.curRoleInfo != null)
            return true;
        return false;
    }

    //Whether it is paid player
    public bool IsPaidPlayer()
    {
        if (!CheckAccountInfo())
            return false;

        if (PlayerAccountManager.Instance.accountInfo.totalIAP > 0)
            return true;
        return false;
    }

    // Generate quest id *here* to get mission id, mission display data, and mission type.
    private string GenerateMID(string missionId)
    {
        if (string.IsNullOrEmpty(missionId))
            return string.Empty;
        if (midDict.ContainsKey(missionId))
            return midDict[missionId];

        MissionDisplayData _mdd = PlayerTaskManager.Instance.GetMissionDisplayData(missionId);
        string type = string.Empty;
        string tier = "0";

        if (_mdd != null)
        {
            Dictionary<string, PlayerTaskBase> missionDict = PlayerTaskManager.Instance.GetMissionTaskDict();
            if (missionDict != null && missionDict.ContainsKey(missionId))
            {
                string chapterId = missionDict[missionId]._chapterID;
                List<PlayerChapter> chapters = PlayerTaskManager.Instance.ChapterList;
                foreach (PlayerChapter _chapter in chapters)
                {
                    if (_chapter._id == chapterId)
                    {
                        tier = _chapter._order.ToString();
                    }
                }

                type = missionDict[missionId].GetTaskType();
            }
        }

        string res = string.Format("{0}_{1}_{2}", tier, _mdd._kontangentId, type); // API require quest_id = "tier_questNumer_questType";
        midDict[missionId] = res;
        mtDict[missionId] = type;

        return res;
    }

    private string GenerateMT(string misssionId)
    {
        if (mtDict.ContainsKey(misssionId))
            return mtDict[misssionId];
        return string.Empty;
    }

    private void GeneratePLSTData(ref Dictionary<string, string> param)
    {
        //char
        param["char"] = this.CheckRoleInfo() ? PlayerAccountManager.Instance.accountInfo.curRoleInfo.roleType.ToString() : string.Empty;
        
        //en
        param["en"] = this.CheckRoleInfo() ? PlayerAccountManager.Instance.accountInfo.curRoleInfo.stamina.curCount.ToString() : string.Empty;
        
        //gn
        param["gn"] = this.CheckAccountInfo() ? PlayerAccountManager.Instance.accountInfo.guildName : string.Empty;

        //ps
        param["ps"] = this.CheckRoleInfo() ? PlayerAccountManager.Instance.accountInfo.curRoleInfo.TotalPowerScore.ToString() : string.Empty;//leaderboard power

        //guild_guid
        param["guild_guid"] = PluginManagerConst.GuildGUID;
        
        //hc
        param["hc"] = this.CheckAccountInfo() ? PlayerAccountManager.Instance.accountInfo.HCCount.ToString() : string.Empty;
        
        //hm
        param["hm"] = (this.IsPaidPlayer() ? 1 : 0).ToString();
        
        //pa
        param["pa"] = this.GetItemInfo(RoleInfo.EquipmentPartTypes.Gloves);
        
        //pb
        param["pb"] = this.GetItemInfo(RoleInfo.EquipmentPartTypes.Boots);
        
        //pc
        param["pc"] = this.GetItemInfo(RoleInfo.EquipmentPartTypes.Chest);
        
        //ph
        param["ph"] = this.GetItemInfo(RoleInfo.EquipmentPartTypes.Helm);
        
        //pl
        param["pl"] = this.CheckRoleInfo() ? PlayerAccountManager.Instance.accountInfo.curRoleInfo.level.ToString() : string.Empty;
        
        //rnk_p
        param["rnk_p"] = PluginManagerConst.MissionRate;
        
        //sc
        param["sc"] = this.CheckRoleInfo() ? PlayerAccountManager.Instance.accountInfo.curRoleInfo.sc.ToString() : string.Empty;
        
        string skillString = string.Empty;
        string missionIdParam = string.Empty;
        string missionType = string.Empty;
        string missionTier = string.Empty;
        if (this.CheckRoleInfo())
        {
            foreach (var item in PlayerAccountManager.Instance.accountInfo.curRoleInfo.skillsDict.Keys)
            {
                RoleInfo.SkillInfo detail = PlayerAccountManager.Instance.accountInfo.curRoleInfo.skillsDict[item];
                skillString = skillString + detail.skillId + ":" + detail.skillLv + ",";
            }

            string lastMissionId = string.Empty;
            if (!string.IsNullOrEmpty(PluginManagerConst.MissionIDString))
                lastMissionId = PluginManagerConst.MissionIDString;
            else
                lastMissionId = PlayerAccountManager.Instance.accountInfo.curRoleInfo.lastMissionId;

            if (!string.IsNullOrEmpty(lastMissionId))
            {
                MissionDisplayData lastMission = PlayerTaskManager.Instance.GetMissionDisplayData(lastMissionId);
                missionIdParam = string.Format("{0}_{1}_{2}", lastMission._kontagentTier, lastMission._kontangentId, lastMission._kontagentType);
                missionType = lastMission._kontagentType;
                missionTier = lastMission._kontagentTier;
            }
        }

        if (string.IsNullOrEmpty(missionIdParam))
        {
            if (PluginManagerConst.MissionID > 0)
            {
                MissionDisplayData currentMission = null;
                Dictionary<string, MissionDisplayData> missions = PlayerTaskManager.Instance.GetMissionsDictionary();
                foreach (MissionDisplayData mission in missions.Values)
                {
                    if (mission._kontangentId == PluginManagerConst.MissionID)
                    {
                        currentMission = mission;
                        break;
                    }
                }
                if (currentMission != null)
                {
                    missionIdParam = string.Format("{0}_{1}_{2}", currentMission._kontagentTier, currentMission._kontangentId, currentMission._kontagentType);
                    missionType = currentMission._kontagentType;
                    missionTier = currentMission._kontagentTier;
                }
            }
            else
            {
                missionIdParam = PluginManagerConst.MissionID.ToString();
                missionType = string.Empty;
                missionTier = "-1";
            }
        }
        
        //lmout
        param["lmout"] = PluginManagerConst.MissionResult;
        param["mid"] = missionIdParam;
        param["mt"] = missionType;
        param["tier"] = missionTier;

        string farestMission = string.Empty;
        if (!string.IsNullOrEmpty(PluginManagerConst.FarestMissionID))
        {
            MissionDisplayData farestMissionData = PlayerTaskManager.Instance.GetMissionDisplayData(PluginManagerConst.FarestMissionID);
            if (farestMissionData != null)
                farestMission = string.Format("{0}_{1}_{2}", farestMissionData._kontagentTier, farestMissionData._kontangentId, farestMissionData._kontagentType);
            else
                farestMission = PluginManagerConst.FarestMissionID;
        }
        param["mml"] = farestMission;

        param["skills"] = skillString;
        
        //tig
        double totalSeconds = (DateTime.Now - PluginManagerConst.GameStartTime).TotalSeconds - PluginManagerConst.PauseTime;
        param["tig"] = ((int)totalSeconds).ToString();
        //tnmt
        param["tnmt"] = PluginManagerConst.TournamentID;
        //vp
        param["vp"] = PluginManagerConst.ValorPoint.ToString();

        param["nickname"] = this.CheckAccountInfo() ? PlayerAccountManager.Instance.accountInfo.nickName : string.Empty; // nixkname
    }

    private void GenerateSTDData(ref Dictionary<string, string> param)
    {
        //device_version
        param["device_version"] = GetUserInfo.GetCurrentPlatformName();
        //glt
        param["glt"] = PluginManagerConst.GameLoadingTime.ToString();
        //os_version
        param["os_version"] = GetUserInfo.GetIOSVersionString();
    }

    private void GenerateBaseData(ref Dictionary<string, string> param, bool includeExtra)
    {
        //jb
        param["jb"] = (Integrity.IsTrusted()?0:1).ToString();
        //ver
        param["ver"] = AssetBundlesConfig.BuildTag;

        GenerateSTDData(ref param);
        if (includeExtra)
        {
            //ab_group
            param["ab_group"] = PluginManagerConst.ABGroup;
            GeneratePLSTData(ref param);
        }
    }

    private void GenerateExtralData(ref Dictionary<string, string> param, string[] userData)
    {
        if(userData == null)
            return;
        
        for (int i = 0; i < userData.Length; i+=2)
        {
            param[userData[i]] = userData[i+1];
        }
    }

    private string GetItemInfo(RoleInfo.EquipmentPartTypes part)
    {
        if (!this.CheckRoleInfo())
            return string.Empty;
        ItemDisplayDataList userDataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        RoleInfo.InventoryItemConfig pieceConfig = PlayerAccountManager.Instance.accountInfo.curRoleInfo.GetCurrentEquipedGearInfo(part);
        if (pieceConfig == null)
            return string.Empty;
        string id = pieceConfig.ItemID;
        string powerScore = pieceConfig.powerScore.ToString();
        ItemDisplayData itemInfoBase = userDataList.GetItemDisplayData(id);
        string rare = string.Empty;
        if (itemInfoBase != null)
        {
            rare = itemInfoBase.itemRareLevel.ToString();
        }

        return id + "," + rare + "," + powerScore;
    }

    public void TraceMissionEvents(string nPara, string st2Param, MissionDisplayData mdd, string CurrentAiBroId)
    {
        string[] data;
        if (string.IsNullOrEmpty(CurrentAiBroId))
            data = new string[] { "rec_ps", mdd._suggestPs.ToString(),"playmode",  "MISSION_SOLO_MODE"};
        else
            data = new string[] { "rec_ps", mdd._suggestPs.ToString(), "playmode", "MISSON_MULTIPLAYER_MODE" };

        Instance.TraceOnEvent(nPara, "PROG", st2Param, string.Empty, true, mdd._kontangentId, null, data);
    }

    public void TraceItemSourceEvents(string ItemId, string getSource, int ItemCount, string[] dataParams = null)
    {
        //Get item
        ItemDisplayDataList userDataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        ItemDisplayData _item = userDataList.GetItemDisplayData(ItemId);
        if (_item != null)
        {
            if (dataParams == null) dataParams =  new string[] { "item_category", _item.itemType.ToString(), "item", _item.itemId };
            else
            {
                List<string> paraList = new List<string>();
                paraList.AddRange(dataParams);
                paraList.Add("item_category");
                paraList.Add(_item.itemType.ToString());
                paraList.Add("item");
                paraList.Add(_item.itemId);
                dataParams = paraList.ToArray();
            }
        }
        TraceOnEvent(ItemId, "ECO", "ITEM_SOURCE", getSource, true, PluginManagerConst.MissionID, ItemCount, dataParams);
    }

    public void TraceItemSinkEvents(string ItemId, string sinkSource, int ItemCount, string[] dataParams = null)
    {
        //Get item
        ItemDisplayDataList userDataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        ItemDisplayData _item = userDataList.GetItemDisplayData(ItemId);
        if (_item != null)
        {
            if (dataParams == null) dataParams = new string[] { "item_category", _item.itemType.ToString(), "item", _item.itemId };
            else
            {
                List<string> paraList = new List<string>();
                paraList.AddRange(dataParams);
                paraList.Add("item_category");
                paraList.Add(_item.itemType.ToString());
                paraList.Add("item");
                paraList.Add(_item.itemId);
                dataParams = paraList.ToArray();
            }
        }
        TraceOnEvent(ItemId, "ECO", "ITEM_SINK", sinkSource, true, PluginManagerConst.MissionID, ItemCount, dataParams);
    }

    private string getItemCategory(string itemId)
    {
        ItemDisplayDataList userDataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        ItemDisplayData _item = userDataList.GetItemDisplayData(itemId);
        if (_item != null)
        {
            return _item.itemPart.ToString();
        }
        return string.Empty;
    }

    public void TraceThirdCurrencySourceEvents(string tcSource, string getSourceType, int curCnt)
    {
        TraceOnEvent("TC_SOURCE", "ECO", "TC_SOURCE", string.Empty, true, PluginManagerConst.MissionID, null, new string[] { "source_type", getSourceType, "source", tcSource, "cur", curCnt.ToString()});
    }

    public void TraceThirdCurrencySinkEvents(string tcSource, string getSourceType, int curCnt, string itemId)
    {
        string itemCategory = getItemCategory(itemId);
        TraceOnEvent("TC_SINK", "ECO", "TC_SINK", string.Empty, true, PluginManagerConst.MissionID, null, new string[] { "source_type", getSourceType, "source", tcSource, "cur", curCnt.ToString(), "item", itemId, "item_category", itemCategory});
    }

    public void TraceCurrencyEvents(Hashtable data ,string source, string sourceType = "", string sinkItem = "", string sinkItemCotegory = "", string uniqueId ="", int spinNumber =0)
    {
        if (data == null) return;
        int curHcCnt = 0;
        int curTcCnt = 0;
        Hashtable account = data["account"] as Hashtable;
        Hashtable role = data["role_info"] as Hashtable;
        if (account != null && account.ContainsKey("delta_hc"))
        {
            curHcCnt = int.Parse(account["delta_hc"].ToString());
        }

        if (role != null && role.ContainsKey("delta_sc"))
        {
            curTcCnt = int.Parse(role["delta_sc"].ToString());
        }

        TraceCurrencyEvents(curHcCnt, curTcCnt, source, sourceType, sinkItem, sinkItemCotegory, uniqueId, spinNumber);
    }

    public void TraceCurrencyEvents(int deltaHC, int deltaSC, string source, string sourceType, string sinkItem, string sinkItemCotegory, string uniqueId = "", int spinNumber = 0)
    {
        if (deltaHC > 0)
        {
            Instance.TraceOnEvent(sourceType, "ECO", "HC_SOURCE", string.Empty, true, PluginManagerConst.MissionID, deltaHC, new string[] { "source_type", sourceType, "source", source, "cur", "HC" });
        }
        else if(deltaHC < 0)
        {
            string nPara = string.Empty;

            if (string.IsNullOrEmpty(sinkItem))
            {
                nPara = "HC_SINK";
            }
            else
            {
                nPara = sinkItem;
            }

            Instance.TraceOnEvent(nPara, "ECO", "HC_SINK", Instance.IsPaidPlayer() ? "PAYERS" : "NONPAYERS", true, PluginManagerConst.MissionID, deltaHC,
                new string[] { "item_category", sinkItemCotegory, "item", sinkItem, "cur", "HC", "num_spin", spinNumber.ToString(), "unique_id", uniqueId.ToString()});
        }
        if (deltaSC > 0)
        {
            Instance.TraceOnEvent("SC_SOURCE", "ECO", "SC_SOURCE", string.Empty, true, PluginManagerConst.MissionID, deltaSC, new string[] { "source_type", sourceType, "source", source, "cur", "SC"});
        }
        else if (deltaSC < 0)
        {
            Instance.TraceOnEvent("SC_SINK", "ECO", "SC_SINK", Instance.IsPaidPlayer() ? "PAYERS" : "NONPAYERS", true, PluginManagerConst.MissionID, deltaSC,
                new string[] { "item_category", sinkItemCotegory, "item", sinkItem, "cur", "SC", "num_spin", spinNumber.ToString(), "unique_id", uniqueId.ToString()});
        }
    }
    public void TraceOnTutorialEvent(string name, string str1, string str2, string str3,
                                     bool extraBaseData = true, int? level = null, int? val = null,
                                     params string[] tutorialStep)
    {
        string ekey = "TKt";
        string recorded = string.Empty;

        RoleInfo role = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
        if (role != null)
        {
            ekey += (EW_CONST.ROLETYPE)(PlayerAccountManager.Instance.accountInfo.curUserId + (int)role.roleType);
        }
        if (PlayerPrefs.HasKey(ekey))
        {
            recorded = PlayerPrefs.GetString(ekey);
        }
        List<string> hadrecorded = new List<string>(recorded.Split(','));
        string tid = level.ToString();
        if (hadrecorded.IndexOf(tid) < 0)
        {
            List<string> datalist = new List<string>(tutorialStep ?? new string[0]);
            datalist.Add("tid");
            datalist.Add(level.Value.ToString("D3") + "_" + name);
            datalist.Add("mt");
            datalist.Add("Tutorial");
            datalist.Add("mid");
            datalist.Add(name);
            TraceOnEvent(name.Replace(' ', '_'), str1, str2, str3, extraBaseData, level, val, datalist.ToArray());
            hadrecorded.Add(tid);
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < hadrecorded.Count; i++)
            {
                if (!string.IsNullOrEmpty(hadrecorded[i]))
                {
                    builder.Append(hadrecorded[i]);
                    builder.Append(",");
                }
            }
            builder.Remove(builder.Length - 1, 1);
            PlayerPrefs.SetString(ekey, builder.ToString());
            PlayerPrefs.Save();
        }

    }
    private class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("Plugin Manager");
        }
    }

    private class MoPubCoroutine : ICoroutineStarter
    {
        private MonoBehaviour monoObj;
        public MoPubCoroutine (MonoBehaviour mb)
        {
            monoObj = mb;
        }

        public object StartCoroutine (IEnumerator enumerator)
        {
            return monoObj.StartCoroutine (enumerator);
        }
    }
}

/*
 * Runs the startup sequence as a chain of callbacks, where each server step starts the next only
 * when it reports success. The order is serverpost (with force-update and maintenance gates),
 * server group, data mod, cached JSON tables and account init, dynamic info, bundle index check
 * and default bundle download, and finally the auto-download list, after which the "ui" and
 * "login" scenes load. Any failure shows a native dialog with one retry button, and its handler
 * re-runs only the step that failed. One ServerpostUtil instance is shared so the data-mod version
 * read during serverpost reaches the data-mod step.
 */
using UnityEngine;
using System;

public class BundleLoader : MonoBehaviour
{
    /// <summary>
    /// One instance serves the whole chain because DataModVer is stored per instance, so the
    /// data-mod step must read it from the same object that ran RequestServerPost.
    /// </summary>
    ServerpostUtil _serverpostUtil = new ServerpostUtil();

    void Start()
    {
        // The serverpost request and the music index download start together, and nothing in this
        // class waits for the music download to finish.
        StartCoroutine( _serverpostUtil.RequestServerPost( OnRequestServerPostFinished ) );
        SoundManager.Instance.StartDownloadMusicIndex();
    }

    void OnRequestServerPostFinished( bool success )
    {
        if( success == false )
        {
            // The dialog receives the object name "UISplashLoading" and the handler's method name
            // as strings, so renaming one of the public retry methods below means changing the
            // matching string in its dialog call.
            NativeUI.ShowNativeDialogView( Localization.Localize( "IDS_NATIVE_SERVER_TITLE" ) , Localization.Localize( "IDS_NATIVE_SERVER_POST" ),
                new []{Localization.Localize( "IDS_NATIVE_SERVER_BUTTON_RETRY" ) }, 1, "UISplashLoading", "OnServerPostFailDialogCall" );
            return;
        }

        // Force update is checked before maintenance, so when both flags are set only the update
        // page appears. Both flags are static and are assigned only when serverpost contains their
        // section, so a flag set by an earlier response stays set if a later response omits it.
        if( ServerpostUtil.IsForceUpdate == true )
        {
            // The address root carries a "<Language>" token, which is filled with the current
            // language after the base URL has been processed.
            string forceUpdateAddr = AssetBundlesConfig.ProcessBaseURL( ServerpostUtil.ForceUpdateAddressRoot, AssetBundlesConfig.CurrentDebugMode );
            forceUpdateAddr = forceUpdateAddr.Replace( "<Language>", Localization.instance.currentLanguage );
            // This web view is given no callback object, so the chain ends here with no way onward
            // from this class.
            NativeUI.ShowNativeFullScreenWebView( forceUpdateAddr );
            return;
        }

        if( ServerpostUtil.IsServerMaintaining == true )
        {
            string serverMaintenanceURL = AssetBundlesConfig.ProcessBaseURL( ServerpostUtil.ServerMaintainAddressRoot, AssetBundlesConfig.CurrentDebugMode );
            serverMaintenanceURL = serverMaintenanceURL.Replace( "<Language>", Localization.instance.currentLanguage );
            // Unlike the update page, this view reports back to this object by name, and
            // OnConfirmServerMaintainance then quits the application.
            NativeUI.ShowNativeFullScreenWebView( serverMaintenanceURL, gameObject.name, "OnConfirmServerMaintainance" );
            return;
        }

        StartCoroutine( _serverpostUtil.RequestServerGroup( OnServerGroupFinished ) );
    }

    void OnServerGroupFinished( bool success )
    {
        if( success == false )
        {
            NativeUI.ShowNativeDialogView( Localization.Localize( "IDS_NATIVE_SERVER_TITLE" ) , Localization.Localize( "IDS_NATIVE_SERVER_POST" ),
                new []{Localization.Localize( "IDS_NATIVE_SERVER_BUTTON_RETRY" ) }, 1, "UISplashLoading", "OnServerGroupFailDialogCall" );
            return;
        }

        // A fresh DataModUtil is created each time, and only the version string from the
        // serverpost step carries over. An empty version reports false, which opens the retry
        // dialog.
        StartCoroutine( new DataModUtil().RequestDataMod( _serverpostUtil.DataModVer, OnDataModFinished ) );
    }

    void OnDataModFinished( bool success )
    {
        if( success == false )
        {
            NativeUI.ShowNativeDialogView( Localization.Localize( "IDS_NATIVE_SERVER_TITLE" ) , Localization.Localize( "IDS_NATIVE_SERVER_POST" ),
                new []{Localization.Localize( "IDS_NATIVE_SERVER_BUTTON_RETRY" ) }, 1, "UISplashLoading", "OnDataModFailDialogCall" );
            return;
        }

        // These loads run only after the data-mod step succeeds. The first call joins three
        // resource paths with semicolons into a single ItemDisplayDataList request.
        EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>( "JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData" );
        EWDataManager.Instance.GetDataFromCache<TrainingAttrDataList>( "JsonData/TrainingAttributesData" );
        EWDataManager.Instance.GetDataFromCache<TrainingCostDataList>( "JsonData/TrainingCostData" );
		EWDataManager.Instance.GetDataFromCache<PlayerLevelAttributesDataList>( "JsonData/PlayerLevelAttributesData" );
        EWDataManager.Instance.GetDataFromCache<CurrencyDisplayDataList>( "JsonData/CurrencyData" );
        // The account manager is initialized after the cached tables are requested and before the
        // dynamic info check begins.
        PlayerAccountManager.Instance.Init();
        AssetBundlesManager.Instance.StartCheckDynamicInfo( OnDynamicInfoFinish );
    }

    void OnDynamicInfoFinish( bool success )
    {
        if( success == false )
        {
            NativeUI.ShowNativeDialogView( Localization.Localize( "IDS_NATIVE_SERVER_TITLE" ) , Localization.Localize( "IDS_NATIVE_SERVER_POST" ),
                new []{Localization.Localize( "IDS_NATIVE_SERVER_BUTTON_RETRY" ) }, 1, "UISplashLoading", "OnDynamicInfoFailDialogCall" );
            return;
        }
        // CheckIndex is given OnDownloadFailed as its failure callback, so an index failure shows
        // the same bundle retry dialog as a download failure.
        AssetBundlesManager.Instance.CheckIndex( new AssetBundlesManager.void_callback_checkIndex(OnDownloadFailed) );

        // ToArray(typeof(string)) requires every element of DefaultDownloadList to be a string,
        // otherwise it throws InvalidCastException.
        string[] lDefaultDownloadArray = (string[])AssetBundlesManager.Instance.DefaultDownloadList.ToArray(typeof(string));
        // Success goes to OnDownloadSuccess and any failure goes to OnDownloadFailed, and the
        // start event is traced only after the task is queued.
        AssetBundlesManager.Instance.AddDownloadTask( lDefaultDownloadArray, new DynamicContent.void_callback_string(OnDownloadSuccess), new DynamicContent.void_callback_string(OnDownloadFailed), true, "DefaultName" );
        PluginManager.Instance.TraceOnEvent( ServerpostUtil.GetNetWorkType(), "APP", "BUNDLE_DWNLD_START" );
    }

    void OnDownloadSuccess( string param_string )
    {
        LoggerSingleton< AppLogger >.Info( "I'm OK" );
        PluginManager.Instance.TraceOnEvent( ServerpostUtil.GetNetWorkType(), "APP", "BUNDLE_DWNLD_FINISH" );

        // This runs once the default bundle set has downloaded. The three managers are told first,
        // then quality settings are initialized and the splash end time is stamped.
        LootManager.Instance.OnBundleDownloaded();
        SoundManager.Instance.OnBundleDownloaded();
        MaterialManager.Instance.OnBundleDownloaded();
        GraphicQualityManager.InitQualitySettings();
		PluginManagerConst.GameEndSplashLoadTime = System.DateTime.Now;

        // Localization switches to the language bundle and is reset, so strings looked up
        // afterward, including the auto-download retry dialog text, come from the bundle.
        Localization.instance.Mode = Localization.EnumResourcePath.language_bundle;
        Localization.instance.Reset();

        // The auto-download list is the last step. On success the "ui" scene is requested
        // additively first and "login" second.
        StartCoroutine( _serverpostUtil.RequestAutodownloadList( ( success ) =>
                                                                 {
                                                                     if( success == true )
                                                                     {
                                                                         UnityEngine.Application.LoadLevelAdditive( "ui");
                                                                         UnityEngine.Application.LoadLevel("login");
                                                                     }
                                                                     else
                                                                     {
                                                                         NativeUI.ShowNativeDialogView( Localization.Localize( "IDS_NATIVE_SERVER_TITLE" ) , Localization.Localize( "IDS_NATIVE_SERVER_POST" ),
                                                                                                        new []{Localization.Localize( "IDS_NATIVE_SERVER_BUTTON_RETRY" ) }, 1, "UISplashLoading", "OnAutoDownloadFailDialogCall" );
                                                                     }
                                                                 } ) );
    }

    /// <summary>
    /// A single failure handler serves both CheckIndex and the bundle download, and it shows a
    /// bundle-specific message instead of the generic server text.
    /// </summary>
    void OnDownloadFailed( string param_string )
    {
        PluginManager.Instance.TraceOnEvent( ServerpostUtil.GetNetWorkType(), "APP", "BUNDLE_DWNLD_FAIL" );
        NativeUI.ShowNativeDialogView( Localization.Localize( "IDS_NATIVE_SERVER_TITLE" ) , Localization.Localize( "IDS_NATIVE_SERVER_BUNDLE_FAILED" ),
            new []{Localization.Localize( "IDS_NATIVE_SERVER_BUTTON_RETRY" ) }, 1, "UISplashLoading", "OnBundleFailDialogCall" );
    }

    /// <summary>
    /// Retries the bundle step by clearing the download list before re-checking the index and
    /// re-queuing the defaults, so the repeated AddDownloadTask starts from an empty list. The
    /// dynamic info check is not run again.
    /// </summary>
    public void OnBundleFailDialogCall( string index )
    {
        AssetBundlesManager.Instance.CleanDownloadList();
        PluginManager.Instance.TraceOnEvent( ServerpostUtil.GetNetWorkType(), "APP", "BUNDLE_DWNLD_START" );
        AssetBundlesManager.Instance.CheckIndex( new AssetBundlesManager.void_callback_checkIndex(OnDownloadFailed) );

        string[] lDefaultDownloadArray = (string[])AssetBundlesManager.Instance.DefaultDownloadList.ToArray(typeof(string));
        AssetBundlesManager.Instance.AddDownloadTask( lDefaultDownloadArray, new DynamicContent.void_callback_string(OnDownloadSuccess), new DynamicContent.void_callback_string(OnDownloadFailed), true, "DefaultName" );
    }

    void OnConfirmServerMaintainance()
    {
        UnityEngine.Application.Quit();
    }

    /// <summary>
    /// Each retry handler restarts only the step that failed, and the chain then continues through
    /// the same success callbacks as on the first run. The button index argument is not used.
    /// </summary>
    public void OnServerPostFailDialogCall( string index )
    {
        StartCoroutine( _serverpostUtil.RequestServerPost( OnRequestServerPostFinished ) );
    }

    public void OnServerGroupFailDialogCall( string index )
    {
        StartCoroutine( _serverpostUtil.RequestServerGroup( OnServerGroupFinished ) );
    }

    public void OnDataModFailDialogCall( string index )
    {
        StartCoroutine( new DataModUtil().RequestDataMod( _serverpostUtil.DataModVer, OnDataModFinished ) );
    }

    public void OnDynamicInfoFailDialogCall( string index )
    {
        AssetBundlesManager.Instance.StartCheckDynamicInfo( OnDynamicInfoFinish );
    }

    /// <summary>
    /// Repeats the auto-download step with the same lambda as OnDownloadSuccess, so a further
    /// failure opens this same dialog again. The bundle download and manager notifications are not
    /// repeated.
    /// </summary>
    public void OnAutoDownloadFailDialogCall( string index )
    {
        StartCoroutine( _serverpostUtil.RequestAutodownloadList( (success) =>
                                                                 {
                                                                     if( success == true )
                                                                     {
                                                                         UnityEngine.Application.LoadLevelAdditive( "ui");
                                                                         UnityEngine.Application.LoadLevel("login");
                                                                     }
                                                                     else
                                                                     {
                                                                         NativeUI.ShowNativeDialogView( Localization.Localize( "IDS_NATIVE_SERVER_TITLE" ) , Localization.Localize( "IDS_NATIVE_SERVER_POST" ),
                                                                                                        new []{Localization.Localize( "IDS_NATIVE_SERVER_BUTTON_RETRY" ) }, 1, "UISplashLoading", "OnAutoDownloadFailDialogCall" );
                                                                     }
                                                                 } ) );
    }
}

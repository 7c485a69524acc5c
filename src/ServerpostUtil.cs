/*
 * Downloads and parses three JSON descriptors (serverpost, server group and auto-download list)
 * from a root URL chosen by the build's debug mode. Each request is a coroutine that polls a WWW
 * with a 30-second timeout and reports success or failure through a callback. Most parsed results
 * go into static members such as flags, address roots, the server list and host and port defaults,
 * so they outlive the instance. Only the data-mod version stays on the instance, and requests on
 * one instance are meant to run one at a time because they share the request start time.
 */
using UnityEngine;
using System.Collections;


public class ServerpostUtil
{
    public delegate void FUNC_VOID( bool success );

    /// <summary>
    /// Holds the start time of the current request in realtime seconds. All three requests share
    /// it, so overlapping requests on one instance would reset each other's timeout.
    /// </summary>
    float _timeRequest;
    float _timeOutSec = 30.0f;

    /// <summary>
    /// Only RequestServerPost fills this, and it stays empty when that step fails before reading
    /// "data_mod_ver".
    /// </summary>
    string _dataModVer = string.Empty;

    /// <summary>
    /// Describes one server from servergroup.json: its entry key plus the optional "server_ids" and
    /// "server_status" strings, which are null when absent.
    /// </summary>
    public struct ServerNameInfo
    {
        public string serverName;
        public string serverNameIDS;
        public string serverStats;
    }

    public ServerpostUtil()
    {
        // Each new instance starts not ready, and only a complete RequestServerPost sets this flag
        // to true.
        IsServerPostReady = false;
    }

    /// <summary>
    /// These are the raw roots per debug mode, and ProcessBaseURL fills their &lt;Platform&gt;,
    /// &lt;ConfigType&gt; and &lt;BuildTag&gt; tokens.
    /// </summary>
    static string _serverPostAddrRootPrivateDebug = "http://203.0.113.10/ew4/<Platform>/<ConfigType>/bundles/<BuildTag>/";
    static string _serverPostAddrRootPublicDebug = "http://203.0.113.10/ew4/<Platform>/<ConfigType>/bundles/<BuildTag>/";
    static string _serverPostAddrRootLocalQA = "http://203.0.113.10/ew4/<Platform>/<ConfigType>/bundles/<BuildTag>/";
    static string _serverPostAddrRootAmazonChina = "http://cn-bundles.example/ew4/<Platform>/<ConfigType>/bundles/<BuildTag>/";
    static string _serverPostAddrRootAmazonUS = "http://bundles.example/ew4/<Platform>/<ConfigType>/bundles/<BuildTag>/";

    /// <summary>
    /// These static pairs are set only when serverpost contains the matching section, so a value
    /// from an earlier response remains when a later response omits it.
    /// </summary>
    static public bool IsServerNews { get; set; }
    static public string ServerNewsAddressRoot { get; set; }

    static public bool IsForceUpdate { get; set; }
    static public string ForceUpdateAddressRoot { get; set; }

    static public bool IsServerMaintaining { get; set; }
    static public string ServerMaintainAddressRoot { get; set; }

    /// <summary>
    /// RequestServerGroup rebuilds this list, and its order follows the Hashtable enumeration of
    /// the decoded JSON, which is not defined.
    /// </summary>
    static public System.Collections.Generic.List< ServerNameInfo > ServerNameInfoList = new System.Collections.Generic.List<ServerNameInfo>();
    static public string LastTimeServerName = string.Empty;

    static public System.Collections.Generic.List< string > LoggedInServers = new System.Collections.Generic.List< string >();

    static public string ServerPostAddrRootDefault
    {
        get
        {
            return "http://bundles.example/ew4/<Platform>/<ConfigType>/bundles/<BuildTag>/";
        }
    }

    static public ServerpostUtil.ServerNameInfo GetServerNameInfoByName( string serverName )
    {
        // For a struct, List.Find returns the default value when nothing matches, so an unknown
        // name yields a ServerNameInfo with all fields null instead of throwing.
        return ServerpostUtil.ServerNameInfoList.Find( ( ServerNameInfo obj ) =>
        {
            return obj.serverName == serverName;
        } );
    }

    static public ServerpostUtil.ServerNameInfo GetServerNameInfoByNameIDS( string serverNameIDS )
    {
        return ServerpostUtil.ServerNameInfoList.Find( ( ServerNameInfo obj ) =>
        {
            return obj.serverNameIDS == serverNameIDS;
        } );
    }

    /// <summary>
    /// Picks the default server in priority order: the last used name, else the first logged-in
    /// server, else the last entry of ServerNameInfoList. For example, an empty last name with
    /// LoggedInServers ["s2"] returns the entry named "s2".
    /// </summary>
    static public ServerpostUtil.ServerNameInfo GetDefaultServerInfo()
    {
        if( string.IsNullOrEmpty( LastTimeServerName ) == true )
        {
            if( LoggedInServers.Count > 0 )
            {
                var serverName = LoggedInServers[ 0 ];

                return GetServerNameInfoByName( serverName );
            }
            // Reads index Count-1, so it expects RequestServerGroup to have filled the list.
            return ServerpostUtil.ServerNameInfoList[ServerpostUtil.ServerNameInfoList.Count-1];
        }
        else
        {
            return GetServerNameInfoByName( LastTimeServerName );
        }
    }

    static public string CurrentStackName =string.Empty;

    /// <summary>
    /// Picks the raw root for the current debug mode and fills its tokens. Modes with no case here,
    /// such as the abandoned ones, use the default root.
    /// </summary>
    static public string ServerPostAddrRoot
    {
        get
        {
            switch( AssetBundlesConfig.CurrentDebugMode )
            {
                case AssetBundlesConfig.DebugMode.PrivateDebug:
                    return ProcessBaseURL( _serverPostAddrRootPrivateDebug );

                case AssetBundlesConfig.DebugMode.PublicDebug:
                    return ProcessBaseURL( _serverPostAddrRootPublicDebug );

                case AssetBundlesConfig.DebugMode.LocalQA:
                    return ProcessBaseURL( _serverPostAddrRootLocalQA );

                case AssetBundlesConfig.DebugMode.Default:
                    return ProcessBaseURL( ServerPostAddrRootDefault );

                case AssetBundlesConfig.DebugMode.AmazonChina:
                    return ProcessBaseURL( _serverPostAddrRootAmazonChina );

                case AssetBundlesConfig.DebugMode.AmazonUS:
                    return ProcessBaseURL( _serverPostAddrRootAmazonUS );
                default:
                    return ProcessBaseURL( ServerPostAddrRootDefault );
            }
        }
    }

    /// <summary>
    /// The three debug modes get "TestFolder" as the build tag, and the other listed modes use
    /// AssetBundlesConfig.BuildTag. For example, PublicDebug turns "&lt;BuildTag&gt;/" into
    /// "TestFolder/". Any mode not listed yields an empty string, which makes the request URL just
    /// the bare file name.
    /// </summary>
    static string ProcessBaseURL( string baseURL )
    {
        switch( AssetBundlesConfig.CurrentDebugMode )
        {
            case AssetBundlesConfig.DebugMode.PrivateDebug:
            case AssetBundlesConfig.DebugMode.PublicDebug:
            case AssetBundlesConfig.DebugMode.AbandonedPublicDebug:
                return baseURL.Replace("<Platform>", AssetBundlesConfig.Platform).
                    Replace("<ConfigType>", AssetBundlesConfig.ConfigType).
                    Replace("<BuildTag>", "TestFolder" );

            case AssetBundlesConfig.DebugMode.Default:
            case AssetBundlesConfig.DebugMode.AmazonUS:
            case AssetBundlesConfig.DebugMode.AmazonChina:
            case AssetBundlesConfig.DebugMode.LocalQA:
            case AssetBundlesConfig.DebugMode.AbandonedLocalQA:
                return baseURL.Replace("<Platform>", AssetBundlesConfig.Platform).
                    Replace("<ConfigType>", AssetBundlesConfig.ConfigType).
                    Replace("<BuildTag>", AssetBundlesConfig.BuildTag);

            default:
                return string.Empty;
        }
    }

    string AutoDownloadListName
    {
        get { return "autodownloadlist.json"; }
    }

    string ServerGroupName
    {
        get { return "servergroup.json"; }
    }

    string ServerPostName
    {
        get { return "serverpost.json"; }
    }

    public string DataModVer
    {
        get { return _dataModVer; }
    }

    public IEnumerator RequestServerGroup( FUNC_VOID onRequestFinished )
    {
        // The request URL is the processed root followed by the file name, here
        // "servergroup.json".
        WWW www = new WWW( ServerPostAddrRoot + ServerGroupName );
        _timeRequest = Time.realtimeSinceStartup;

        // Polls once per frame until the download finishes or reports an error. The timeout uses
        // realtimeSinceStartup, so it counts unscaled seconds regardless of Time.timeScale.
        while( www.isDone == false && string.IsNullOrEmpty( www.error ) == true )
        {
            if( Time.realtimeSinceStartup - _timeRequest >= _timeOutSec )
            {
                LoggerSingleton< AppLogger >.Error( "Request servergroup timeout: " + www.url );
                if( onRequestFinished != null )
                {
                    onRequestFinished.Invoke( false );
                }
                yield break;
            }
            yield return null;
        }

        // Text that does not decode to a JSON object gives null and reports failure, which leaves
        // the previous server list untouched.
        var json = www.text;
        System.Collections.Hashtable serverGroup = SydanoJson.jsonDecode( json ) as System.Collections.Hashtable;

        if( serverGroup == null )
        {
            if( onRequestFinished != null )
            {
                onRequestFinished.Invoke( false );
            }
            yield break;
        }

        // The list is cleared only after a successful decode, and entries whose value is not an
        // object are skipped.
        ServerNameInfoList.Clear();
        foreach( System.Collections.DictionaryEntry kv in serverGroup )
        {
            System.Collections.Hashtable attr = kv.Value as System.Collections.Hashtable;
            if( attr != null )
            {
                var serverName = kv.Key.ToString();
                ServerNameInfo curInfo = new ServerNameInfo();
                curInfo.serverName = serverName;

                if( attr.ContainsKey( "server_ids") == true )
                {
                    curInfo.serverNameIDS = attr[ "server_ids"].ToString();
                }
                if( attr.ContainsKey( "server_status") == true )
                {
                    curInfo.serverStats = attr[ "server_status"].ToString();
                }
                ServerNameInfoList.Add( curInfo );
            }
        }

        LoggerSingleton< AppLogger >.Info( "Request server group finished!" );

        if ( onRequestFinished != null )
        {
            onRequestFinished.Invoke( true );
        }
    }

    public IEnumerator RequestAutodownloadList( FUNC_VOID onRequestFinished )
    {
        WWW www = new WWW( ServerPostAddrRoot + AutoDownloadListName );
        _timeRequest = Time.realtimeSinceStartup;

        while( www.isDone == false && string.IsNullOrEmpty( www.error ) == true )
        {
            if( Time.realtimeSinceStartup - _timeRequest >= _timeOutSec )
            {
                LoggerSingleton< AppLogger >.Error( "Request servergroup timeout: " + www.url );
                if( onRequestFinished != null )
                {
                    onRequestFinished.Invoke( false );
                }
                yield break;
            }
            yield return null;
        }

        var json = www.text;

        System.Collections.Hashtable data = SydanoJson.jsonDecode( json ) as System.Collections.Hashtable;
        if( data == null )
        {
            if( onRequestFinished != null )
            {
                onRequestFinished.Invoke( false );
            }
            yield break;
        }

        // Each top-level key is a task id, and its object supplies the auto-start flag, the
        // description id, the bundle group list and an optional order.
        foreach( string taskId in data.Keys)
        {
            AssetBundlesManager.AutoDownloadInfo newInfo = new AssetBundlesManager.AutoDownloadInfo();
            newInfo.taskId = taskId;

            System.Collections.Hashtable otherInfoTable = data[taskId] as System.Collections.Hashtable;

            // Only an exact lowercase "yes" enables auto start here, whereas the serverpost flags
            // are lowercased before comparison.
            newInfo.isAutoStart = otherInfoTable["is_auto_start"].ToString() == "yes";
            newInfo.descId = otherInfoTable["desc"].ToString();
            // Because of the as cast, a "bundle_groups" value that is not an array leaves
            // bundleNameList null.
            newInfo.bundleNameList = otherInfoTable["bundle_groups"]as System.Collections.ArrayList;

            if( otherInfoTable.ContainsKey( "order" ) == true )
            {
                // The value is parsed as a double and then truncated, so "2" becomes 2 and "2.7"
                // also becomes 2. Without the key, order keeps its default.
                newInfo.order = (int)( double.Parse( otherInfoTable["order"].ToString() ) );
            }

            AssetBundlesManager.AddAutoDownloadInfo( newInfo );
        }

        LoggerSingleton< AppLogger >.Info( "Request server group finished!" );

        if ( onRequestFinished != null )
        {
            onRequestFinished.Invoke( true );
        }
    }

    public bool IsServerPostReady { get; set; }

    /// <summary>
    /// Maps Unity's reachability to "none", "cell" or "wifi" for event tracing, and any other value
    /// also reads as "none".
    /// </summary>
    public static string GetNetWorkType()
    {
        switch( Application.internetReachability )
        {
            case NetworkReachability.NotReachable:
                return "none";
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                return "cell";
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                return "wifi";
            default:
                return "none";
        }
    }

    public IEnumerator RequestServerPost( FUNC_VOID onRequestFinished )
    {
        // Cleared first so that readers see not-ready both during the request and after any
        // failure.
        IsServerPostReady = false;
        WWW www = new WWW( ServerPostAddrRoot + ServerPostName );
        _timeRequest = Time.realtimeSinceStartup;

        while( www.isDone == false && string.IsNullOrEmpty( www.error ) == true )
        {
            if( Time.realtimeSinceStartup - _timeRequest >= _timeOutSec )
            {
                LoggerSingleton< AppLogger >.Error( "request serverpost timeout." );
                if( onRequestFinished != null )
                {
                    onRequestFinished.Invoke( false );
                }
                yield break;
            }
            yield return null;
        }

        if( string.IsNullOrEmpty( www.error ) == false )
        {
            LoggerSingleton< AppLogger >.Error( "request serverpost error: {0}.", www.error );
            if( onRequestFinished != null )
            {
                onRequestFinished.Invoke( false );
            }
            yield break;
        }

        var json = www.text;
        System.Collections.Hashtable serverPost = SydanoJson.jsonDecode( json ) as System.Collections.Hashtable;

        if( serverPost == null )
        {
            if( onRequestFinished != null )
            {
                onRequestFinished.Invoke( false );
            }
            yield break;
        }

        if( serverPost.ContainsKey( "server_news") == true )
        {
            System.Collections.Hashtable serverNews = serverPost[ "server_news" ] as System.Collections.Hashtable;
            // The value is lowercased before comparison, so "Yes" and "YES" also enable the
            // feature.
            IsServerNews = serverNews[ "is_enable"].ToString().ToLower() == "yes";
            ServerNewsAddressRoot = serverNews[ "address"].ToString();
        }

        if( serverPost.ContainsKey( "force_update") == true )
        {
            System.Collections.Hashtable forceUpdate = serverPost[ "force_update" ] as System.Collections.Hashtable;
            IsForceUpdate = forceUpdate[ "is_enable"].ToString().ToLower() == "yes";
            ForceUpdateAddressRoot = forceUpdate[ "address"].ToString();
        }

        if( serverPost.ContainsKey( "server_maintain") == true )
        {
            System.Collections.Hashtable serverMaintain = serverPost[ "server_maintain" ] as System.Collections.Hashtable;
            IsServerMaintaining = serverMaintain[ "is_enable"].ToString().ToLower() == "yes";
            ServerMaintainAddressRoot = serverMaintain[ "address"].ToString();
        }



        // "targetConfig" names the entry of "configs" that supplies this run's addresses. For
        // example, a targetConfig of "live" reads configs["live"].
        CurrentStackName =serverPost[ "targetConfig" ] as string;

        System.Collections.Hashtable configInfoforCurrentStack = serverPost[ "configs" ] as System.Collections.Hashtable;
        System.Collections.Hashtable curConfigInfo = configInfoforCurrentStack[ CurrentStackName ] as System.Collections.Hashtable;

        // The bundle root, the login host and port, and the edge host all come from the selected
        // config entry.
        AssetBundlesConfig.PublicServerRoot = curConfigInfo[ "bundle_address" ].ToString();

        SydanoConfigs.SydaNoLoginHostDefault = curConfigInfo[ "login_server_address" ].ToString();
        SydanoConfigs.SydaNoLoginPortDefault = int.Parse( curConfigInfo[ "login_server_port" ].ToString() );

        SydanoConfigs.SydaNoEdgeHostDefault =  curConfigInfo[ "edge_server_address" ].ToString();
        // An empty edge port string becomes 0 instead of being passed to int.Parse.
        SydanoConfigs.SydaNoEdgePortDefault  = string.IsNullOrEmpty( curConfigInfo[ "edge_server_port" ].ToString() ) ? 0 : int.Parse( curConfigInfo[ "edge_server_port" ].ToString() );

        // The chat host falls back to the edge host when the key is missing or its value is empty.
        if( curConfigInfo.ContainsKey( "chat_server_address" ) == true )
        {
           string chatSeverAddr =  curConfigInfo[ "chat_server_address" ].ToString();
           if( string.IsNullOrEmpty( chatSeverAddr ) == false )
           {
               SydanoChatConfigs.SydaNoChatHostDefault = chatSeverAddr;
           }
           else
           {
               SydanoChatConfigs.SydaNoChatHostDefault = SydanoConfigs.SydaNoEdgeHostDefault;
           }
        }
        else
        {
            SydanoChatConfigs.SydaNoChatHostDefault = SydanoConfigs.SydaNoEdgeHostDefault;
        }
         
        if( curConfigInfo.ContainsKey( "chat_server_port" ) == true )
        {
            SydanoChatConfigs.SydaNoChatPortDefault = int.Parse( curConfigInfo["chat_server_port"].ToString() );
        }
        else
        {
            // Without "chat_server_port", a fixed default port is used.
            SydanoChatConfigs.SydaNoChatPortDefault = 8170;
        }


        // A missing "data_mod_ver" fails the whole step, yet every static setting above has
        // already been applied and IsServerPostReady stays false.
        if( serverPost.ContainsKey( "data_mod_ver" ) == true )
        {
            _dataModVer = serverPost[ "data_mod_ver" ].ToString();
            LoggerSingleton< AppLogger >.Info( "data mod version: " + _dataModVer );
        }
        else
        {
            if( onRequestFinished != null )
            {
                onRequestFinished.Invoke( false );
            }
            yield break;
        }

        IsServerPostReady = true;

        LoggerSingleton< AppLogger >.Info( "serverpost done" );

        if( onRequestFinished != null )
        {
            onRequestFinished.Invoke( true );
        }
    }
}

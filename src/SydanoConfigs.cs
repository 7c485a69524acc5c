/// <summary>
/// Static settings shared by the login flow: timing constants, the current server and auth type,
/// and session values filled from login responses. It also holds the per-server host and port
/// fields and the string keys for request parameters, responses and message headers. SydaNoClient
/// writes Username, Password and Email before starting or binding.
/// SydanoDefaultDelegates.OnProcessAccountLoginInfoDefault writes SessionId, PlayerId and LastType
/// from a login response. Nothing here resets itself, so values stay until overwritten, and the
/// host and port fields are mutable statics that can change at run time.
/// </summary>
public class SydanoConfigs
{
    //Facebook login buffer time.
    public const int HttpRequestTimeOut = 5000;
    //relogin interval
    public const int AutoReloginRetryInterval = 2; //2s
    //relogin retry count
    public const int AutoReloginRetryTime = 3;// 3 times

    //BnMessage default Timeout.
    public const int BnMessageDefaultTimeout = 5;
    //heartbeat specified Timeout.
    public const int BnMessageHeartbeatTimeout = 5;
    //Heartbeat resend each time
    public const int HeartbeatResendTimes = 3;//3 Times
    //Heartbeat interval default
    public const int HeartbeatInterval = 10;//10s
    //Resend interval default
    public const int HeartbeatResendInterval = 1;//1s

    //server auth type. use ServerType to set
    public enum AuthType
    {
        None,       // empty state. free to set. Default value
        Register,   // can not set to login or bind. means session is set only bind/login
        Login,      // can not set to bind/register. means session is set only bind/register
        Bind        // can not set to login/register
    }

    public enum SNSType
    {
        None,
        Facebook
    }

    //server selected type.
    public enum ServerType
    {
        DataDev,
        LocalDev,
        LocalQA1,
        LocalQA2,
        StageCN,
        StageUS,
        Submission,
        Live,
        Default
    }

    /// <summary>
    /// Starts at LocalDev, which matches EdgeHost and EdgePort, since those are initialised from
    /// the LocalDev fields.
    /// </summary>
    private static ServerType _curServerType = ServerType.LocalDev;
    /// <summary>
    /// Starts at None, which the enum comments describe as free to set. The setter accepts any
    /// value without enforcing those rules.
    /// </summary>
    private static AuthType _curAuthType = AuthType.None;

    public static ServerType CurServerType
    {
        get { return _curServerType; }
        set { _curServerType = value; }
    }

    public static AuthType CurAuthType
    {
        get { return _curAuthType; }
        set { _curAuthType = value; }
    }

    /// <summary>
    /// Username, Password and Email stay null until a Start or Bind method on SydanoClient sets
    /// them. Email defaults to an empty string there when not given.
    /// </summary>
    public static string Username { get; set; }
    public static string Password { get; set; }
    public static string Email { get; set; }
    /// <summary>
    /// SessionId, PlayerId and LastType are filled from the login response by
    /// OnProcessAccountLoginInfoDefault and are null before then.
    /// </summary>
    public static string SessionId { get; set; }
    public static string PlayerId { get; set; }
    /// <summary>
    /// Starts empty rather than null, unlike the other auto-properties here.
    /// </summary>
    public static string ABGroup { get; set; } = string.Empty;
    public static string RoleId
    {
		// Computed on every read from PlayerAccountManager, so accountInfo must already exist. The
		// role enum's name is lowercased; for example, a value named Abc gives "abc".
		get{ return  PlayerAccountManager.Instance.accountInfo.curRoleType.ToString().ToLower(); }
    }

    public static string LastType { get; set; }

    public static bool IsGuestUser
    {
        // True only when the last login response reported the guest type. While LastType is still
        // null this is false.
        get { return LastType == SydaNo_Client_LoginType_DeviceId; }
    }

    private static string _serverName = string.Empty;
    public static string ServerName
    { 
        // Stays empty until something assigns it, for example
        // SydanoDefaultDelegates.OnAutoSelectServer.
        get { return _serverName; }
        set { _serverName = value; }
    }
    public static string SydaNo_Client_LoginToken
    {
        // This is the PlayerPrefs key name, not the token itself. The token is saved under it
        // after login, and ProcessBacktoLogin deletes it.
        get { return "LGToken"; }
    }

	/////////////////
	//dev servers
	////////////
	public static string SydaNoLoginHostLocalDev = "http://devhost1.example";
	/// <summary>
	/// Login host values include the URL scheme while edge host values do not. Ports are kept in
	/// separate fields.
	/// </summary>
	public static int SydaNoLoginPortLocalDev = 8080;

	public static string SydaNoEdgeHostLocalDev = "devhost1.example";
	public static int SydaNoEdgePortLocalDev = 9008;

	// Static fields start in the order written, so these come after the values they copy.
	public static string EdgeHost = SydaNoEdgeHostLocalDev;
	public static int EdgePort = SydaNoEdgePortLocalDev;


	/////////////////
	//LocalQA1 servers
	////////////
	public static string SydaNoLoginHostLocalQa1 = "http://devhost2.example";
	public static int SydaNoLoginPortLocalQa1 = 8080;

	public static string SydaNoEdgeHostLocalQa1 = "devhost2.example";
	public static int SydaNoEdgePortLocalQa1 = 9008;
	

	/////////////////
	//LocalQA2 servers
	////////////
	public static string SydaNoLoginHostLocalQa2 = "http://devhost3.example";
	public static int SydaNoLoginPortLocalQa2 = 8080;

	public static string SydaNoEdgeHostLocalQa2 = "devhost3.example";
	public static int SydaNoEdgePortLocalQa2 = 9008;
	

	/////////////////
	//staging servers
	////////////
	public static string SydaNoLoginHostDataDev = "http://10.5.4.152";
	public static int SydaNoLoginPortDataDev = 8080;

	public static string SydaNoEdgeHostDataDev = "10.5.11.25";
	public static int SydaNoEdgePortDataDev = 9008;
	

	/////////////////
	//stage cn servers
	////////////
	public static string SydaNoLoginHostStageCN = "http://region-a.example";
	public static int SydaNoLoginPortStageCN = 8080;

	public static string SydaNoEdgeHostStageCN = "region-a.example";
	public static int SydaNoEdgePortStageCN = 9008;
	

	/////////////////
	//stage US glb servers
	////////////
	public static string SydaNoLoginHostStageUS = "https://auth-b.example";
	public static int SydaNoLoginPortStageUS = 8080;

	public static string SydaNoEdgeHostStageUS = "relay-b.example";
	public static int SydaNoEdgePortStageUS = 9008;
	
	
	/////////////////
	//stage TW stage servers
	////////////
	public static string SydaNoLoginHostSubmission = "https://auth-review.example";
	public static int SydaNoLoginPortSubmission = 8080;

	/// <summary>
	/// Submission has no edge server: an empty host and port 0, the same pair
	/// OnProcessAccountLoginInfoDefault treats as unset edge settings.
	/// </summary>
	public static string SydaNoEdgeHostSubmission = string.Empty;
	public static int SydaNoEdgePortSubmission = 0;

	/// <summary>
	/// Default has every host empty and every port 0.
	/// </summary>
	public static string SydaNoLoginHostDefault = string.Empty;
    public static int SydaNoLoginPortDefault = 0;

	public static string SydaNoEdgeHostDefault = string.Empty;
	public static int SydaNoEdgePortDefault = 0;


    //SydaNo Client request param...
    public static string SydaNo_Client_Param_DeviceId
    {
        // Request parameter names. Several share a string with a response or header key, such as
        // "sname" and "session_id", yet each has its own property.
        get { return "device_id"; }
    }

    public static string SydaNo_Client_Param_LoginId
    {
        get { return "login_id"; }
    }

    public static string SydaNo_Client_Param_Type
    {
        get { return "type"; }
    }

    public static string SydaNo_Client_Param_AccessToken
    {
        get { return "access_token"; }
    }

    public static string SydaNo_Client_Param_AccountInfo
    {
        get { return "account_info"; }
    }
    public static string SydaNo_Client_Param_LoginToken
    {
        get { return "token"; }
    }
    public static string SydaNo_Client_Param_SessionId
    {
        get { return "session_id"; }
    }

    public static string SydaNo_Client_Param_ServerName
    {
        get { return "sname"; }
    }

    public static string SydaNo_Client_Param_BinMD5
    {
        get { return "binmd5"; }
    }

    public static string SydaNo_Client_Param_DLLList
    {
        get { return "dlllist"; }
    }

    public static string SydaNo_Client_Param_AccountInfo_Email
    {
        get { return "email"; }
    }

    //sydano client message request type
    public static string SydaNo_ClientRequest_RegisterAccout
    {
        // Request paths for account actions; each one starts with a slash.
        get { return "/register"; }
    }

    public static string SydaNo_ClientRequest_BindAccout
    {
        get { return "/bind"; }
    }

    public static string SydaNo_ClientRequest_LoginAccout
    {
        get { return "/login"; }
    }

    public static string SydaNo_ClientRequest_LogoutAccout
    {
        get { return "/logout"; }
    }

    //key for define login account type
    public static string SydaNo_Client_LoginType_Email
    {
        // Login type strings compared against LastType; IsGuestUser uses the guest one.
        get { return "email"; }
    }

    public static string SydaNo_Client_LoginType_DeviceId
    {
        get { return "guest"; }
    }

    public static string SydaNo_Client_LoginType_Facebook
    {
        get { return "sns_facebook"; }
    }

    public static string SydaNo_ClientResponse_ServerName
    {
        // Read by OnProcessAccountLoginInfoDefault from the decoded login response.
        // ParseLoggedInServers also reads this server-name key, and its value is a JSON list that
        // is decoded a second time.
        get { return "sname"; }
    }

    public static string SydaNo_ClientResponse_Token
    {
        get { return "token"; }
    }

    public static string SydaNo_ClientResponse_SessionId
    {
        get { return "session_id"; }
    }

    public static string SydaNo_ClientResponse_PlayerId
    {
        get { return "player_id"; }
    }

    //re-login key
    public static string SydaNo_ClientResponse_LastType
    {
        get { return "last_type"; }
    }

    public static string SydaNo_ClientResponse_Address
    {
        // Address and port are copied into the edge settings only when no edge address or port is
        // currently set.
        get { return "address"; }
    }

    public static string SydaNo_ClientResponse_Port
    {
        get { return "port"; }
    }

    public static string SydaNo_Client_MessageHeader_RoleId
    {
        // Message header key names. Some share strings with request parameters but are kept as
        // separate properties.
        get { return "role_id"; }
    }

    public static string SydaNo_Client_MessageHeader_SessionId
    {
        get { return "session_id"; }
    }

    public static string SydaNo_Client_MessageHeader_DeviceId
    {
        get { return "device_id"; }
    }

    public static string SydaNo_Client_MessageHeader_ServerName
    {
        get { return "sname"; }
    }

    public static string SydaNo_Client_MessageHeader_ModMD5
    {
        get { return "mod_md5"; }
    }

    public static string SydaNo_Client_MessageHeader_Passthrough
    {
        get { return "passthrough"; }
    }
}

/// <summary>
/// Facade over SydanoCore. The Start methods only set the start type and callbacks, and nothing in
/// them connects.
/// </summary>
public class SydanoClient
{
	/// <summary>
	/// Created on the first Instance() call and returned on every call after. The public
	/// constructor still allows separate objects, but every method forwards to the same
	/// SydanoCore.Instance().
	/// </summary>
	private static SydanoClient _instance;

	/// <summary>
	/// Local copy of the close callback, read by BnMessagePreprocess. The open callback has no copy
	/// here and lives only in SydanoCore.
	/// </summary>
	private SydanoDelegateType.void_delegate_void _closeBlock;

	public SydanoClient()
	{
	}

	public static SydanoClient Instance()
	{
		if (_instance == null)
			_instance = new SydanoClient();

		return _instance;
	}

	#region Public Get Set Function

	public SydanoDelegateType.void_delegate_void OpenBlock
	{
		// There is no getter, so the value can only be read back from SydanoCore.
		set { SydanoCore.Instance().OpenBlock = value; }
	}

	public SydanoDelegateType.void_delegate_void CloseBlock
	{
		set
		{
			_closeBlock = value;
			// The value is stored both here and in SydanoCore, so each assignment replaces both.
			SydanoCore.Instance().CloseBlock = value;
		}
	}
	#endregion

	#region Init Si

	//CGS-27643 added initialize while starting app
	public void InitSydano()
	{
		SydanoCore.Instance().InitSydanoCore(null);
	}

	//Start initial
	public void StartSydanoByAutologin(SydanoDelegateType.void_delegate_bool_string onLoginFinished)
	{
		// Each Start method fills the same three SydanoCore slots: StartWith, the login callback
		// and the server-input callback. Calling a second Start method overwrites the first one's
		// choice.
		SydanoCore.Instance().StartWith = SydanoCore.SydanoStartType.GST_AutoLogin;

		SydanoCore.Instance().OnSydanoLoginDelegate = onLoginFinished;
		// The default server-input callback only writes the default server's name into
		// SydanoConfigs.ServerName.
		SydanoCore.Instance().OnSelectServerInputDelegate =
			SydanoDefaultDelegates.OnAutoSelectServer;
	}

	//Start initial
	public void StartSydanoByGuest(SydanoDelegateType.void_delegate_bool_string onLoginFinished)
	{
		SydanoCore.Instance().StartWith = SydanoCore.SydanoStartType.GST_Guest;
		SydanoCore.Instance().OnSydanoLoginDelegate = onLoginFinished;
		SydanoCore.Instance().OnSelectServerInputDelegate = SydanoDefaultDelegates.OnAutoSelectServer;
	}

	public void StartSydanoByEmailLogin(SydanoDelegateType.void_delegate_bool_string onLoginFinished, string username, string password)
	{
		// Credentials go to static SydanoConfigs and stay there after login.
		SydanoConfigs.Username = username;
		SydanoConfigs.Password = password;
		SydanoCore.Instance().StartWith = SydanoCore.SydanoStartType.GST_Email_Login;

		SydanoCore.Instance().OnSydanoLoginDelegate = onLoginFinished;
		SydanoCore.Instance().OnSelectServerInputDelegate = SydanoDefaultDelegates.OnAutoSelectServer;
	}

	/// <summary>
	/// Only this and StartSydanoByFacebook take a caller server-input callback; the others pick
	/// the default server.
	/// </summary>
	public void StartSydanoByEmailRegister(SydanoDelegateType.void_delegate_bool_string onLoginFinished, SydanoDelegateType.void_delegate_void onSelectServerInput,
				string username, string password, string email = "")
	{
		SydanoConfigs.Username = username;
		SydanoConfigs.Password = password;
		SydanoConfigs.Email = email;

		SydanoCore.Instance().StartWith = SydanoCore.SydanoStartType.GST_Email_Register;
		SydanoCore.Instance().OnSydanoLoginDelegate = onLoginFinished;
		// This replaces the default, so the caller's callback decides what, if anything, goes into
		// SydanoConfigs.ServerName.
		SydanoCore.Instance().OnSelectServerInputDelegate = onSelectServerInput;
	}

	public void StartSydanoByFacebook(SydanoDelegateType.void_delegate_bool_string onLoginFinished, SydanoDelegateType.void_delegate_void onSelectServerInput)
	{
		SydanoCore.Instance().StartWith = SydanoCore.SydanoStartType.GST_SNS_Facebook;
		SydanoCore.Instance().OnSydanoLoginDelegate = onLoginFinished;
		SydanoCore.Instance().OnSelectServerInputDelegate = onSelectServerInput;
	}
	#endregion

	//Update sydaNo, should be called each frame in project
	public void Update()
	{
		// Runs the core's per-frame work before the chat's. Both are singletons, so calling this
		// from more than one place per frame runs them more than once.
		SydanoCore.Instance().Update();

		SydanoChat.Instance().Update();
	}

	#region Message Logic

	public void SendBnMessage(string payload, SydanoDelegateType.void_delegate_BnMessage deleg, bool isBlock = true)
	{
		// Every message sent through this facade has type BNRE. Because isBlock defaults to true,
		// callers must pass false to opt out of blocking.
		BnMessage bm = new BnMessage(payload, BnMessage.BnMessageType.BNRE, deleg, isBlock);
		SydanoCore.Instance().Send(bm);
	}

	public void SendBnMessage(System.Collections.Hashtable payload, SydanoDelegateType.void_delegate_BnMessage deleg, bool isBlock = true)
	{
		// The table is JSON-encoded and routed through the string overload, so both overloads
		// build the same kind of message.
		string jsonPayload = SydanoJson.jsonEncode(payload);
		SendBnMessage(jsonPayload, deleg, isBlock);
	}

	public SydanoCore.SydanoStates CurrentSydanoState
	{
		// Read from SydanoCore on every access; nothing is cached here.
		get { return SydanoCore.Instance().CurState; }
	}

	/// <summary>
	/// Do not call him directly!
	/// Called by UIManager.OnErrorRetry and UIManager.OnMessageBoxShow
	/// </summary>
	/// <param name="message"></param>
	public void ResendBnMessage(BnMessage message)
	{
		// OnResend runs on the same BnMessage object before it is queued again, so the message is
		// updated in place rather than rebuilt.
		message.OnResend();
		SydanoCore.Instance().Send(message);
	}
	#endregion

	#region Logout & ReSelect Server
	public void ReselectServer(SydanoDelegateType.void_delegate_bool_string onLogin, SydanoDelegateType.void_delegate_void onServerInput)
	{
		// The core reselect runs before the new callbacks are assigned, and the manager resets
		// follow. The reset list matches SydanoDefaultDelegates.ProcessBacktoLogin minus
		// UIManager, and unlike that method this one clears no login token and loads no scene.
		SydanoCore.Instance().ReselectServer();
		SydanoCore.Instance().OnSydanoLoginDelegate = onLogin;
		SydanoCore.Instance().OnSelectServerInputDelegate = onServerInput;

		IAPManager.Instance.ResetManager();
		MailManager.Instance.ResetManager();
		FriendManager.Instance.ResetManager();
		GameManager.Instance.ResetManager();
		UILoginRewardManager.Instance.ResetManager();
		UIChatManager.Instance.ResetManager();
		TutorialManager.Instance.ResetManager();
		LevelManager.Instance.ResetManager();
		PlayerAccountManager.Instance.ResetManager();
	}

	public void Relogin()
	{
		SydanoCore.Instance().Relogin(true);
	}

	public void Logout()
	{
		SydanoCore.Instance().Logout();
	}

	public void BindEmail(SydanoDelegateType.void_delegate_bool_string onBindFinished, string username, string password, string email = "")
	{
		SydanoConfigs.Username = username;
		SydanoConfigs.Password = password;
		SydanoConfigs.Email = email;
		// onBindFinished goes into the same OnSydanoLoginDelegate slot the Start methods fill,
		// replacing any login callback set earlier. The server-input slot is reset to the default
		// as well.
		SydanoCore.Instance().OnSydanoLoginDelegate = onBindFinished;
		SydanoCore.Instance().OnSelectServerInputDelegate = SydanoDefaultDelegates.OnAutoSelectServer;

		SydanoCore.Instance().Bind(SydanoCore.SydanoBindType.GBT_Email);
	}

	public void BindFacebook(SydanoDelegateType.void_delegate_bool_string onBindFinished)
	{
		SydanoCore.Instance().OnSydanoLoginDelegate = onBindFinished;
		SydanoCore.Instance().OnSelectServerInputDelegate = SydanoDefaultDelegates.OnAutoSelectServer;

		// Unlike BindEmail, this sets no credentials in SydanoConfigs, only the two callbacks.
		SydanoCore.Instance().Bind(SydanoCore.SydanoBindType.GBT_SNS_Facebook);
	}
	#endregion

	private void BnMessagePreprocess(BnMessage message)
	{
		// Runs the close callback only when CloseBlock has been set and the message needs
		// blocking.
		if (_closeBlock != null && message.NeedBlocking)
		{
			_closeBlock();
		}
	}

	public void AutoRelogin()
	{
		// Fills the same three slots as the Start methods, using defaults. On failure,
		// OnAutoRetryDefault re-arms the start with OnAutoReloginDefault, and that one's failure
		// dialog calls back into this method.
		SydanoCore.Instance().StartWith = SydanoCore.SydanoStartType.GST_AutoRelogin;
		SydanoCore.Instance().OnSydanoLoginDelegate = SydanoDefaultDelegates.OnAutoRetryDefault;
		SydanoCore.Instance().OnSelectServerInputDelegate = SydanoDefaultDelegates.OnAutoSelectServer;
	}
}

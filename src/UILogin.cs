/*
 * Drives the login screen. On open it tries auto-login; otherwise it shows a button group from
 * which the player can open a sign-up/login panel, play as guest or use Facebook. Each login path
 * starts a SydanoClient call that reports to OnLoginFinished. On success, OnLoginFinished
 * registers OnAccountUpdated and requests account info; that callback unregisters itself, traces
 * the login event and loads the character selection scene. Input is checked locally first, and any
 * failure is shown in a message box.
 */
using UnityEngine;


public class UILogin : UINodeDelegate
{
	public UITexture _logoTexture;
	
	private GameObject _buttonGroup = null;
	private GameObject _signupOrLogin = null;
	private UIButton _curSelectedTabButton = null;
	private UIButton _signUpTabButton = null;
	private GameObject _signUpContent = null;
	private UIButton _loginTabButton = null;
	private GameObject _loginContent = null;
	private UICenterOnChild _centerChild = null;
	private Transform _tab = null;
	private Transform _customService = null;
	private UIInput _signInNicknameInput = null;
	private UIInput _signInPasswordInput = null;
	private UIInput _signUpNicknameInput = null;
	private UIInput _signUpEmailInput = null;
	private UIInput _signUpPasswordInput = null;
	private UIInput _signUpPasswordConfirmInput = null;
	private GameObject _facebookLogin = null;
	/// <summary>
	/// IsEmailValid uses this pattern, and only when the sign-up email field is not empty.
	/// </summary>
	private const string emailRegex = @"^[\w.!#$%&'*+/=?^`{|}~-]+@[A-z\d](?:[A-z\d\-]{0,61}[A-z\d])?(?:\.[A-z\d](?:[A-z\d\-]{0,61}[A-z\d])?)*$";
	
	private class Logger : LoggerSingleton<Logger> {
		public Logger() { LoggerSingleton<Logger>.SetLoggerName("UILogin"); }
	}
	
	/// <summary>
	/// Caches child objects by fixed hierarchy paths. If a path is renamed, FindChild returns null
	/// and the next member access throws.
	/// </summary>
	void Awake()
	{
		_buttonGroup = transform.FindChild("ButtonGroup").gameObject;
		_logoTexture = transform.FindChild("ButtonGroup/Texture").GetComponent<UITexture>();
		_signupOrLogin = transform.FindChild("LoginSignUpContainer").gameObject;
		_signUpTabButton = _signupOrLogin.transform.FindChild("SignUpOrLogin/Tab/SignUpTab").GetComponent<UIButton>();
		_signUpContent = _signupOrLogin.transform.FindChild("SignUpOrLogin/Tab/SignUpContent").gameObject;
		_loginTabButton = _signupOrLogin.transform.FindChild("SignUpOrLogin/Tab/LoginTab").GetComponent<UIButton>();
		_loginContent = _signupOrLogin.transform.FindChild("SignUpOrLogin/Tab/LoginContent").gameObject;
		_centerChild = _signupOrLogin.transform.FindChild("SignUpOrLogin").GetComponent<UICenterOnChild>();
		_tab = _signupOrLogin.transform.FindChild("SignUpOrLogin/Tab");
		_customService = _signupOrLogin.transform.FindChild("SignUpOrLogin/CustomService");
		_signUpNicknameInput = _signUpContent.transform.FindChild("Account").GetComponent<UIInput>();
		_signUpEmailInput = _signUpContent.transform.FindChild("Email").GetComponent<UIInput>();
		_signUpPasswordInput = _signUpContent.transform.FindChild("Password").GetComponent<UIInput>();
		_signUpPasswordConfirmInput = _signUpContent.transform.FindChild("PasswordConfirm").GetComponent<UIInput>();
		_signInNicknameInput = _loginContent.transform.FindChild("Account").GetComponent<UIInput>();
		_signInPasswordInput = _loginContent.transform.FindChild("Password").GetComponent<UIInput>();
		_facebookLogin = _signupOrLogin.transform.FindChild("SignUpOrLogin/Tab/FacebookSignIn").gameObject;
	}

	void OnAccountUpdated()
	{
		// Deregistering first makes this handler run only once per successful login, even if the
		// account is updated again later.
		PlayerAccountManager.Instance.DeregisterCallbackOnAccountUpdated(OnAccountUpdated);
		PluginManager.Instance.TraceOnEvent("APP_LOGIN", "APP", "APP_LOGIN", SydanoConfigs.LastType);
		Application.LoadLevel("selectChar");
	}

	public override void OnOpenNode()
	{
		base.OnOpenNode();
		// Resets to the login tab each time the node opens, because the selected-tab field
		// otherwise keeps its last value.
		TabButtonClicked(_loginTabButton);

		_buttonGroup.SetActive(true);
		_signupOrLogin.SetActive(false);
		_facebookLogin.SetActive(true);

		// Auto-login hides the buttons so a second login cannot be started. OnLoginFinished shows
		// them again on failure.
		if (SydanoUtils.CanAutoLogin())
		{
			SydanoClient.Instance().StartSydanoByAutologin(OnLoginFinished);
			_buttonGroup.SetActive(false);
		}
		else
		{
			_buttonGroup.SetActive(true);
		}

		_logoTexture.mainTexture = UIUtils.GetGameLogoTexture();
		_logoTexture.MakePixelPerfect();
		SoundManager.Instance.PlayBGM("bgm_main_theme", 1.0f, true);
	}

	public override void OnCloseNode()
	{
		_logoTexture.mainTexture = null;
		base.OnCloseNode();
	}

	void OnShowSelectServer()
	{
		Close ();
		Application.LoadLevel("selectServer");
	}

	void OnLoginFinished(bool success, string info)
	{
		Logger.Info("[OnLoginFinished] sucess: "+success+" info: "+info);
		// Nothing is shown on success; the scene change happens later, in OnAccountUpdated.
		if (success)
		{
			PlayerAccountManager.Instance.RegisterCallbackOnAccountUpdated(OnAccountUpdated);
			PlayerAccountManager.Instance.RequestAccountInfo();
		}
		else
		{
			UIMessageBoxManager.Instance.ShowMessageBox(CGSErrorCodeManager.GetString(info), null, MB_TYPE.MB_OK);
			// After a failed login the stored login token key is removed and written out right
			// away. The check skips Save when there is nothing to delete.
			if(PlayerPrefs.HasKey(SydanoConfigs.SydaNo_Client_LoginToken))
			{
				PlayerPrefs.DeleteKey(SydanoConfigs.SydaNo_Client_LoginToken);
				PlayerPrefs.Save();
			}
			_buttonGroup.SetActive(true);
		}
	}

	public void TabButtonClicked(UIButton button)
	{
		// Clicking the already selected tab does nothing. The first call always applies because
		// the field starts null.
		if (_curSelectedTabButton == null || _curSelectedTabButton != button)
		{
			// A button that is neither tab unselects both tabs and hides both contents.
			SetTabButtonHighlightStatus(_signUpTabButton, _signUpTabButton == button);
			SetTabButtonHighlightStatus(_loginTabButton, _loginTabButton == button);
			_signUpContent.SetActive(_signUpTabButton == button);
			_loginContent.SetActive(_loginTabButton == button);
			_curSelectedTabButton = button;
		}
	}

	/// <summary>
	/// Each tab button has "Select" and "UnSelect" children, and exactly one of them is left
	/// active.
	/// </summary>
	void SetTabButtonHighlightStatus(UIButton button, bool active)
	{
		button.transform.FindChild ("Select").gameObject.SetActive (active);
		button.transform.FindChild ("UnSelect").gameObject.SetActive (!active);
	}
	
	#region Account message

	void Message_Account()
	{
		Message_SignupOrLogin();
	}

	void Message_SignupOrLogin()
	{
		_buttonGroup.SetActive(false);
		_signupOrLogin.SetActive(true);
	}

	void Message_CloseSignupOrLogin()
	{
		_buttonGroup.SetActive(true);
		// Resetting the scroll view returns the panel to its start, so the next open does not
		// begin where it was left, such as on the custom service page.
		_centerChild.GetComponent<UIScrollView>().ResetPosition();
		_signupOrLogin.SetActive(false);
	}

	void Message_CustomServiceBack()
	{
		_centerChild.CenterOn(_tab);
	}

	void Message_PlayAsGuest()
	{
		string content = Localization.instance.Get("IDS_LOGIN_WELCOME_PROMPT");
		// The dialog's OK button is labelled as sign-up and opens the panel. The other button
		// hides the buttons and starts a guest login.
		UIMessageBoxManager.Instance.ShowMessageBox(content, null, Localization.instance.Get("IDS_SIGN_UP"), Localization.instance.Get("IDS_LATER"), MB_TYPE.MB_OKCANCEL, delegate(ID_BUTTON buttonId) 
        {
			if(buttonId == ID_BUTTON.ID_OK)
			{
				Message_SignupOrLogin();
			}
			else
			{
				_buttonGroup.SetActive(false);
				SydanoClient.Instance().StartSydanoByGuest(OnLoginFinished);
			}
		});
	}
	
	void Message_Help()
	{
		_centerChild.CenterOn(_customService);
	}

	#endregion
	
	#region SNS message

	public void Message_SNSFBLogin()
	{
		// Facebook login also receives OnShowSelectServer as a second callback, as email sign-up
		// does.
		SydanoClient.Instance().StartSydanoByFacebook(OnLoginFinished, OnShowSelectServer);
	}
	
	public void Message_SNSWBLogin()
	{
	}

	#endregion
	
	#region Function message

	void Message_EmailSignIn()
	{
		// Invalid input only shows the error box, and no request is sent.
		bool valid = IsEmailSignInInfoValid();
		if (valid)
		{		
			// The account field text is sent as the login name, with the password as typed.
			SydanoClient.Instance().StartSydanoByEmailLogin(OnLoginFinished, _signInNicknameInput.value, _signInPasswordInput.value);
		}
	}
	
	void Message_EmailSignUp()
	{
		bool valid = IsEmailSignUpInfoValid();
		if (valid)
		{
			SydanoClient.Instance().StartSydanoByEmailRegister(OnLoginFinished, OnShowSelectServer, 
			                                                 _signUpNicknameInput.value, _signUpPasswordInput.value, _signUpEmailInput.value);
		}
	}

	/// <summary>
	/// Checks run in order, and the first failure sets the message: nickname present; nickname 6 to
	/// 12 alphanumeric characters with no bad words; email valid if given; password and
	/// confirmation present and equal. For example, "ab12" is 4 long, so the message is formatted
	/// with 6 and 12.
	/// </summary>
	bool IsEmailSignUpInfoValid()
	{
		string errorString = null;

		if (string.IsNullOrEmpty(_signUpNicknameInput.value) ) {
			errorString = Localization.instance.Get ("IDS_CGS_ERROR_703");
		}
		else if (_signUpNicknameInput.value.Length < 6 || _signUpNicknameInput.value.Length > 12 || UIUtils.IsContainBadWords(_signUpNicknameInput.value) || !UIUtils.IsStringAlphanumeric(_signUpNicknameInput.value)) {
			errorString = string.Format(Localization.instance.Get("IDS_CONTAIN_SPECIAL_CHARACTERS"), 6, 12);
		}
		else if (!string.IsNullOrEmpty(_signUpEmailInput.value) && !IsEmailValid(_signUpEmailInput.value)){
			errorString = Localization.instance.Get(("IDS_LOGIN_INVALID_EMAIL"));
		}
		else if (string.IsNullOrEmpty(_signUpPasswordInput.value)) {
			errorString = Localization.instance.Get("IDS_LOGIN_NO_PASSWORD");
		} 
		else if (string.IsNullOrEmpty(_signUpPasswordConfirmInput.value)) {
			errorString = Localization.instance.Get("IDS_LOGIN_NO_CONFIRM");
		} 
		else if (_signUpPasswordInput.value != _signUpPasswordConfirmInput.value) {
			errorString = Localization.instance.Get("IDS_LOGIN_PASSWORDS_NOT_SAME");
		}
		
		if (string.IsNullOrEmpty(errorString))
		{
			return true;
		}
		
		UIMessageBoxManager.Instance.ShowMessageBox(errorString, null, MB_TYPE.MB_OK);
		return false;
	}

	/// <summary>
	/// Sign-in only checks that the account and password are not empty, with no length or format
	/// rules.
	/// </summary>
	bool IsEmailSignInInfoValid()
	{
		string errorString = null;

		if (string.IsNullOrEmpty(_signInNicknameInput.value) ) {
			errorString = Localization.instance.Get("IDS_CGS_ERROR_703");
		}
		else if (string.IsNullOrEmpty(_signInPasswordInput.value)) {
			errorString = Localization.instance.Get("IDS_LOGIN_NO_PASSWORD");
		}
		
		if (string.IsNullOrEmpty(errorString))
		{
			return true;
		}
		
		UIMessageBoxManager.Instance.ShowMessageBox(errorString, null, MB_TYPE.MB_OK);
		
		return false;		
	}
	
	private bool IsEmailValid(string email)
	{
		// A new Regex is built from the constant pattern on each call. Its anchors make IsMatch
		// require the whole string to match.
		System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(emailRegex);
		return regex.IsMatch(email);
	}

	#endregion
}

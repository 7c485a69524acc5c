/*
 * Dialog that links the current account to an email login or to Facebook through SydanoClient.
 * Email sign-up validates the form first, copies the inputs into fields and starts the bind. Both
 * bind callbacks show a success or failure message and close the dialog only on success.
 */
using UnityEngine;

public class UILinkAccount : UINodeDelegate
{
	private UIInput nicknameInput;
	private UIInput emailInput;
	private UIInput pwdInput;
	private UIInput pwdConfirmInput;

	private string nicknameVal;
	private string emailVal;
	private string passwordVal;

	void Awake()
	{
		Transform trans = transform;
		nicknameInput = trans.FindChild("Frame/ContentList/Account").GetComponent<UIInput>();
		emailInput = trans.FindChild("Frame/ContentList/Email").GetComponent<UIInput>();
		pwdInput = trans.FindChild("Frame/ContentList/Password").GetComponent<UIInput>();
		pwdConfirmInput = trans.FindChild("Frame/ContentList/PasswordConfirm").GetComponent<UIInput>();
	}

	void Refresh()
	{
	}

	void Message_Close()
	{
		UIManager.Instance.CloseTopNode(typeof(UILinkAccount).ToString());
	}

	void Message_EmailSignUp()
	{
		if(!checkValid())
		{
			return;
		}
		nicknameVal = nicknameInput.value;
		emailVal = emailInput.value;
		passwordVal = pwdInput.value;

		SydanoClient.Instance().BindEmail(OnEmailBindFinished, nicknameVal, passwordVal, emailVal);
	}

	private void OnEmailBindFinished(bool success, string error)
	{
		if(success)
		{
			UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_SERVER_SNS_SUCCESS"));
			this.Message_Close();
		}
		else
		{
			// On failure the dialog stays open so the user can retry.
			UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_SERVER_SNS_FAILED"), string.Empty, MB_TYPE.MB_OK, null, true);
		}
	}

	void Message_FacebookSignIn()
	{
		SydanoClient.Instance().BindFacebook(OnFacebookBindFinished);
	}

	private void OnFacebookBindFinished(bool success, string info)
	{
		if(success)
		{
			UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_SERVER_SNS_SUCCESS"));
			this.Message_Close();
		}
		else
		{
			UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_SERVER_SNS_FAILED"), string.Empty, MB_TYPE.MB_OK, null, true);
		}
	}

	/// <summary>
	/// Checks run in order, and only the first failure is reported. The nickname must be present, 6
	/// to 12 characters, free of bad words and alphanumeric. The password and its confirmation must
	/// be present, the email must be valid if given, and the passwords must match. A nickname of
	/// "abc" stops at the length check.
	/// </summary>
	private bool checkValid()
	{
		string errorText = null;
		if(string.IsNullOrEmpty(nicknameInput.value))
		{
			errorText = Localization.instance.Get("IDS_CGS_ERROR_703");
		}
		else if(nicknameInput.value.Length<6 || nicknameInput.value.Length>12
		||UIUtils.IsContainBadWords(nicknameInput.value) || !UIUtils.IsStringAlphanumeric(nicknameInput.value))
		{
			errorText = string.Format(Localization.instance.Get("IDS_CONTAIN_SPECIAL_CHARACTERS"), 6, 12);
		}
		else if(string.IsNullOrEmpty(pwdInput.value))
		{
			errorText = Localization.instance.Get("IDS_LOGIN_NO_PASSWORD");
		}
		else if(string.IsNullOrEmpty(pwdConfirmInput.value))
		{
			errorText = Localization.instance.Get("IDS_LOGIN_NO_PASSWORD");
		}
		else if(!string.IsNullOrEmpty(emailInput.value) && !UIUtils.IsEmailAddress(emailInput.value))
		{
			errorText = Localization.instance.Get("IDS_LOGIN_INVALID_EMAIL");
		}
		else if(pwdInput.value != pwdConfirmInput.value)
		{
			errorText = Localization.instance.Get("IDS_LOGIN_PASSWORDS_NOT_SAME");
		}

		// A null errorText means every check passed; otherwise the message box shows it and the
		// sign-up is not sent.
		if (string.IsNullOrEmpty(errorText))
		{
			return true;
		}
		else
		{
			UIMessageBoxManager.Instance.ShowMessageBox(errorText, null, MB_TYPE.MB_OK, null, true);
			return false;
		}
	}

	public override void OnOpenNode()
	{
		Refresh();
	}

	public override void OnCloseNode()
	{
	}
}

/*
 * Default callbacks that SydanoClient installs into SydanoCore: default server selection, the
 * silent-retry-then-dialog relogin chain, error and logout handling, per-message preprocessing,
 * and reading a login response into SydanoConfigs and PlayerPrefs. Several paths end in
 * ProcessBacktoLogin. That method cleans the core, resets the game managers, drops the saved login
 * token and loads the login scene.
 */
using UnityEngine;

public class SydanoDefaultDelegates
{
	#region SydanoCore Error Default On
	//Error callback for core error
	//such as preprocess failed, server set failed. 
	public static void OnSydanoCoreErrorDefault(int errorCode)
	{
		string msg = CGSErrorCodeManager.GetString(errorCode);
		string btn_cancel = Localization.instance.Get("IDS_BUTTON_CANCEL");
		string btn_yes = Localization.instance.Get("IDS_NATIVE_SERVER_BUTTON_RETRY");

		// Fatal errors offer only OK and always return to login. Other errors offer a retry, where
		// OK arms AutoRelogin and cancel returns to login.
		if (SydanoUtils.IsFatalError(errorCode))
		{
			UIMessageBoxManager.Instance.ShowMessageBox(msg, string.Empty, MB_TYPE.MB_OK,
				delegate(ID_BUTTON bid)
				{
					//will backto login and reset all.
					ProcessBacktoLogin();
				}, true);
		}
		else
		{
			UIMessageBoxManager.Instance.ShowMessageBox(msg, string.Empty, btn_yes, btn_cancel, MB_TYPE.MB_OKCANCEL,
				delegate(ID_BUTTON bid)
				{
					if (bid == ID_BUTTON.ID_OK)
					{
						SydanoClient.Instance().AutoRelogin();
					}
					else
					{
						//will backto login and reset all.
						ProcessBacktoLogin();
					}
				}, true);
		}
	}

	private static void ProcessBacktoLogin()
	{
		// The core is cleaned before any manager reset, and the scene load comes last so every
		// reset finishes first.
		SydanoCore.Instance().CleanCore("ProcessBacktoLogin");

		UIManager.Instance.ResetManager();
		IAPManager.Instance.ResetManager();
		MailManager.Instance.ResetManager();
		FriendManager.Instance.ResetManager();
		GameManager.Instance.ResetManager();
		UILoginRewardManager.Instance.ResetManager();
		UIChatManager.Instance.ResetManager();

		// 这个 Key 中存储的信息不仅限于 BN 会涉及的内容
		PlayerPrefs.DeleteKey(SydanoConfigs.SydaNo_Client_LoginToken);//login token should be deleted.
        PlayerPrefs.Save();

		// This check runs after GameManager.ResetManager above, so it reads whatever mode that
		// reset leaves.
		if (GameManager.Instance.CurPlayerModeStatus == GameManager.PlayerModStatus.PMS_BATTLE)
		{
			LevelManager.Instance.ClearImmediately();
		}
		TutorialManager.Instance.ResetManager();
		LevelManager.Instance.ResetManager();
		PlayerAccountManager.Instance.ResetManager();

		Application.LoadLevel("login");
	}

	/// <summary>
	/// automatically select server when start up
	/// </summary>
	public static void OnAutoSelectServer()
	{
		// Only writes the name; it neither connects nor changes CurServerType.
		SydanoConfigs.ServerName = ServerpostUtil.GetDefaultServerInfo().serverName;
	}
	#endregion

	public static void OnAutoRetryDefault(bool success, string info)
	{
		SydanoLogger.SydanoLogInfo("SydanoDefaultDelegate", "On Auto Retry Finished. Is success : " + success + " Info : " + info);
		// Success does nothing. On failure this does not retry directly; it re-arms the start with
		// OnAutoReloginDefault, so a second failure reaches the dialog instead of looping
		// silently.
		if (success)
		{
		}
		else
		{
			//AutoRelogin can not relogin automatically. It's easy for interrupt speedy, because of disconnented will trigger retry as well.

			SydanoCore.Instance().StartWith = SydanoCore.SydanoStartType.GST_AutoRelogin;
			SydanoCore.Instance().OnSydanoLoginDelegate = OnAutoReloginDefault;
			SydanoCore.Instance().OnSelectServerInputDelegate = OnAutoSelectServer;
		}
	}

	public static void OnAutoReloginDefault(bool success, string info)
	{
		SydanoLogger.SydanoLogInfo("SydanoDefaultDelegate", "On Auto Relogin Finished. Is success : " + success + " Info : " + info);
		// Failure shows a retry dialog. OK calls AutoRelogin, which installs OnAutoRetryDefault
		// again, so the silent-retry-then-dialog cycle repeats until success or cancel.
		if (!success)
		{
			string btn_cancel = Localization.instance.Get("IDS_BUTTON_CANCEL");
			string btn_yes = Localization.instance.Get("IDS_NATIVE_SERVER_BUTTON_RETRY");

			UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_LOGIN_FAILED"),
				string.Empty, btn_yes, btn_cancel, MB_TYPE.MB_OKCANCEL,
			   delegate(ID_BUTTON bid)
			   {
				   if (bid == ID_BUTTON.ID_OK)
				   {
					   SydanoClient.Instance().AutoRelogin();
				   }
				   else
				   {
					   //will backto login and reset all.
					   ProcessBacktoLogin();
				   }
			   }, true);
		}
		else
		{
		}
	}

	public static void OnPreprocessMessageDefault(BnMessage message)
	{
		// Failed messages are traced with their error code before the extra data is read, so
		// tracing happens even when no extra data came back.
		if (!message.IsMessageSuccess())
		{
			PluginManager.Instance.TraceOnEvent(message.ErrorCode.ToString(), "APP", "APP_ERROR", ServerpostUtil.CurrentStackName, true, PluginManagerConst.MissionID);
		}

		System.Collections.Hashtable responseHashTable = message.GetRecvExtraData();
		// With no extra data, the server time sync and the mail, update and guild checks are all
		// skipped.
		if (responseHashTable != null)
		{
			Timer.TrySyncServerTime(responseHashTable);
			MailManager.Instance.CheckNewmailMessage(responseHashTable);
			EWDataManager.Instance.CheckUpdateMessage(responseHashTable);
			GuildManager.Instance.CheckGuild(responseHashTable);
		}
	}

	//CGS-27643 add facebook logout logic 
	public static void OnLogoutDefault()
	{
		// The Facebook logout runs only when the SDK is initialised and logged in. The local reset
		// below runs either way.
		if (FB.IsInitialized && FB.IsLoggedIn)
		{
			SydanoLogger.SydanoLogInfo("OnLogoutDefault", "logout facebook");
			FB.Logout();
		}

		ProcessBacktoLogin();
	}

	private static void ParseLoggedInServers(string info)
	{
		System.Collections.Hashtable hashTable = SydanoJson.jsonDecode(info) as System.Collections.Hashtable;

		// The list is cleared first, so a response without a server-name key, or one that fails to
		// decode, leaves it empty.
		ServerpostUtil.LoggedInServers.Clear();

		if (hashTable != null
			&& hashTable.ContainsKey(SydanoConfigs.SydaNo_ClientResponse_ServerName))
		{
			// The server-name value is itself JSON text, decoded a second time into a list. Each
			// element is stored by its ToString.
			System.Collections.ArrayList snl = SydanoJson.jsonDecode(hashTable[SydanoConfigs.SydaNo_ClientResponse_ServerName].ToString()) as System.Collections.ArrayList;
			if (snl != null)
			{
				foreach (object i in snl)
				{
					ServerpostUtil.LoggedInServers.Add(i.ToString());
				}
			}
		}
	}

	public static void OnProcessAccountLoginInfoDefault(string info)
	{
		ParseLoggedInServers(info);

		// The same info string is decoded again after ParseLoggedInServers. The casts below expect
		// the named keys to hold strings.
		System.Collections.Hashtable jsonData = SydanoJson.jsonDecode(info) as System.Collections.Hashtable;
		string login_token = (string)jsonData[SydanoConfigs.SydaNo_ClientResponse_Token];
		PlayerPrefs.SetString(SydanoConfigs.SydaNo_Client_LoginToken, login_token);
        PlayerPrefs.Save();

		SydanoConfigs.SessionId = (string)jsonData[SydanoConfigs.SydaNo_ClientResponse_SessionId];
		SydanoConfigs.PlayerId = (string)jsonData[SydanoConfigs.SydaNo_ClientResponse_PlayerId];
		SydanoConfigs.LastType = (string)jsonData[SydanoConfigs.SydaNo_ClientResponse_LastType];

		if (string.IsNullOrEmpty(SydanoUtils.GetEdgeServerAddress()) || SydanoUtils.GetEdgeServerPort() == 0)
		{
			//if current last login address is not 0. Then use current one.
			//Edge ip may change. so different last login address need to reselect it!
			SydanoUtils.SetEdgeServerAddress((string)jsonData[SydanoConfigs.SydaNo_ClientResponse_Address]);
			// The port goes through ToString before int.Parse, so the JSON can give it as either a
			// number or a string.
			SydanoUtils.SetEdgeServerPort(int.Parse(jsonData[SydanoConfigs.SydaNo_ClientResponse_Port].ToString()));
		}
	}
}

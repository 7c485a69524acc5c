using System.Collections;
using UnityEngine;

/// <summary>
/// Server addresses for the selected SydanoConfigs.ServerType, the login requests' form fields,
/// the reading of login replies, and the header that every edge message carries.
/// </summary>
public class SydanoUtils
{
	/// <summary>
	/// Login host of the current server type with its port, e.g. "http://host:8080"; a port of 0 is
	/// left out.
	/// </summary>
	public static string LoginServerAddress
	{
		get
		{
			string host;
			int port;
			switch (SydanoConfigs.CurServerType)
			{
			case SydanoConfigs.ServerType.DataDev: host = SydanoConfigs.SydaNoLoginHostDataDev; port = SydanoConfigs.SydaNoLoginPortDataDev; break;
			case SydanoConfigs.ServerType.LocalDev: host = SydanoConfigs.SydaNoLoginHostLocalDev; port = SydanoConfigs.SydaNoLoginPortLocalDev; break;
			case SydanoConfigs.ServerType.LocalQA1: host = SydanoConfigs.SydaNoLoginHostLocalQa1; port = SydanoConfigs.SydaNoLoginPortLocalQa1; break;
			case SydanoConfigs.ServerType.LocalQA2: host = SydanoConfigs.SydaNoLoginHostLocalQa2; port = SydanoConfigs.SydaNoLoginPortLocalQa2; break;
			case SydanoConfigs.ServerType.StageCN: host = SydanoConfigs.SydaNoLoginHostStageCN; port = SydanoConfigs.SydaNoLoginPortStageCN; break;
			case SydanoConfigs.ServerType.StageUS: host = SydanoConfigs.SydaNoLoginHostStageUS; port = SydanoConfigs.SydaNoLoginPortStageUS; break;
			case SydanoConfigs.ServerType.Submission: host = SydanoConfigs.SydaNoLoginHostSubmission; port = SydanoConfigs.SydaNoLoginPortSubmission; break;
			default: host = SydanoConfigs.SydaNoLoginHostDefault; port = SydanoConfigs.SydaNoLoginPortDefault; break;
			}
			if (string.IsNullOrEmpty(host) || port == 0)
			{
				return host;
			}
			return host + ":" + port;
		}
	}

	public static string GetEdgeServerAddress()
	{
		switch (SydanoConfigs.CurServerType)
		{
		case SydanoConfigs.ServerType.DataDev: return SydanoConfigs.SydaNoEdgeHostDataDev;
		case SydanoConfigs.ServerType.LocalDev: return SydanoConfigs.SydaNoEdgeHostLocalDev;
		case SydanoConfigs.ServerType.LocalQA1: return SydanoConfigs.SydaNoEdgeHostLocalQa1;
		case SydanoConfigs.ServerType.LocalQA2: return SydanoConfigs.SydaNoEdgeHostLocalQa2;
		case SydanoConfigs.ServerType.StageCN: return SydanoConfigs.SydaNoEdgeHostStageCN;
		case SydanoConfigs.ServerType.StageUS: return SydanoConfigs.SydaNoEdgeHostStageUS;
		case SydanoConfigs.ServerType.Submission: return SydanoConfigs.SydaNoEdgeHostSubmission;
		default: return SydanoConfigs.SydaNoEdgeHostDefault;
		}
	}

	public static int GetEdgeServerPort()
	{
		switch (SydanoConfigs.CurServerType)
		{
		case SydanoConfigs.ServerType.DataDev: return SydanoConfigs.SydaNoEdgePortDataDev;
		case SydanoConfigs.ServerType.LocalDev: return SydanoConfigs.SydaNoEdgePortLocalDev;
		case SydanoConfigs.ServerType.LocalQA1: return SydanoConfigs.SydaNoEdgePortLocalQa1;
		case SydanoConfigs.ServerType.LocalQA2: return SydanoConfigs.SydaNoEdgePortLocalQa2;
		case SydanoConfigs.ServerType.StageCN: return SydanoConfigs.SydaNoEdgePortStageCN;
		case SydanoConfigs.ServerType.StageUS: return SydanoConfigs.SydaNoEdgePortStageUS;
		case SydanoConfigs.ServerType.Submission: return SydanoConfigs.SydaNoEdgePortSubmission;
		default: return SydanoConfigs.SydaNoEdgePortDefault;
		}
	}

	/// <summary>
	/// Stores the edge host for the current server type (taken from the login reply when unset).
	/// </summary>
	public static void SetEdgeServerAddress(string address)
	{
		switch (SydanoConfigs.CurServerType)
		{
		case SydanoConfigs.ServerType.DataDev: SydanoConfigs.SydaNoEdgeHostDataDev = address; break;
		case SydanoConfigs.ServerType.LocalDev: SydanoConfigs.SydaNoEdgeHostLocalDev = address; break;
		case SydanoConfigs.ServerType.LocalQA1: SydanoConfigs.SydaNoEdgeHostLocalQa1 = address; break;
		case SydanoConfigs.ServerType.LocalQA2: SydanoConfigs.SydaNoEdgeHostLocalQa2 = address; break;
		case SydanoConfigs.ServerType.StageCN: SydanoConfigs.SydaNoEdgeHostStageCN = address; break;
		case SydanoConfigs.ServerType.StageUS: SydanoConfigs.SydaNoEdgeHostStageUS = address; break;
		case SydanoConfigs.ServerType.Submission: SydanoConfigs.SydaNoEdgeHostSubmission = address; break;
		default: SydanoConfigs.SydaNoEdgeHostDefault = address; break;
		}
	}

	public static void SetEdgeServerPort(int port)
	{
		switch (SydanoConfigs.CurServerType)
		{
		case SydanoConfigs.ServerType.DataDev: SydanoConfigs.SydaNoEdgePortDataDev = port; break;
		case SydanoConfigs.ServerType.LocalDev: SydanoConfigs.SydaNoEdgePortLocalDev = port; break;
		case SydanoConfigs.ServerType.LocalQA1: SydanoConfigs.SydaNoEdgePortLocalQa1 = port; break;
		case SydanoConfigs.ServerType.LocalQA2: SydanoConfigs.SydaNoEdgePortLocalQa2 = port; break;
		case SydanoConfigs.ServerType.StageCN: SydanoConfigs.SydaNoEdgePortStageCN = port; break;
		case SydanoConfigs.ServerType.StageUS: SydanoConfigs.SydaNoEdgePortStageUS = port; break;
		case SydanoConfigs.ServerType.Submission: SydanoConfigs.SydaNoEdgePortSubmission = port; break;
		default: SydanoConfigs.SydaNoEdgePortDefault = port; break;
		}
	}

	public static string GetChatServerAddress()
	{
		switch (SydanoConfigs.CurServerType)
		{
		case SydanoConfigs.ServerType.DataDev: return SydanoChatConfigs.SydaNoChatHostDataDev;
		case SydanoConfigs.ServerType.LocalDev: return SydanoChatConfigs.SydaNoChatHostLocalDev;
		case SydanoConfigs.ServerType.LocalQA1: return SydanoChatConfigs.SydaNoChatHostLocalQa1;
		case SydanoConfigs.ServerType.LocalQA2: return SydanoChatConfigs.SydaNoChatHostLocalQa2;
		case SydanoConfigs.ServerType.StageCN: return SydanoChatConfigs.SydaNoChatHostStageCN;
		case SydanoConfigs.ServerType.StageUS: return SydanoChatConfigs.SydaNoChatHostStageUS;
		case SydanoConfigs.ServerType.Submission: return SydanoChatConfigs.SydaNoChatHostSubmission;
		default: return SydanoChatConfigs.SydaNoChatHostDefault;
		}
	}

	public static int GetChatServerPort()
	{
		switch (SydanoConfigs.CurServerType)
		{
		case SydanoConfigs.ServerType.DataDev: return SydanoChatConfigs.SydaNoChatPortDataDev;
		case SydanoConfigs.ServerType.LocalDev: return SydanoChatConfigs.SydaNoChatPortLocalDev;
		case SydanoConfigs.ServerType.LocalQA1: return SydanoChatConfigs.SydaNoChatPortLocalQa1;
		case SydanoConfigs.ServerType.LocalQA2: return SydanoChatConfigs.SydaNoChatPortLocalQa2;
		case SydanoConfigs.ServerType.StageCN: return SydanoChatConfigs.SydaNoChatPortStageCN;
		case SydanoConfigs.ServerType.StageUS: return SydanoChatConfigs.SydaNoChatPortStageUS;
		case SydanoConfigs.ServerType.Submission: return SydanoChatConfigs.SydaNoChatPortSubmission;
		default: return SydanoChatConfigs.SydaNoChatPortDefault;
		}
	}

	/// <summary>
	/// A login token stored by an earlier login allows logging in without asking.
	/// </summary>
	public static bool CanAutoLogin()
	{
		return !string.IsNullOrEmpty(PlayerPrefs.GetString(SydanoConfigs.SydaNo_Client_LoginToken));
	}

	public static Hashtable GenerateLoginParam(string loginId, string type, string accessToken)
	{
		Hashtable param = new Hashtable();
		param[SydanoConfigs.SydaNo_Client_Param_DeviceId] = SystemInfo.deviceUniqueIdentifier;
		param[SydanoConfigs.SydaNo_Client_Param_LoginId] = loginId ?? string.Empty;
		param[SydanoConfigs.SydaNo_Client_Param_Type] = type ?? string.Empty;
		param[SydanoConfigs.SydaNo_Client_Param_AccessToken] = accessToken ?? string.Empty;
		return param;
	}

	/// <summary>
	/// Form values must be text, so the account info table travels JSON-encoded.
	/// </summary>
	public static Hashtable GenerateRegisterParam(string loginId, string type, string accessToken, Hashtable accountInfo = null)
	{
		Hashtable param = GenerateLoginParam(loginId, type, accessToken);
		if (accountInfo != null)
		{
			param[SydanoConfigs.SydaNo_Client_Param_AccountInfo] = SydanoJson.jsonEncode(accountInfo);
		}
		return param;
	}

	/// <summary>
	/// Binds the new login to the logged-in session; source is the account info (e.g. the email).
	/// </summary>
	public static Hashtable GenerateBindParam(string loginId, string type, string accessToken, string sessionId, Hashtable source)
	{
		Hashtable param = GenerateRegisterParam(loginId, type, accessToken, source);
		param[SydanoConfigs.SydaNo_Client_Param_SessionId] = sessionId ?? string.Empty;
		return param;
	}

	public static Hashtable GenerateAutoLoginParam()
	{
		Hashtable param = new Hashtable();
		param[SydanoConfigs.SydaNo_Client_Param_DeviceId] = SystemInfo.deviceUniqueIdentifier;
		param[SydanoConfigs.SydaNo_Client_Param_LoginToken] = PlayerPrefs.GetString(SydanoConfigs.SydaNo_Client_LoginToken);
		return param;
	}

	/// <summary>
	/// A finished login request: on success info is the reply body; on failure it is the error
	/// code as text, the HTTP status the login server answered with, or 607 when no server answered.
	/// </summary>
	public static bool GetHttpResp(WWW request, out string info)
	{
		if (string.IsNullOrEmpty(request.error))
		{
			info = request.text;
			return true;
		}

		// The error text starts with the status, e.g. "440 Unknown".
		string error = request.error.Trim();
		int length = 0;
		while (length < error.Length && char.IsDigit(error[length]))
		{
			length++;
		}
		int code;
		if (length == 0 || !int.TryParse(error.Substring(0, length), out code))
		{
			code = SydanoErrorCode.INTERNAL_LOGIN_CONNECTING_FAILED;
		}
		info = code.ToString();
		return false;
	}

	/// <summary>
	/// The "return_data" table of a reply payload, or null.
	/// </summary>
	public static Hashtable GetReturnData(string payload)
	{
		Hashtable table = SydanoJson.jsonDecode(payload) as Hashtable;
		if (table != null && table.ContainsKey("return_data"))
		{
			return table["return_data"] as Hashtable;
		}
		return null;
	}

	/// <summary>
	/// Only the core's fatal code ends the session without a retry.
	/// </summary>
	public static bool IsFatalError(int errorCode)
	{
		return errorCode == SydanoErrorCode.GENERAL_SYDANO_FATAL_ERROR;
	}

	/// <summary>
	/// Adds the header fields the edge server reads (session, device, server, role, data mod and
	/// passthrough) to a JSON object payload; an empty payload becomes a header-only object.
	/// </summary>
	public static string VerifyMessageHeader(string payload, string passthrough)
	{
		Hashtable table = SydanoJson.jsonDecode(payload) as Hashtable;
		if (table == null)
		{
			// A payload that is not a JSON object goes out as it is.
			if (!string.IsNullOrEmpty(payload))
			{
				return payload;
			}
			table = new Hashtable();
		}
		table[SydanoConfigs.SydaNo_Client_MessageHeader_SessionId] = SydanoConfigs.SessionId ?? string.Empty;
		table[SydanoConfigs.SydaNo_Client_MessageHeader_DeviceId] = SystemInfo.deviceUniqueIdentifier;
		table[SydanoConfigs.SydaNo_Client_MessageHeader_ServerName] = SydanoConfigs.ServerName ?? string.Empty;
		// The role is known only once the account is loaded.
		if (PlayerAccountManager.Instance != null && PlayerAccountManager.Instance.accountInfo != null)
		{
			table[SydanoConfigs.SydaNo_Client_MessageHeader_RoleId] = SydanoConfigs.RoleId;
		}
		table[SydanoConfigs.SydaNo_Client_MessageHeader_ModMD5] = DataModUtil.ModMD5 ?? string.Empty;
		table[SydanoConfigs.SydaNo_Client_MessageHeader_Passthrough] = passthrough;
		return SydanoJson.jsonEncode(table);
	}
}

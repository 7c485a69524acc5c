/*
 * Models one request sent through SydanoCore. The constructor tags the payload with a fresh
 * passthrough and fixes an absolute deadline, and StartReqeust registers the message with the
 * core. A message completes through a response, a timeout check or a direct CompleteRequest call,
 * and only the first of these takes effect because completion is ignored once the state is
 * BMS_DONE. A per-message lock serialises registration, the timeout check and response handling.
 * OnResend rewinds the message to BMS_NOT_SEND and spends one unit of the resend budget, and
 * received JSON is parsed only while the error code is Success.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Bn message.
/// 
/// other class can use the class like this
/// 1. use factory method to construct a new message
/// 2. call StartRequest, and the message will be sent at next update
/// 3. call CompleteRequest when you think it's finished, or just let is complete by wait it response
/// 4. retrive result by call IsRequestCompleted, if true, check IsMessageSuccess, if response is success, call GetRecvxxx function
/// </summary>
public class BnMessage {


    public enum BnMessageLevel
    {
        BML_Internal,
        BML_User,
        BML_ByType,
    }

    public enum BnMessageState
	{
		BMS_NOT_SEND,
		BMS_SENDING,
		BMS_DONE,
	}

	public enum BnMessageType
	{
		NONE,
		BNRE,		//BatteryNet_Request
		BNRP,		//BatteryNet_Response
		SSRE,		//Short_Session_Request
		SSRP,		//Short_Session_Response
		HBRE,		//Heartbeat_Request
		HBRP,		//Heartbeat_Response
        ACCOUNT,
	}

    /// <summary>
    /// The constructor always overwrites this default, using either the given level or the level
    /// derived from the type.
    /// </summary>
    private BnMessageLevel _messageLevel = BnMessageLevel.BML_User;
	private BnMessageType _messageType;
	private int _errorCode;
    private bool _needBlocking;

	private string _passthrough;
	private string _sendPayload = string.Empty;
	private string _recvPayload = string.Empty;

	private BnMessageState _currentState;
	private int _resendTime;

	#region renter message list
	/// <summary>
	/// Static, so every message shares this one dictionary keyed by passthrough.
	/// </summary>
	private static Dictionary<string, BnMessage> sentMessageDict = new Dictionary<string, BnMessage>();
	#endregion

	private object _mutex;
	/// <summary>
	/// An absolute wall-clock deadline rather than a duration, so CheckTimeOut only has to compare
	/// it with DateTime.Now.
	/// </summary>
	private DateTime _timeout;

	//providing a call back for the caller
	private SydanoDelegateType.void_delegate_BnMessage _onResponseDelegate = null;
	public SydanoDelegateType.void_delegate_BnMessage OnResponseDelegate
	{
		get{
			return _onResponseDelegate;
		}
	}

    public BnMessageType Type
    {
        get
        {
            return _messageType;
        }
    }

    public BnMessageLevel Level
    {
        get
        {
            return _messageLevel;
        }
    }
		

    public int ErrorCode {
        get {
            return _errorCode;
        }
    }

    public bool NeedBlocking {
        get {
            return _needBlocking;
        }
        set {
            _needBlocking = value;
        }
    }

	public string Passthrough
	{
		get{
			return _passthrough;
		}
	}

	public string SendPayload {
		get {
			return _sendPayload;
		}
		set {
			this._sendPayload = value;
		}
	}

    public string RecvPayload {
		get {
			return _recvPayload;
		}
		set {
			this._recvPayload = value;
		}
	}

	public BnMessageState CurrentState
	{
		get
		{
			return _currentState;
		}
	}

	public int ResendTime
	{
		get
		{
			return _resendTime;
		}
	}

	/// <summary>
	/// Joins the hyphen-separated groups of a new GUID, turning the 8-4-4-4-12 form into one
	/// 32-character hex string that serves as the message's unique key.
	/// </summary>
	private string GetNewPassthrough()
	{
		string passthrough = string.Empty;
		string[] allGuids = Guid.NewGuid().ToString().Split(new char[]{'-'});
		foreach (string tempGuid in allGuids)
		{
			passthrough += tempGuid;
		}
		return passthrough;
	}

    //use the factory function to create a bn message
    public BnMessage(string payload, BnMessageType type, SydanoDelegateType.void_delegate_BnMessage deleg = null, bool needBlocking = false, int resendTime = 0, int timeout = 5, BnMessageLevel level = BnMessageLevel.BML_ByType)
	{
		_passthrough = GetNewPassthrough();
        _needBlocking = needBlocking;
		// The clock starts at construction, not at StartReqeust, so a message left unstarted still
		// uses up its 5-second default.
		_timeout = DateTime.Now.AddSeconds (timeout);
		_onResponseDelegate = deleg;
        // With BML_ByType the level comes from the message type: for example HBRE resolves to
        // BML_Internal and BNRE to BML_User.
        _messageLevel = (level == BnMessageLevel.BML_ByType) ? GetMessageLevelByType(type) : level;
		_messageType = type;
		// This must run after the passthrough is generated, because the header built here embeds
		// it.
		_sendPayload = SydanoUtils.VerifyMessageHeader(payload, _passthrough);
        _resendTime = resendTime;
        _mutex = new object ();
	}

	public void StartReqeust()
	{
        lock (_mutex) {
            SydanoLogger.SydanoLogInfo("BnMessage", "Start request " + GetBnMessageLogInfo());
            SydanoCore.Instance().RegisterForMessage(this);
        }
    }

	public void OnResend()
	{
        // Decrements the budget and then clamps it at zero: 2 becomes 1, and 0 becomes -1 and is
        // clamped back to 0.
        _resendTime = Math.Max(_resendTime -= 1, 0);
        _currentState = BnMessageState.BMS_NOT_SEND;
        _errorCode = 0;
        _recvPayload = string.Empty;
        // A resent message always gets a fixed 5-second deadline, whatever timeout the constructor
        // was given.
        _timeout = DateTime.Now.AddSeconds(5);
	}

    public void CompleteRequest(int errorCode = (int) SydanoStateBase.BatteryNetError.Success)
	{
		// Once a message is done, later outcomes such as a late response or a timeout leave its
		// error code and state unchanged.
		if (_currentState != BnMessageState.BMS_DONE) {
			_errorCode = errorCode;
			_currentState = BnMessageState.BMS_DONE;
            SydanoLogger.SydanoLogInfo("BnMessage", "Completed request "  + GetBnMessageLogInfo(), _errorCode);
        }
	}

	public bool IsRequestCompleted()
	{
		return _currentState == BnMessageState.BMS_DONE;
	}

	public bool IsMessageSuccess()
	{
        // This checks only the error code, so before completion it reports on the default or reset
        // value.
        return _errorCode == (int)SydanoStateBase.BatteryNetError.Success;
	}

	public Hashtable GetRecvPayloadHash()
	{
		if (IsMessageSuccess ()) {
			// The as cast yields null when the decoded JSON is not an object.
			return SydanoJson.jsonDecode (this.RecvPayload) as Hashtable;
		}
		return null;
	}

    public Hashtable GetRecvReturnData()
    {
        Hashtable retHash = GetRecvPayloadHash();
        if (retHash != null && retHash.ContainsKey("return_data")) {
            return retHash["return_data"] as Hashtable;
        }
        return null;
    }

    public Hashtable GetRecvExtraData()
    {
        Hashtable retHash = GetRecvPayloadHash();
        if (retHash != null && retHash.ContainsKey("extra_data")) {
            return retHash["extra_data"] as Hashtable;
        }
        return null;
    }


    public bool CheckTimeOut()
	{
		lock (_mutex) {
			// Completes with RequestTimeOut only if nothing has completed the message first; the
			// method returns true whether or not it timed out.
			if(!IsRequestCompleted() && DateTime.Now >= this._timeout)
			{
				CompleteRequest((int)SydanoStateBase.BatteryNetError.RequestTimeOut);
			}
        }

        return true;
	}

	public void OnMessageResponse(int errorCode)
	{
		lock (_mutex) {
			// Returns early so that a response arriving after a timeout neither logs nor replaces
			// the timeout error code.
			if(IsRequestCompleted())
			{
				return;
			}
			SydanoLogger.SydanoLogInfo("BnMessage", "Response Message "  + GetBnMessageLogInfo());
			CompleteRequest(errorCode);
		}
	}

	private bool CheckMessagePassthrough(string passthrough)
	{
		return sentMessageDict.ContainsKey (passthrough);
	}


	public string GetBnMessageLogInfo()
	{
		return "passthrough: " + Passthrough + " level: " + this.Level.ToString () + " type: " + Type.ToString () + " send Payload: " + SendPayload + " recv Payload: " + RecvPayload + " Message Will Timeout at " + _timeout.ToLongTimeString();
	}

    private BnMessageLevel GetMessageLevelByType(BnMessageType type)
    {
        // Only session and heartbeat requests count as internal; all other types, including the
        // responses and ACCOUNT, are user-level.
        switch (type)
        {
            case BnMessageType.SSRE:
            case BnMessageType.HBRE:
                return BnMessageLevel.BML_Internal;
            default:
                return BnMessageLevel.BML_User;
        }
    }
}

/*
 * A single shared instance drives a table of login and connection states, queues outgoing
 * requests, and exchanges length-prefixed binary frames over an SslStream. InitSydanoCore must be
 * called first, then Update once per tick; the first Update only enters the init state. Each later
 * Update dispatches completed and timed-out requests, sends heartbeats, lets the current state
 * change or update, and flushes the send queues. Public calls such as Logout and Bind, and every
 * I/O failure, only set _externalErrorCode, which the next Update hands to the current state. A
 * background thread writes queued frames and read callbacks complete requests off the Update
 * thread, sharing the send buffers under _sendLock.
 */
using System.Collections;
using System;
using System.IO;
using System.Text;
using System.Net.Sockets;
using System.Net.Security;
using System.Collections.Generic;
using System.Threading;

public class SydanoCore
{
	/// <summary>
	/// Every value except GS_None has a state object registered in the constructor, so GS_None is
	/// the only state GetStateInstance cannot resolve.
	/// </summary>
	public enum SydanoStates
	{
		GS_None,
		GS_Init,
		GS_LoginGuest,
		GS_RegisterGuest,
		GS_LoginSNSFacebook,
		GS_RegisterSNSFacebook, 
		GS_LoginEmail,
		GS_RegisterEmail,
		GS_AutoLogin,
		GS_Connecting,
		GS_SelectServer,
		GS_Connected,
		GS_AutoRelogin,
		GS_BindEmail,
		GS_BindFacebook,
		GS_Error
	};

	public enum SydanoStartType
	{
		GST_None,
		GST_AutoLogin,
		GST_AutoRelogin,
		GST_Guest,
		GST_SNS_Facebook,
		GST_Email_Login,
		GST_Email_Register
	};

	public enum SydanoBindType
	{
		GBT_None,
		GBT_Email,
		GBT_SNS_Facebook	
	};

	public enum AuthType
	{
		AT_AutoLogin,
		AT_Relogin,
		AT_Login,
		AT_Register,
		AT_Bind
	};

	/// <summary>
	/// OpenBlock is called before a user message with NeedBlocking is sent. CloseBlock is called
	/// once for every completed message UpdateSentMessage dispatches, whether or not that message
	/// opened a block.
	/// </summary>
	private SydanoDelegateType.void_delegate_void _openBlock;
	private SydanoDelegateType.void_delegate_void _closeBlock;
	private bool _isInited = false;
	/// <summary>
	/// Guards both send buffer lists and the closing of the stream, which are shared between the
	/// Update thread (DoSendMessage, CleanConnection) and the send thread.
	/// </summary>
	private object _sendLock = new Object();
	private EventWaitHandle _exitEvent = new EventWaitHandle(false, EventResetMode.AutoReset);
	/// <summary>
	/// Set after each frame is queued to wake the send thread. Because it auto-resets, several sets
	/// before the thread wakes collapse into one, which is enough since the thread takes the whole
	/// pending list at once.
	/// </summary>
	private EventWaitHandle _messageWaiting = new EventWaitHandle(false, EventResetMode.AutoReset);

	/// <summary>
	/// Double buffer: DoSendMessage appends to the pending list, and the send thread swaps the
	/// lists so it writes one batch while new frames collect in the other.
	/// </summary>
	private List<ArraySegment<byte>> _activeSendBuffers = new List<ArraySegment<byte>>();
	private List<ArraySegment<byte>> _pendingSendBuffers = new List<ArraySegment<byte>>();

	/// <summary>
	/// Zero means nothing to report. A nonzero value is consumed and reset to zero by the next
	/// Update; if it is set twice before then, the later value wins.
	/// </summary>
	private int _externalErrorCode = 0;
	/// <summary>
	/// Received frames are a 4-byte payload length, then a body of 4-byte type, 4-byte compress
	/// flag, 32-byte passthrough, 4-byte status code and the payload. The body therefore has 44
	/// bytes plus the payload length, e.g. 144 bytes for a 100-byte payload.
	/// </summary>
	private const int HeaderBufferSize = 4;
	private const int MessageTypeSize = 4;
	private const int CompressFlagSize = 4;
	private const int PassthroughSize = 32;
	private const int StatusCodeSize = 4;
		
	private byte[] headerBuffer = new byte[HeaderBufferSize];	
	private int headerBufferOffset = 0;

	/// <summary>
	/// recvBuffer grows by doubling and shrinks by halving but never below this size;
	/// ReadBodyCallback also drops it back to this size after a very large message.
	/// </summary>
	private const int MinBufferSize = 1024;
	private byte[] recvBuffer = new byte[1024];
	private int recvBufferOffset = 0;
	private int recvBufferExpectedSize = 0;
	/// <summary>
	/// Payload length from the current header. ReadBodyCallback uses it as the limit for the
	/// compressed size check and as the uncompressed read length.
	/// </summary>
	private int recvJSONSize = 0;
	
	/// <summary>
	/// The user queue sends at most one message per Update and only when the state allows it. The
	/// internal queue is drained fully each Update. The sent list holds messages waiting for a
	/// reply, matched by Passthrough.
	/// </summary>
	private List<BnMessage> _sendingUserMessageBuffer    = new List<BnMessage>();
	private List<BnMessage> _sendingInternalMessageBuffer = new List<BnMessage>();
	private List<BnMessage> _sentMessageBuff = new List<BnMessage>();

	private SydanoStateBase _curStateInstance = null;
	private Hashtable _nextStateParam;

	private Hashtable _stateDict = new Hashtable();

	private TcpClient _socket;
	private SslStream _sslStream;
	private Thread _sendThread;
	private bool _canSendNextHeartbeat = false;
	private DateTime _nextHeartbeatSendTime = DateTime.MinValue;

	private SydanoStates _curState		 		   = SydanoStates.GS_None;
	private SydanoStartType _startWith 			   = SydanoStartType.GST_None;
	
	private SydanoDelegateType.void_delegate_int 		 _onSydanoCoreErrorDelegate = null;
	private SydanoDelegateType.void_delegate_string 		 _onProcessAccountLoginInfo = null;
	private SydanoDelegateType.void_delegate_bool_string	 _onSydanoLoginDelegate;
	private SydanoDelegateType.void_delegate_void		 _onLogoutDelegate;
	private SydanoDelegateType.void_delegate_void         _onSelectServerInputDelegate;
	private SydanoDelegateType.void_delegate_BnMessage	 _onPreprocessMessage;

	private static SydanoCore _instance = null;

	/// <summary>
	/// Holds a copy of the sent list while it is walked, so response callbacks can register or
	/// unregister messages without disturbing the loop.
	/// </summary>
	private List<BnMessage> _updateBuff = new List<BnMessage>();

	/// <summary>
	/// One object per state is created here and reused on every re-entry, so a state object keeps
	/// its fields between visits.
	/// </summary>
	private SydanoCore()
	{
		_stateDict[SydanoStates.GS_Init] = new SydanoStateInit ();
		_stateDict[SydanoStates.GS_Error] = new SydanoStateError ();
		_stateDict[SydanoStates.GS_LoginGuest] = new SydanoStateLoginGuest ();
		_stateDict[SydanoStates.GS_RegisterGuest] = new SydanoStateRegisterGuest ();
		_stateDict[SydanoStates.GS_LoginSNSFacebook] = new SydanoStateLoginFacebook ();
		_stateDict[SydanoStates.GS_RegisterSNSFacebook] = new SydanoStateRegisterFacebook ();
		_stateDict[SydanoStates.GS_LoginEmail] = new SydanoStateLoginEmail ();
		_stateDict[SydanoStates.GS_RegisterEmail] = new SydanoStateRegisterEmail ();
		_stateDict[SydanoStates.GS_AutoLogin] = new SydanoStateAutoLogin ();
		_stateDict[SydanoStates.GS_Connecting] = new SydanoStateConnecting ();
		_stateDict[SydanoStates.GS_SelectServer] = new SydanoStateSelectServer ();
		_stateDict[SydanoStates.GS_Connected] = new SydanoStateConnected ();
		_stateDict[SydanoStates.GS_AutoRelogin] = new SydanoStateAutoRelogin ();
		_stateDict[SydanoStates.GS_BindEmail] = new SydanoStateBindEmail ();
		_stateDict[SydanoStates.GS_BindFacebook] = new SydanoStateBindFacebook ();
	}
	
	public SydanoDelegateType.void_delegate_void OpenBlock
	{
		get
		{
			return _openBlock;
		}
		set
		{
			_openBlock = value;
		}
	}
	
	public SydanoDelegateType.void_delegate_void CloseBlock
	{
		get
		{
			return _closeBlock;
		}
		set
		{
			_closeBlock = value;
		}
	}
	

	public SydanoStates CurState
	{
		get
		{
			return _curState;
		}
	}

	public SydanoStartType StartWith
	{
		get
		{
			return _startWith;
		}
		set
		{
			_startWith = value;
		}
	}

	public SydanoDelegateType.void_delegate_int OnSydanoCoreErrorDelegate
	{
		get
		{
			return _onSydanoCoreErrorDelegate;
		}
	}

	public SydanoDelegateType.void_delegate_string OnProcessAccountLoginInfo
	{
		get
		{
			return _onProcessAccountLoginInfo;
		}
	}

	public SydanoDelegateType.void_delegate_bool_string OnSydanoLoginDelegate
	{
		get
		{
			return _onSydanoLoginDelegate;
		}
		set
		{
			_onSydanoLoginDelegate = value;
		}
	}

	public SydanoDelegateType.void_delegate_void OnLogoutDelegate
	{
		get
		{
			return _onLogoutDelegate;
		}
	}

	public SydanoDelegateType.void_delegate_void OnSelectServerInputDelegate
	{
		get
		{
			return _onSelectServerInputDelegate;
		}
		set
		{
			_onSelectServerInputDelegate = value;
		}
	}

	public SydanoDelegateType.void_delegate_BnMessage OnPreprocessMessage
	{
		get
		{
			return _onPreprocessMessage;
		}
		set
		{
			_onPreprocessMessage = value;
		}
	}

	public Thread SendThread
	{
		get
		{
			return _sendThread;
		}
		set
		{
			_sendThread = value;
		}
	}

	public TcpClient Socket
	{
		get
		{
			return _socket;
		}
		set
		{
			_socket = value;
		}
	}

	public SslStream Stream
	{
		get
		{
			return _sslStream;
		}
		set
		{
			_sslStream = value;
		}
	}

	public EventWaitHandle MessageWaiting
	{
		get
		{
			return _messageWaiting;
		}
	}

	/// <summary>
	/// The instance is created on the first call and shared by every later call.
	/// </summary>
	public static SydanoCore Instance()
	{
		if (_instance == null)
		{
			_instance = new SydanoCore();
		}
		return _instance;
	}

	/// <summary>
	/// Only the first call has an effect; later calls ignore their argument. The login and
	/// server-selection delegates are not set here and stay null until assigned. Until this runs,
	/// Update returns at once.
	/// </summary>
	public void InitSydanoCore(SydanoDelegateType.void_delegate_int OnSydanoCoreError = null)
	{
		if (!_isInited)
		{
			_isInited = true;
			_onSydanoCoreErrorDelegate = OnSydanoCoreError == null?SydanoDefaultDelegates.OnSydanoCoreErrorDefault:OnSydanoCoreError;
			_onProcessAccountLoginInfo = SydanoDefaultDelegates.OnProcessAccountLoginInfoDefault;
			_onPreprocessMessage = SydanoDefaultDelegates.OnPreprocessMessageDefault;
			_onLogoutDelegate = SydanoDefaultDelegates.OnLogoutDefault;
		}
	}
	
	/// <summary>
	/// This and Relogin, Bind and Logout only record a code. The switch happens on the next Update,
	/// when the current state's OnExitWithExternalError chooses whether to leave and for which
	/// state.
	/// </summary>
	public void ReselectServer()
	{
		_externalErrorCode = 624;
	}

	public void Relogin(bool reset = false)
	{
		_externalErrorCode = 620;
	}

	public void Bind(SydanoBindType type)
	{
		// GBT_None matches no case and leaves any earlier code unchanged.
		switch (type)
		{
		case SydanoBindType.GBT_Email:
			_externalErrorCode = 622;
			break;
		case SydanoBindType.GBT_SNS_Facebook:
			_externalErrorCode = 623;
			break;
		}
	}
	
	public void Logout()
	{
		_externalErrorCode = 621;
	}

	/// <summary>
	/// Responses are dispatched before the state step, so a state sees callbacks that already ran
	/// this tick. The queues are flushed after it, so messages a state queues in this tick go out
	/// in the same tick.
	/// </summary>
	public void Update()
	{
		if(!_isInited)
		{
			return;
		}
			
		if (_curStateInstance == null)
		{
			_curStateInstance = GetStateInstance(SydanoStates.GS_Init);
			_curStateInstance.OnEnter();
			return;
		}
		
		UpdateSentMessage();
		UpdateHeartbeat();

		SydanoHttplib.Update();

		// An external code takes priority over a normal transition. If the state declines, it
		// stays current, but the code is still cleared. On this path OnExit is not called for the
		// old state; only OnExitWithExternalError runs.
		if (_externalErrorCode != 0)
		{
			SydanoStates newState = SydanoStates.GS_None;
			if (_curStateInstance.OnExitWithExternalError(_externalErrorCode, out newState))
			{
				_curState = newState;
				_curStateInstance = GetStateInstance(newState);
				_curStateInstance.OnEnter();
			}
			_externalErrorCode = 0;
		}
		else if (_curStateInstance.CanChangeState())
		{
			SydanoStates newState = _curStateInstance.GetNextState();
			_curStateInstance.OnExit ();
			
			_curState = newState;
			_curStateInstance = GetStateInstance(newState);
			_curStateInstance.OnEnter ();
		}
		else
		{
			_curStateInstance.UpdateState();
		}
		
		ProcessInternalMessageBuffer();
		ProcessUserMessageBuffer();
	}

	/// <summary>
	/// Called only from the send thread while it holds _sendLock.
	/// </summary>
	private void SwapSendBuffer()
	{
		List<ArraySegment<byte>> temp = _activeSendBuffers;
		_activeSendBuffers = _pendingSendBuffers;
		_pendingSendBuffers = temp;
	}

	/// <summary>
	/// Keyed by Passthrough: registering a message whose passthrough is already present replaces
	/// that entry, so the list holds at most one message per passthrough.
	/// </summary>
	public void RegisterForMessage(BnMessage message)
	{
		SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Registered Message. " + message.GetBnMessageLogInfo ());
		int index = _sentMessageBuff.FindIndex(delegate(BnMessage obj) {return obj.Passthrough == message.Passthrough;});
		if (index == -1)
		{
			_sentMessageBuff.Add(message);
		}
		else
		{
			_sentMessageBuff[index] = message;
		}
	}

	/// <summary>
	/// Matches by Passthrough rather than by reference, so the entry removed may be a different
	/// object with the same passthrough.
	/// </summary>
	public void UnregisterFromMessage(BnMessage message)
	{
		int index = _sentMessageBuff.FindIndex(delegate(BnMessage obj) {return obj.Passthrough == message.Passthrough;});
		if (index != -1)
		{
			_sentMessageBuff.RemoveAt(index);
			SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Unregistered from Message. " + message.GetBnMessageLogInfo (), message.ErrorCode);
		}
		else
		{
			SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Not found Message In Sent Map. " + message.GetBnMessageLogInfo (), message.ErrorCode);
		}
	}

	/// <summary>
	/// MinValue makes the next UpdateHeartbeat send at once instead of waiting for a scheduled
	/// time.
	/// </summary>
	public void StartHeartbeat()
	{
		_canSendNextHeartbeat = true;
		_nextHeartbeatSendTime = DateTime.MinValue;
	}

	public void StopHeartbeat()
	{
		_canSendNextHeartbeat = false;
	}

	/// <summary>
	/// Drops any outstanding heartbeat from the sent list, so its response callback never runs and
	/// no late reply can rearm the heartbeat.
	/// </summary>
	public void ResetHeartbeat()
	{
		_canSendNextHeartbeat = false;
		List<BnMessage> heartBeats = _sentMessageBuff.FindAll(delegate(BnMessage obj) {return obj.Type == BnMessage.BnMessageType.HBRE;});
		for (int i = 0, count = heartBeats.Count; i < count; i++)
		{
			BnMessage beat = heartBeats[i];
			if (beat.Type == BnMessage.BnMessageType.HBRE)
			{
				UnregisterFromMessage(beat);
			}
		}
	}

	/// <summary>
	/// The first pass dispatches completed messages. The second runs CheckTimeOut on those that
	/// remain, so anything CheckTimeOut completes is only dispatched on the next call. Each pass is
	/// bounded by a count taken before it, so entries added by callbacks wait for the next call.
	/// </summary>
	private void UpdateSentMessage()
	{
		int messageCount = _sentMessageBuff.Count;
		if (messageCount == 0)
		{
			return;
		}

		_updateBuff.AddRange(_sentMessageBuff);

		for (int i = 0; i < messageCount; i++)
		{
			BnMessage message = _updateBuff[i];
			if (message.IsRequestCompleted())
			{
				// The preprocess hook runs before the message's own response delegate. It is not
				// null-checked and depends on the default set in InitSydanoCore or on a non-null
				// value assigned through the setter.
				OnPreprocessMessage(message);
				if (message.OnResponseDelegate != null)
				{
					message.OnResponseDelegate(message);
				}
				UnregisterFromMessage (message);
				if (CloseBlock != null)
				{
					CloseBlock ();
				}
			}
		}
		_updateBuff.Clear();

		messageCount = _sentMessageBuff.Count;
		if (messageCount == 0)
		{
			return;
		}

		_updateBuff.AddRange(_sentMessageBuff);

		for (int i = 0; i < messageCount; i++)
		{
			BnMessage message = _updateBuff[i];
			message.CheckTimeOut();
		}
		_updateBuff.Clear();
	}

	private void UpdateHeartbeat()
	{
		// The flag is cleared once a heartbeat is sent, so at most one is outstanding.
		// OnHeartbeatResponse rearms it, 10 seconds after a successful reply.
		if (_canSendNextHeartbeat && DateTime.Now > _nextHeartbeatSendTime)
		{
			SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Send Heartbeat at time " + DateTime.Now.ToLongTimeString ());
			BnMessage message = new BnMessage(string.Empty, 
				BnMessage.BnMessageType.HBRE,
				OnHeartbeatResponse,
				false,
				3,
				5,
				BnMessage.BnMessageLevel.BML_ByType);
			Send(message);
			_canSendNextHeartbeat = false;
		}
	}

	/// <summary>
	/// On failure the same message object is sent again after OnResend, for as long as ResendTime
	/// stays above zero. After that the core records code 602 and leaves recovery to the state
	/// machine on the next Update.
	/// </summary>
	private void OnHeartbeatResponse(BnMessage message)
	{
		if (message.IsMessageSuccess ())
		{
			_canSendNextHeartbeat = true;
			_nextHeartbeatSendTime = DateTime.Now.AddSeconds(10);
			SydanoLogger.SydanoLogInfo(typeof(SydanoCore).Name, "Recv Heartbeat at time " + DateTime.Now.ToLongTimeString());
			SydanoLogger.SydanoLogInfo(typeof(SydanoCore).Name, "Next Heartbeat at time " + _nextHeartbeatSendTime.ToLongTimeString());
		}
		else
		{
			if (message.ResendTime > 0)
			{
				SydanoLogger.SydanoLogInfo(typeof(SydanoCore).Name, "Heartbeat failed, ready for resend. Resend time rest: " + message.ResendTime);
				_canSendNextHeartbeat = false;
				message.OnResend();
				Send(message);
			}
			else
			{
				_externalErrorCode = 602;
			}
		}
	}
	
	/// <summary>
	/// Logs and returns null for any state without a registered object; among the enum values that
	/// is only GS_None.
	/// </summary>
	private SydanoStateBase GetStateInstance(SydanoStates stateName)
	{
		if (_stateDict.ContainsKey(stateName))
		{
			return _stateDict[stateName] as SydanoStateBase;
		}
		SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Can not find state with name " + stateName.ToString (), 5000);
		return null;
	}

	/// <summary>
	/// Internal messages bypass the state's CanSendMessage check and are all framed in the same
	/// tick.
	/// </summary>
	private void ProcessInternalMessageBuffer()
	{
		if (_sendingInternalMessageBuffer.Count == 0)
		{
			return;
		}
		for (int i=0; i<_sendingInternalMessageBuffer.Count; i++)
		{
			BnMessage message = _sendingInternalMessageBuffer[i];
			DoSendMessage(message);
		}
		_sendingInternalMessageBuffer.Clear();
	}
			
	/// <summary>
	/// Only the head of the queue is considered. If the head is in any state other than
	/// BMS_NOT_SEND, nothing behind it is sent.
	/// </summary>
	private void ProcessUserMessageBuffer()
	{
		if (_curStateInstance.CanSendMessage &&
		    _sendingUserMessageBuffer.Count > 0 && 
		   	_sendingUserMessageBuffer[0].CurrentState == BnMessage.BnMessageState.BMS_NOT_SEND)
		{
			BnMessage message = _sendingUserMessageBuffer[0];
			if (_openBlock != null && message.NeedBlocking)
			{
				Instance().OpenBlock();
			}
			DoSendMessage(message);
			_sendingUserMessageBuffer.RemoveAt(0);
		}
	}

	/// <summary>
	/// Writes the frame with BinaryWriter, which stores ints little-endian: payload length, the
	/// lowercased type name as bytes, a zero compress flag and the passthrough bytes, then the
	/// payload. With a 4-character type name and a 32-byte passthrough, a 10-byte payload gives
	/// 4+4+4+32+10 = 54 bytes.
	/// </summary>
	private void DoSendMessage(BnMessage message)
	{
		SydanoLogger.SydanoLogInfo(typeof(SydanoCore).Name, "Begin Do Send Message. " + message.GetBnMessageLogInfo());
		message.StartReqeust();

		using (MemoryStream stream = new MemoryStream())
		{
			using (var binaryWriter = new BinaryWriter(stream))
			{
				if (message.Type != BnMessage.BnMessageType.NONE)
				{
					byte[] payload = null; 
					payload = Encoding.Default.GetBytes (message.SendPayload);

					binaryWriter.Write (payload.Length);
					binaryWriter.Write (Encoding.Default.GetBytes (message.Type.ToString ().ToLower ()));
					binaryWriter.Write (0);
					binaryWriter.Write (Encoding.Default.GetBytes (message.Passthrough));
					binaryWriter.Write (payload);

					// Seeking to the end returns the number of bytes written. GetBuffer can return
					// a longer array, so the segment is cut to dataSize and always starts at
					// offset 0, which the send thread relies on.
					int dataSize = (int)binaryWriter.Seek(0, SeekOrigin.End);
					lock(_sendLock)
					{
						_pendingSendBuffers.Add(new ArraySegment<byte>(stream.GetBuffer(), 0, dataSize));
						_messageWaiting.Set();
					}
					SydanoLogger.SydanoLogInfo(typeof(SydanoCore).Name, "Finished Do Send Message. " + message.GetBnMessageLogInfo());
				}
				else
				{
					SydanoLogger.SydanoLogInfo(typeof(SydanoCore).Name, "Unkown message type. " + message.GetBnMessageLogInfo ());
					// A NONE message is completed at once with code 643 and nothing is written to
					// the stream.
					message.CompleteRequest (643);
				}
			}
		}
	}

	/// <summary>
	/// Only queues the message; framing happens in the next Update. A message whose Level matches
	/// neither case is logged but not queued here.
	/// </summary>
	public void Send(BnMessage message)
	{
		SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Add message to send buffer. " + message.GetBnMessageLogInfo (), message.ErrorCode);
		switch (message.Level)
		{
		case BnMessage.BnMessageLevel.BML_User:
			_sendingUserMessageBuffer.Add(message);
			break;
		case BnMessage.BnMessageLevel.BML_Internal:
			_sendingInternalMessageBuffer.Add(message);
			break;
		}
	}

	/// <summary>
	/// WaitAny returns the lowest signaled index, so exit wins when both events are set. On exit
	/// every unsent frame is dropped. Writes happen under _sendLock, so CleanConnection cannot
	/// close the stream in the middle of a batch; a failed write records 602 and discards the rest
	/// of the batch.
	/// </summary>
	public void SendThreadProc() {
		WaitHandle[] events = new WaitHandle[] { _exitEvent, _messageWaiting };
		while (true) {
			int index = WaitHandle.WaitAny (events);
			if (index == 0) {
				_activeSendBuffers.Clear ();
				_pendingSendBuffers.Clear ();
				break;
			} else {
				lock(_sendLock)
				{
					if (_pendingSendBuffers.Count > 0) {
						SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Swap Send Buffer");
						SwapSendBuffer ();
					}
					
					if (_activeSendBuffers.Count > 0) {
						try {
							foreach (ArraySegment<byte> perMsg in _activeSendBuffers) {
								if (perMsg.Count == 0)
									continue;
								_sslStream.Write (perMsg.Array, 0, perMsg.Count);
							}
							SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Send Finished");
						} catch (Exception) {
							_externalErrorCode = 602;
						}
						_activeSendBuffers.Clear ();
					}
				}
			}
		}
	}

	/// <summary>
	/// Queued messages are registered in the sent list before they are completed, because otherwise
	/// UpdateSentMessage would never see messages that were never sent. The sent list itself is not
	/// cleared here; UpdateSentMessage removes each entry after dispatching it.
	/// </summary>
	public void CleanCore(string callerName, bool cleanMessage = false, int errorCode = 602)
	{
		SydanoLogger.SydanoLogInfo (callerName, "Clean Core");
		// Credentials are cleared on every call. Queued and sent messages are failed only when
		// cleanMessage is set; UpdateSentMessage then runs their response callbacks.
		SydanoConfigs.Username = string.Empty;
		SydanoConfigs.Password = string.Empty;
		SydanoConfigs.Email = string.Empty;
		SydanoConfigs.ServerName = string.Empty;

		if (cleanMessage)
		{
			for (int i=0; i<_sendingInternalMessageBuffer.Count; i++)
			{
				BnMessage message = _sendingInternalMessageBuffer[i];
				RegisterForMessage (message);
				message.CompleteRequest (errorCode);
			}
			_sendingInternalMessageBuffer.Clear();
			
			for (int i=0; i<_sendingUserMessageBuffer.Count; i++)
			{
				BnMessage message = _sendingUserMessageBuffer[i];
				RegisterForMessage (message);
				message.CompleteRequest (errorCode);
			}
			_sendingUserMessageBuffer.Clear();
			
			int count = _sentMessageBuff.Count;
			for (int i=0; i<count; i++)
			{
				BnMessage message = _sentMessageBuff[i];
				message.CompleteRequest (errorCode);
			}
		}
	
		SydanoLogger.SydanoLogInfo (callerName, "Clean Core Finished");
	}

	/// <summary>
	/// The send thread is signaled but not waited for; only the reference is dropped. The socket is
	/// closed but its reference is kept, which the read callbacks check through Connected.
	/// </summary>
	public void CleanConnection(string callerName)
	{
		SydanoLogger.SydanoLogInfo (callerName, "Clean Connection");
		ResetHeartbeat ();
		if (_sendThread != null)
		{
			_exitEvent.Set();
			_sendThread = null;
		}
		lock (_sendLock)
		{
			// The socket first: the pending read's callback then finds it closed (see ReadHeaderCallback).
			if (_socket != null && _socket.Connected)
			{
				_socket.Close();
			}
			
			if (_sslStream != null)
			{
				_sslStream.Close();
				_sslStream = null;
			}
		}
		SydanoLogger.SydanoLogInfo (callerName, "Clean Connection Finished");
	}
	
	/// <summary>
	/// One call starts the read loop: the header callback starts the body read, and the body
	/// callback starts the next header read. A continuation keeps headerBufferOffset and asks only
	/// for the missing bytes.
	/// </summary>
	public void StartHeaderRead(bool continuationOfExistingRead)
	{
		if (!continuationOfExistingRead)
		{
			headerBufferOffset = 0;
			SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Start New Header Read");
		}
		else
		{
			SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Continue Header Read");
		}
					
		_sslStream.BeginRead(headerBuffer, headerBufferOffset, headerBuffer.Length - headerBufferOffset, ReadHeaderCallback, this);
	}
	
	private void ReadHeaderCallback(IAsyncResult ar)
	{
		try
		{
			// Checked before EndRead, so a read that ends after CleanConnection exits without
			// touching the closed stream.
			if (_socket==null ||!_socket.Connected)
			{
				SydanoLogger.SydanoLogInfo(typeof(SydanoCore).Name, "Socket is null or socket has disconnected ", 602);
				return;
			}
			
			int bytesRead = _sslStream.EndRead(ar);
			
			// A read of zero bytes means the peer closed the connection. No further read is
			// posted, so the loop ends here.
			if (bytesRead == 0)
			{
				SydanoLogger.SydanoLogInfo(typeof(SydanoCore).Name, 
				               "0 bytes read on the socket in ReadHeaderCallback - this implies that the backend shutdown/closed the socket",
				               602);
				_externalErrorCode = 602;
				return;
			}
			
			headerBufferOffset += bytesRead;
			
			// Partial reads are stitched together, e.g. 3 bytes followed by 1 byte completes the
			// 4-byte header.
			if (headerBufferOffset < HeaderBufferSize)
			{
				StartHeaderRead(true);
			}
			else
			{		
				using(MemoryStream memStream = new MemoryStream(headerBuffer,false))
				{
					using(BinaryReader reader = new BinaryReader(memStream))
					{
						recvJSONSize = reader.ReadInt32();
						// The cap keeps recvBufferExpectedSize at or below 2^30. Doubling from
						// 1024 reaches at most 2^30, so targetBufferSize cannot overflow an int.
						if (recvJSONSize < 0 || recvJSONSize > (1 << 30) - (MessageTypeSize + CompressFlagSize + PassthroughSize + StatusCodeSize))
						{
							throw new InvalidDataException("Invalid message size : " + recvJSONSize);
						}
						recvBufferExpectedSize = recvJSONSize + MessageTypeSize + CompressFlagSize + PassthroughSize + StatusCodeSize;
						// Grows to the first doubling that fits, e.g. length 1024 and expected
						// 3000 gives 2048, then 4096.
						if (recvBufferExpectedSize > recvBuffer.Length)
						{
							int targetBufferSize = recvBuffer.Length*2;
							while (recvBufferExpectedSize > targetBufferSize)
							{
								targetBufferSize *= 2;
							}
							SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Resizing recvBuffer from " + recvBuffer.Length +" to " + targetBufferSize);
							recvBuffer = new byte[targetBufferSize];
						}
						else if (recvBuffer.Length > 2048 && recvBufferExpectedSize <= recvBuffer.Length / 2)
						{	
							int targetBufferSize = recvBuffer.Length/2;
							while (recvBufferExpectedSize < targetBufferSize / 2)
							{	
								targetBufferSize /= 2;	
							}
							if (targetBufferSize < MinBufferSize)
							{
								targetBufferSize = MinBufferSize;
							}
							SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Resizing recvBuffer from " + recvBuffer.Length +" to " + targetBufferSize);
							recvBuffer = new byte[targetBufferSize];
						}
					}
				}

				// Each body read starts at the front of the buffer.
				recvBufferOffset = 0;
				StartMessageRead();
			}
		}
		catch (Exception)
		{
			_externalErrorCode = 602;
			SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Get Exception while recive message head", 602);
		}
	}

	private void StartMessageRead()
	{
		_sslStream.BeginRead(recvBuffer, recvBufferOffset, recvBufferExpectedSize - recvBufferOffset, ReadBodyCallback, this);
	}
	
	private void ReadBodyCallback(IAsyncResult ar)
	{
		try
		{
			if (_socket==null ||!_socket.Connected)
			{
				SydanoLogger.SydanoLogInfo(typeof(SydanoCore).Name, "Socket is null or socket has disconnected ", 602);
				return;
			}

			int bytesRead = _sslStream.EndRead(ar);
			if (bytesRead == 0)
			{
				SydanoLogger.SydanoLogInfo(typeof(SydanoCore).Name, 
				               "0 bytes read on the socket in ReadHeaderCallback - this implies that the backend shutdown/closed the socket",
				               602);
				_externalErrorCode = 602;
				return;
			}
			
			recvBufferOffset += bytesRead;

			// Like the header, the body may arrive in several reads; each one asks only for the
			// bytes still missing.
			if (recvBufferOffset < recvBufferExpectedSize)
			{
				StartMessageRead();
			}
			else
			{
				using(MemoryStream memStream = new MemoryStream(recvBuffer, 0, recvBufferExpectedSize, false))
				{
					using(BinaryReader reader = new BinaryReader(memStream))
					{
						string messageType = Encoding.Default.GetString(reader.ReadBytes(MessageTypeSize));
						if (!string.IsNullOrEmpty(messageType))
						{
							SydanoLogger.SydanoLogInfo(typeof(SydanoCore).Name, "Deserializing message " + messageType);
							int compressFlag = reader.ReadInt32();
							SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Read compressed flag : " + compressFlag);
							// Reads 32 characters through the reader's default UTF-8 decoding. The
							// resulting string must equal a sent message's Passthrough exactly to
							// be matched.
							string passthrough = new string(reader.ReadChars(PassthroughSize));
							SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Read passthrough : " + passthrough);
							int errorCode = reader.ReadInt32();
							SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Read error code : " + errorCode);
							string payload = string.Empty;
							// A nonzero flag is the compressed byte count plus 4. The compressed
							// bytes are the tail of the body: with a payload length of 100 and a
							// flag of 84, the 80 bytes from offset 144-84+4 = 64 to 143 are
							// copied. The check keeps that range inside the payload region.
							if (compressFlag != 0)
							{
								int compressFlagSize = 4;
								if (compressFlag < compressFlagSize || compressFlag - compressFlagSize > recvJSONSize)
								{
									throw new InvalidDataException("Invalid compressed size : " + compressFlag);
								}
								SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "BufferSize : " + (compressFlag - compressFlagSize));
								byte[] payloadBytes = new byte[compressFlag - compressFlagSize];
								SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Begin Copy");
								System.Array.Copy(recvBuffer, (int)memStream.Length - compressFlag + compressFlagSize, payloadBytes, 0, compressFlag - compressFlagSize);
								SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Begin Decompress");
								byte[] decompressedBytes  = LZ4Sharp.LZ4.Decompress(payloadBytes);
								SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Get Payload");
								payload = Encoding.Default.GetString(decompressedBytes);
								SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Finished all");
							}
							else
							{
								payload = new string(reader.ReadChars(recvJSONSize));
							}
							SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Read payload : " + payload);

							// Completion happens here on the read thread; the response delegates
							// run later in Update. A reply with no matching sent message is logged
							// and dropped.
							BnMessage message = GetSentMessage(passthrough);
							if (message != null)
							{
								message.RecvPayload = payload;
								message.CompleteRequest(errorCode);
								SydanoLogger.SydanoLogInfo(typeof(SydanoCore).Name, "Recv Message " + message.GetBnMessageLogInfo());
							}
							else
							{
								SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Not Found Message In Sent Record With Passthrough : " + passthrough);
							}
						}
						else
						{
							SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Recv Unkown Message");
						}
					}
				}

				// After any message that needed a buffer larger than 1,024,000 bytes, the buffer
				// drops straight back to 1024 bytes rather than halving.
				if (recvBuffer.Length > MinBufferSize * 1000)
				{
					SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Resizing recvBuffer from " + recvBuffer.Length +" to " + MinBufferSize);
					recvBuffer = new byte[MinBufferSize];
				}

				StartHeaderRead(false);
			}
		}
		catch (Exception e)
		{
			SydanoLogger.SydanoLogInfo (typeof(SydanoCore).Name, "Exception on recv message : " + e.Message);
			_externalErrorCode = 602;
		}
	}

	/// <summary>
	/// Returns the first entry with an equal passthrough, or null if there is none.
	/// </summary>
	private BnMessage GetSentMessage(string passthrough)
	{
		return _sentMessageBuff.Find(delegate(BnMessage obj) {return obj.Passthrough == passthrough;});
	}
}

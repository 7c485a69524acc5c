/*
 * Runs the chat client's session logic on top of SydanoChatCore: a state machine driven by Update,
 * which is called once per frame, starts the core connection, sends IDENTITY, joins the world room
 * and periodically restarts the connection when it looks dead. Replies arrive through
 * OnRecvMessage, called from SydanoChatCore's read callback with one JSON text per frame. That
 * path advances the state (IDENTITY to _IDENTIFIED, JOIN to _JOINED_WORLD), fires join callbacks
 * and buffers NORMAL messages. Callers drain those messages with GetBufferedMessage. Outgoing
 * commands are plain text lines, "TYPE target content\r\n", queued on the core's send thread.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SydanoChat
{
    /// <summary>
    /// isWorld is true only when the joined room is the world room named in WorldRoomName; other
    /// joins report false.
    /// </summary>
    public delegate void OnJoinedRoomNotify(bool isWorld, string name);
	/// <summary>
	/// Lifecycle states, set and tested through the static Sydano.StateMachine&lt;InnerState&gt;
	/// helpers; Update acts on whichever one is current.
	/// </summary>
	private enum InnerState
	{
		_NOT_STARTED = 0,
		_START,
		_STARTING,
		_STARTED,
		_DISCONNECT_PRE_CONNECT,
		_IDENTIFING,
		_IDENTIFIED,
		_JOINING_WORLD,
		_JOINED_WORLD,
		_DISCONNECT,
		_RECONNECT,
	};
	/// <summary>
	/// Set true once the core connection has come up (_STARTED) and reset to false on every Update
	/// while _NOT_STARTED.
	/// </summary>
	public bool m_bStartCheckConn = false;
	
	/// <summary>
	/// Handlers are invoked in list order by DoJoinCallback, on the thread that delivered the JOIN
	/// message.
	/// </summary>
	public List<OnJoinedRoomNotify>  OnJoinedRoomCallbacks = new List<OnJoinedRoomNotify>();
	
	private class InStateMachine : Sydano.StateMachine<InnerState>
	{
		public InStateMachine()
		{
			SetInit(InnerState._NOT_STARTED);
		}
	};
	
	/// <summary>
	/// These names travel on the wire: FormatSendMessage writes type.ToString() and
	/// GetMessageTypeFromString matches the same text, so renaming a member changes the protocol.
	/// </summary>
	public enum SydanoChatMessageType
	{
	    NONE = 0,
		NORMAL = 1,
		JOIN = 2,
		QUIT = 3,
		IDENTITY = 4
	};
	
	public enum SydanoChatRoom
	{
	    NONE = 0,
		WORLD = 1,
		GUILD = 2,
		PRIVATE = 3,	
		NODEFINED = 4
	};

	/// <summary>
	/// One decoded server message; the fields are filled from the JSON keys cmd, from, to, content
	/// and timestamp.
	/// </summary>
	public class ChatMessage
	{
		public SydanoChatMessageType cmd; 

		public string content = string.Empty;
		public string sender = string.Empty;
		public string to = string.Empty;
		public System.DateTime timestamp = System.DateTime.MinValue;
	};

	static SydanoChat _instance = null;
	/// <summary>
	/// Counts Update calls; drives the periodic connection check.
	/// </summary>
	private int curTick = 0;
	private SydanoChat () {}
	
	
	/// <summary>
	/// Emptied whenever an IDENTITY message arrives.
	/// </summary>
	private ArrayList _availableRooms = new ArrayList ();
	/// <summary>
	/// Holds only NORMAL messages, in arrival order, until GetBufferedMessage takes them.
	/// </summary>
	private List<ChatMessage> _messageBuffer = new List<ChatMessage> ();
	
	/// <summary>
	/// Name of the world room being joined; stays empty until _IDENTIFIED, so SendWorld before then
	/// targets an empty room name.
	/// </summary>
	private string WorldRoomName = string.Empty;
	/// <summary>
	/// Last room requested by SendJoin; a non-world JOIN reply for it clears this and fires the
	/// callback.
	/// </summary>
	private string curJoin = string.Empty;
		
    /// <summary>
    /// The check interval is MinTickCnt * curTickRate updates, with curTickRate cycling 1..6 so the
    /// interval never exceeds MaxTickCnt.
    /// </summary>
    private int MinTickCnt = 300;
    private int MaxTickCnt = 1800;
    private int curTickRate = 1;
	
	
	/// <summary>
	/// Lazily creates the single instance; there is no locking, so the first call should come from
	/// one thread.
	/// </summary>
	public static SydanoChat Instance ()
	{
		if (_instance == null) {
			_instance = new SydanoChat ();				
		}
	
		return _instance;
	}
	
	/// <summary>
	/// Reports the core's connection state, not this class's InnerState.
	/// </summary>
	public SydanoChatCore.SydanoChatCoreState CurrentState
	{
		get
		{
			return SydanoChatCore.Instance.CurrentState;
		}
		
	}
	
	/// <summary>
	/// Every so often, unless a disconnect is already in progress, a dead connection moves the
	/// state to _DISCONNECT, which stops the core, goes to _RECONNECT and waits for the next check
	/// tick to restart at _START. Trace of the check ticks: curTick 300 (300*1), 600 (300*2), 900,
	/// 1200, 1500, 1800 (300*6). After that the rate becomes 7, 2100 exceeds 1800, the rate resets
	/// to 1 and the next check is at 2100. A start that never connects stays _STARTING until such a
	/// check finds no good connection.
	/// </summary>
	public void Update()
	{
		curTick++;
		if (curTick % (MinTickCnt * curTickRate) == 0)
		{
			if (!(Sydano.StateMachine<InnerState>.IsState(InnerState._DISCONNECT)
		            || Sydano.StateMachine<InnerState>.IsState(InnerState._RECONNECT)
		            || Sydano.StateMachine<InnerState>.IsState(InnerState._DISCONNECT_PRE_CONNECT))) 
		            {
                        CheckCoonnectionState();
                    }
			
            curTickRate++;
            if (MinTickCnt * curTickRate > MaxTickCnt)
            {
                curTickRate = 1;
            }
            	
            // Runs after the check, so a reconnect waits at least one full check interval after
            // _DISCONNECT.
            if (Sydano.StateMachine<InnerState>.IsState(InnerState._RECONNECT))
            {
                Sydano.StateMachine<InnerState>.SetState(InnerState._START);
            }
        }
		
		if (Sydano.StateMachine<InnerState>.IsState (InnerState._NOT_STARTED)) 
		{
			m_bStartCheckConn = false;
		} 
		else if (Sydano.StateMachine<InnerState>.IsState (InnerState._START)) 
		{
			StartupSevice ();
		} 
		else if (Sydano.StateMachine<InnerState>.IsState (InnerState._DISCONNECT_PRE_CONNECT))
        {
            StopCoreService();
            Sydano.StateMachine<InnerState>.SetState(InnerState._START);
		} 
		else if (Sydano.StateMachine<InnerState>.IsState (InnerState._STARTING)) 
		{
            //Wait CallBack OnChatServiceStarted
		} 
		else if (Sydano.StateMachine<InnerState>.IsState (InnerState._STARTED)) 
		{
            // The state is moved to _IDENTIFING before sending, so the next Update doesn't send
            // IDENTITY again while waiting for the reply.
            m_bStartCheckConn = true;
            
			Sydano.StateMachine<InnerState>.SetState(InnerState._IDENTIFING);
			SendIdentity();
		} 
		else if (Sydano.StateMachine<InnerState>.IsState (InnerState._IDENTIFIED)) 
		{
            // Uses the account's world room name when set, otherwise the literal room "WORLD";
            // either way WorldRoomName must match the JOIN reply's "to" field.
            string rom = PlayerAccountManager.Instance.accountInfo.curWorldChatRoom;
			Sydano.StateMachine<InnerState>.SetState(InnerState._JOINING_WORLD);
			if (!string.IsNullOrEmpty(rom))
			{					
				WorldRoomName = rom;
                SendJoin(rom);
			}
			else
			{
                WorldRoomName = "WORLD";
                SendJoin("WORLD");			
			}
			// 1) Join World.
			
		} 
		else if (Sydano.StateMachine<InnerState>.IsState (InnerState._JOINING_WORLD)) 
		{
			//Wait CallBack OnJoinedRoomMsg
		} 
		else if (Sydano.StateMachine<InnerState>.IsState (InnerState._JOINED_WORLD)) 
		{
			
		} 
		else if (Sydano.StateMachine<InnerState>.IsState (InnerState._DISCONNECT)) 
		{
			// After stopping, _RECONNECT is left to the periodic check block above to turn back
			// into _START.
			StopCoreService();
			Sydano.StateMachine<InnerState>.SetState(InnerState._RECONNECT);
		} 
	}
	
	/// <summary>
	/// Only sets _DISCONNECT; the actual stop happens on a later Update.
	/// </summary>
	private void CheckCoonnectionState()
	{
        bool IsGoodConnection = SydanoChatCore.Instance.IsGoodConnection();
		if (!IsGoodConnection)
		{
			Sydano.StateMachine<InnerState>.SetState(InnerState._DISCONNECT);
		}
	
	}
	
	/// <summary>
	/// Passed to SydanoChatCore.StartChatService and called from its TLS handshake callback; the
	/// next Update then sends IDENTITY.
	/// </summary>
	private void OnChatServiceStarted()
	{
	    // 2) do identification
		Sydano.StateMachine<InnerState>.SetState(InnerState._STARTED);
        SydanoLogger.SydanoLogInfo("SydanoChat", "OnChatServiceStarted!");
	}
	
	/// <summary>
	/// Called for any IDENTITY message, in whatever state the machine is in.
	/// </summary>
	private void OnReceiveIdentify()
	{
        Sydano.StateMachine<InnerState>.SetState(InnerState._IDENTIFIED);
        SydanoLogger.SydanoLogInfo("SydanoChat", "OnReceiveIdentify!");
	}
	
	
	private void OnJoinedRoomMsg(ChatMessage msg)
	{
		if (!HandleMyJoinRoomMsg(msg))
		{
		}
		
	}
	
	/// <summary>
	/// A JOIN for the world room counts only while _JOINING_WORLD, and it returns false otherwise,
	/// with no callback. Any other room fires a non-world callback only if it equals curJoin.
	/// Example: SendJoin("WORLD") sets curJoin to "WORLD", and the reply to "WORLD" takes the world
	/// branch, so curJoin keeps "WORLD" afterwards.
	/// </summary>
	private bool HandleMyJoinRoomMsg(ChatMessage msg)
	{
		string nickName = PlayerAccountManager.Instance.accountInfo.nickName;
		string curRom = PlayerAccountManager.Instance.accountInfo.curWorldChatRoom;
		string roomName = msg.to;
		string sender = msg.sender;
        SydanoLogger.SydanoLogInfo("SydanoChat", "OnJoinedRoom!" + roomName);
		
		if (!string.IsNullOrEmpty(WorldRoomName) && WorldRoomName == roomName)
		{
		    if  (Sydano.StateMachine<InnerState>.IsState(InnerState._JOINING_WORLD))
		    {
		        Sydano.StateMachine<InnerState>.SetState(InnerState._JOINED_WORLD);
                DoJoinCallback(true, roomName);
        
                return true;
            }
		    
		    return false;
		    
		}
		
		if (roomName == curJoin)
		{
		    curJoin = string.Empty;            
		    DoJoinCallback(false, roomName);
		    
		}
        return true;
		
	}
	
	/// <summary>
	/// Handlers run synchronously; an exception in one stops the rest and propagates to the message
	/// parser.
	/// </summary>
	private void DoJoinCallback(bool isWorld, string roomName)
	{
        foreach (OnJoinedRoomNotify handler in OnJoinedRoomCallbacks)
        {
            handler(isWorld, roomName);
        }
	}
	
	/// <summary>
	/// Only requests a start; the next Update performs it.
	/// </summary>
	public void StartChatService()
	{
		Sydano.StateMachine<InnerState>.SetState(InnerState._START);
	}
	
	/// <summary>
	/// When the core still has a live connection, the state goes to _DISCONNECT_PRE_CONNECT. The
	/// next Update stops the core and returns to _START, and this method runs again with no good
	/// connection, so it takes the connect branch.
	/// </summary>
	private void StartupSevice()
	{
        if(CurrentState != SydanoChatCore.SydanoChatCoreState.GCS_NONE && SydanoChatCore.Instance.IsGoodConnection())
		{
				// 2) Disconnect last one, than try to connect.
			    Sydano.StateMachine<InnerState>.SetState(InnerState._DISCONNECT_PRE_CONNECT);
		}
		else
		{
			Sydano.StateMachine<InnerState>.SetState(InnerState._STARTING);
			SydanoChatCore.Instance.StartChatService(new SydanoChatCore.OnChatCoreConnectedNotify(OnChatServiceStarted));
		}
	
	}
	
	private void StopCoreService()
	{
		SydanoChatCore.Instance.StopChatService();
	}
    
    /// <summary>
    /// Example: JOIN, "WORLD", "reason" gives "JOIN WORLD reason\r\n"; spaces inside target or
    /// content are not escaped.
    /// </summary>
    private string FormatSendMessage(SydanoChatMessageType type, string target, string content)
	{
        string retVal = type.ToString() + " " + target + " " + content + "\r\n";
		return retVal;
	}
	
	public void SendIdentity()
	{

        // Identifies with Unity's device identifier as target and the configured session id as
        // content.
        SydanoChatCore.Instance.DoSendMessage(FormatSendMessage(SydanoChatMessageType.IDENTITY, SystemInfo.deviceUniqueIdentifier, SydanoConfigs.SessionId));		
	}
	
	public void SendJoin(string roomName)
	{
        // Recorded before sending so the JOIN reply can be matched in HandleMyJoinRoomMsg.
        curJoin = roomName;
        SydanoChatCore.Instance.DoSendMessage(FormatSendMessage(SydanoChatMessageType.JOIN, roomName, "reason"));
	}
	
	public void SendQuit(string roomName)
	{
        SydanoChatCore.Instance.DoSendMessage(FormatSendMessage(SydanoChatMessageType.QUIT, roomName, "reason"));
	}
	
	public void SendNormal(string roomName, string messageContent)
	{
	    SydanoChatCore.Instance.DoSendMessage(FormatSendMessage(SydanoChatMessageType.NORMAL, roomName, messageContent));
	}
	
	public void SendWorld(string messageContent)
	{
		SendNormal(WorldRoomName, messageContent);
	}
	
	public int GetBufferedMessageCount()
	{
		return _messageBuffer.Count; 
	}
	
	/// <summary>
	/// Returns a copy, so the caller's list is unaffected by later arrivals; with clear set to
	/// false the same messages are returned again next time.
	/// </summary>
	public List<ChatMessage> GetBufferedMessage(bool clear = true)
	{
		List<ChatMessage> retVal = new List<ChatMessage>(_messageBuffer);
		
		if (clear)
		{
			_messageBuffer.Clear();
		}
		
		return retVal;
	}
	
	/// <summary>
	/// A message is accepted only if the decoded value is a Hashtable containing all five keys; the
	/// values themselves are not checked here.
	/// </summary>
	private bool VerifyMessageBody(Hashtable  table)
	{
		
		if (table == null ||
		    !table.ContainsKey("cmd") ||
		    !table.ContainsKey("from") ||
		    !table.ContainsKey("content") || 
		    !table.ContainsKey("timestamp") ||
		    !table.ContainsKey("to")
		     )
		{
			return false;
		}
		return true;
	}
	
	// Parse
	public void OnRecvMessage(string messageContent)
	{
		// Empty text or JSON that isn't a Hashtable with the required keys is dropped silently.
		if (string.IsNullOrEmpty(messageContent))
		{
			return;
		}
		
		Hashtable table = SydanoJson.jsonDecode(messageContent) as Hashtable;
                              
		if (! VerifyMessageBody(table))
		{
			return;
		}

		ChatMessage m = new ChatMessage();
		
        // Unknown command strings become NONE, which both switches below ignore.
        m.cmd = GetMessageTypeFromString(table["cmd"].ToString()); 
		m.sender = table["from"].ToString();
		m.to = table["to"].ToString();
		m.content = table["content"].ToString();
	
		// DateTime.Parse throws on unparseable text, and that exception propagates to the caller,
		// SydanoChatCore's read callback.
		System.DateTime messageTimestamp = System.DateTime.Parse(table["timestamp"].ToString());   
	        m.timestamp = messageTimestamp;
		
		// First pass applies state effects: JOIN drives join handling, IDENTITY moves the state to
		// _IDENTIFIED.
		switch (m.cmd)
		{ 
			case SydanoChatMessageType.NORMAL: ///* Normal room message, used to broad cast
				
				break;
			case SydanoChatMessageType.JOIN: /* join room message */
			    
				OnJoinedRoomMsg(m);
				
				break;
			case SydanoChatMessageType.IDENTITY: //chat server internal.
			    	OnReceiveIdentify();
				
				break;
			default:
				break;
		}
		
		// Second pass updates local data: IDENTITY clears the room list and NORMAL is buffered for
		// GetBufferedMessage.
		switch(m.cmd)
		{
		    case SydanoChatMessageType.IDENTITY:
            
		        _availableRooms.Clear();
				break;  
		    case SydanoChatMessageType.JOIN:
				break;  
		    case SydanoChatMessageType.QUIT:
				break;  
		    case SydanoChatMessageType.NORMAL:
				_messageBuffer.Add(m);
				break; 
		}

	}
	
	/// <summary>
	/// Exact, case-sensitive match on the enum names; anything else yields NONE.
	/// </summary>
	private SydanoChatMessageType GetMessageTypeFromString(string str)
	{
        SydanoChatMessageType retVal = SydanoChatMessageType.NONE;

        if(str == "IDENTITY")
        retVal = SydanoChatMessageType.IDENTITY;
        else if (str == "NORMAL")
        retVal = SydanoChatMessageType.NORMAL;
        else if (str == "JOIN")
        retVal = SydanoChatMessageType.JOIN;
        else if (str == "QUIT")
        retVal = SydanoChatMessageType.QUIT;
        
        return retVal;
	}
}

/*
 * Keeps one TLS connection to a chat server and exchanges messages over it, with each received
 * message being a 4-byte length header followed by that many payload bytes. StartChatService
 * resolves the host and connects asynchronously; ConnectedAndTLS then starts the TLS handshake,
 * and ConnectCallback starts the send thread and the first header read and marks the state
 * connected. Reads form a callback chain that alternates between header reads and body reads until
 * a read fails, returns zero bytes or finds the socket gone, and then StopChatService is called.
 * Outgoing messages are queued under _sendLock and written by a dedicated thread that swaps a
 * pending list with an active list.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using System.Security.Authentication;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;

public class SydanoChatCore
{	
    /// <summary>
    /// Gives the LoggerSingleton&lt;Logger&gt;.Error calls in this class a logger of their own,
    /// named in the constructor.
    /// </summary>
    private class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("SydanoChatCore");
        }
    }

	/// <summary>
	/// Invoked at most once per StartChatService, after the TLS handshake succeeds, and then
	/// cleared.
	/// </summary>
	public delegate void OnChatCoreConnectedNotify();
	
    /// <summary>
    /// Size of the length prefix that comes before every received message, read as one Int32.
    /// </summary>
    const int HeaderBufferSize = 4;
    /// <summary>
    /// The receive buffer never shrinks below this size, and it is reset to this size after very
    /// large messages.
    /// </summary>
    const int MinBufferSize = 1024;

	public enum SydanoChatCoreState 
	{
	    GCS_NONE = 0,
		GCS_STOP_PRECONNECT,
		GCS_START_CONNECT,
		GCS_CONNECTING,
		GCS_CONNECTED,
		GCS_DISCONNECTED,
		GCS_CONNECTE_FAILED,
        GCS_HOST_ERROR
	}
	
	private SydanoChatCoreState _curState = SydanoChatCoreState.GCS_NONE;
	SslStream _sslStream = null;
	TcpClient _socket = null;

	/// <summary>
	/// Guards _pendingSendBuffers and the swap with _activeSendBuffers; only the send thread
	/// touches the active list, so it is written without the lock.
	/// </summary>
	object _sendLock = new object();
	/// <summary>
	/// Manual reset so the send thread sees exit however late it waits; ConnectCallback resets it
	/// before starting a new thread.
	/// </summary>
	EventWaitHandle _exitEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
	/// <summary>
	/// Auto reset: several sends queued before the thread wakes cause one wake, and that swap picks
	/// up all of them.
	/// </summary>
	EventWaitHandle _messageWaiting = new EventWaitHandle(false, EventResetMode.AutoReset);
	
	List<ArraySegment<byte>> _activeSendBuffers = new List<ArraySegment<byte>>();
	List<ArraySegment<byte>> _pendingSendBuffers = new List<ArraySegment<byte>>();


	Thread _sendThread = null;

	byte[] headerBuffer = new byte[HeaderBufferSize];
	/// <summary>
	/// Count of header bytes already received, so a header split across reads is completed in
	/// place.
	/// </summary>
	int headerBufferOffset = 0;

	byte[] recvBuffer = new byte[MinBufferSize];
	
	int recvBufferOffset = 0;
	/// <summary>
	/// Byte count of the current body, taken from the header; the body read continues until
	/// recvBufferOffset reaches it.
	/// </summary>
	int recvBufferExpectedSize = 0;
	int recvJSONSize = 0;
	
	IPAddress ipAddress = null;
	
	
	OnChatCoreConnectedNotify onConnectedNotify = null;
	
	private SydanoChatCore () {}
	
	static SydanoChatCore _instance = null;
	
	public SydanoChatCoreState CurrentState
	{
		get
		{
			return _curState;
		}
	}
	
	public static SydanoChatCore Instance
	{
		
		get
		{
			if (_instance == null) 
			{
			    // Created on first access; the private constructor makes this the only instance.
			    _instance = new SydanoChatCore();
			
			}
			
			return _instance;
		}
		
	}


	/// <summary>
	/// True only when both the stream and the socket exist, the stream can both read and write, and
	/// the socket reports itself connected.
	/// </summary>
	public bool IsGoodConnection()
	{
		bool goodSSLStream = true;
		if (_sslStream != null)
		{
			goodSSLStream =  (_sslStream.CanRead && _sslStream.CanWrite); 
		}
		else
		{
		    goodSSLStream = false;
		}
		
		bool goodSocket = true;
		if (_socket != null)
		{
			goodSocket = _socket.Connected; 
		}
		else
		{
		    goodSocket = false;
		}
		
		return (goodSSLStream && goodSocket);
	}

	public void Update()
	{
		switch (_curState)
		{
		    case SydanoChatCoreState.GCS_NONE:
		     break;
			case SydanoChatCoreState.GCS_CONNECTING:
			 break;
			case SydanoChatCoreState.GCS_CONNECTED:
			 break;
			case SydanoChatCoreState.GCS_DISCONNECTED:
			 break;
		}
	}
	
	
	
	public void StartChatService(OnChatCoreConnectedNotify notifyCallback = null)
	{
       // Cleared so that an address from an earlier call cannot satisfy the null check below.
       ipAddress = null;
       onConnectedNotify = notifyCallback;
       _curState = SydanoChatCoreState.GCS_CONNECTING;
	   IPHostEntry ipHostInfo = null;
	   try
        {
        string host = SydanoUtils.GetChatServerAddress();
        if(!String.IsNullOrEmpty(host))
        {
            ipHostInfo = Dns.GetHostEntry( SydanoUtils.GetChatServerAddress() );

            // Only the first resolved address is tried.
            if(ipHostInfo != null && ipHostInfo.AddressList.Length > 0)
                ipAddress = ipHostInfo.AddressList[0];
        }
        else // We didn't return a valid host
        {
            _curState = SydanoChatCoreState.GCS_HOST_ERROR;
            return;
        }
    }
    catch(System.Exception ex)
    {
        // The exception path falls through to the null check, which returns with the host error
        // state.
        LoggerSingleton<Logger>.Error(ex.ToString());
        _curState = SydanoChatCoreState.GCS_HOST_ERROR;
    }
    if(ipAddress == null)
    {
        _curState = SydanoChatCoreState.GCS_HOST_ERROR;
        return;
    }
    
	// 2) Try to connect with asyn call.
	_socket = new TcpClient();
	SydanoLogger.SydanoLogInfo("ChatCore", "Begin Connect To TLS!");
	// The connect completes on a callback thread, so CurrentState stays GCS_CONNECTING until
	// ConnectCallback runs.
	_socket.BeginConnect(ipAddress, SydanoUtils.GetChatServerPort(), new AsyncCallback(ConnectedAndTLS), this);	
	}
	
	public void StopChatService()
	{
        try
        {
            // Close the socket first: the pending read's callback then finds it closed
            if(_socket != null)
            {
                _socket.Close();
            }
            
            // Now close up the SSL stream
            if(_sslStream != null)
            {
                _sslStream.Close();
            }
            
            // Dropping the references also makes the read callbacks' null check end the receive
            // chain.
            _sslStream = null;
            _socket = null;
            // The send thread ends when it next wakes (signalled, not joined), as SydanoCore's does:
            // two of them would take each other's buffers.
            if(_sendThread != null)
            {
                _exitEvent.Set();
            }
            _sendThread = null;
        }
        catch(System.Exception ex)
        {
            SydanoLogger.SydanoLogInfo("DisconnectChatService", String.Format("Exception {0}", ex.ToString()));
        }
	
        // Set even if closing threw, because the exception is caught and only logged.
        _curState = SydanoChatCoreState.GCS_DISCONNECTED;
	}
   
    void ConnectedAndTLS(IAsyncResult ar)
    {    	
        // EndConnect throws if the connect failed or the socket was closed meanwhile; the chain
        // then ends with the state unchanged.
        try { _socket.EndConnect(ar); }
        catch (Exception e) { SydanoLogger.SydanoLogInfo("ChatCore", "TLS Connect is stopped: " + e.Message); return; }
      
        SydanoLogger.SydanoLogInfo("ChatCore", "TLS Connect is complete!");
        try
        {
        SydanoLogger.SydanoLogInfo("ChatCore", "SSL Stream is start!");
        _sslStream = new SslStream(_socket.GetStream(), false);   
        // The server address is passed as the TLS target host, so certificate validation checks it
        // against that name.
        _sslStream.BeginAuthenticateAsClient(SydanoUtils.GetChatServerAddress(), new AsyncCallback(ConnectCallback), this);
        }
        catch (Exception e)
        {
        LoggerSingleton<Logger>.Error(e.ToString());
        SydanoLogger.SydanoLogInfo("ChatCore", "SSL Stream is failed!");
        
        }
        SydanoLogger.SydanoLogInfo("ChatCore", "SSL Stream is Complete!");
    }

    void ConnectCallback(IAsyncResult ar)
    {
        // The service may have been stopped (stream closed and dropped) while the handshake ran.
        try { _sslStream.EndAuthenticateAsClient(ar); }
        catch (Exception e) { SydanoLogger.SydanoLogInfo("ChatCore", "SSL Stream is stopped: " + e.Message); return; }
        // start our send thread
        _exitEvent.Reset();
        // A new thread is created for each connection; the previous one was signalled to exit by
        // StopChatService.
        _sendThread = new Thread(new ThreadStart(SendThreadProc));
        _sendThread.Name = "ChatSendThread";
        _sendThread.Start();

        // The receive chain starts before the state is set to connected and before the notify
        // callback runs.
        StartHeaderRead(false);
        _curState = SydanoChatCoreState.GCS_CONNECTED;
        if (onConnectedNotify != null)
        {
            onConnectedNotify();
            onConnectedNotify = null;
        }
    }
    
    public void StartHeaderRead(bool continuationOfExistingRead)
    {
        if(!continuationOfExistingRead)
        {
            headerBufferOffset = 0;
            SydanoLogger.SydanoLogInfo("ChatCore", "Start New Header Read");
        }
        else
        {
            SydanoLogger.SydanoLogInfo("ChatCore", "Continue Header Read");
        }
        // Asks only for the bytes still missing, so a header received as 3 bytes and then 1 byte
        // is joined in headerBuffer.
        _sslStream.BeginRead(headerBuffer, headerBufferOffset, HeaderBufferSize - headerBufferOffset, new AsyncCallback(ReadHeaderCallback), this);
    }
    
    void ReadHeaderCallback(IAsyncResult ar)
    {
        try
        {
            // After StopChatService the pending read completes, and this check ends the chain
            // without calling EndRead.
            if(_socket == null || !_socket.Connected )
            {
                SydanoLogger.SydanoLogInfo("ChatCore", "Socket is null or socket has disconnected ", 602);
                return;
            }

        int numBytesRead = _sslStream.EndRead(ar);
        if(numBytesRead == 0)
        {
            // the socket has been disconnected
            SydanoLogger.SydanoLogInfo("ChatCore", "0 bytes read on the socket in ReadHeaderCallback - this implies that the backend shutdown/closed the socket");
            StopChatService();
            return;
        }
        
        headerBufferOffset += numBytesRead;
        
        // Short reads happen with TLS framing; the read is continued rather than restarted from
        // offset 0.
        if(headerBufferOffset < HeaderBufferSize)
        {
            StartHeaderRead(true);
            return;
        }
        using(MemoryStream headerReader = new MemoryStream(headerBuffer, false))
        using(BinaryReader br = new BinaryReader(headerReader))
        {
            // need to read the expected size of the message
            recvJSONSize = br.ReadInt32();
            recvBufferExpectedSize = recvJSONSize;

            if(recvBufferExpectedSize > recvBuffer.Length)
            {
                // Doubles until the body fits, e.g. 1024 with 5000 expected goes 2048, 4096, 8192.
                int newRecvBufferSize = recvBuffer.Length * 2;
                while(recvBufferExpectedSize > newRecvBufferSize)
                    newRecvBufferSize *= 2;

                SydanoLogger.SydanoLogInfo("ChatCore", String.Format("Resizing recvBuffer from {0} to {1}", recvBuffer.Length, newRecvBufferSize) );
                recvBuffer = new byte[newRecvBufferSize];
            }
            else if(recvBuffer.Length > MinBufferSize * 2 && recvBufferExpectedSize <= (recvBuffer.Length / 2))
            {
                int newRecvBufferSize = recvBuffer.Length / 2;
                while(recvBufferExpectedSize < (newRecvBufferSize / 2) )
                    newRecvBufferSize /= 2;

                if(newRecvBufferSize < MinBufferSize)
                    newRecvBufferSize = MinBufferSize;

                SydanoLogger.SydanoLogInfo("ChatCore", String.Format("Resizing recvBuffer from {0} to {1}", recvBuffer.Length, newRecvBufferSize ));
                recvBuffer = new byte[newRecvBufferSize];
            }
        }
        
        recvBufferOffset = 0;
        StartMessageRead();
        
        }catch(Exception e)
        {
            LoggerSingleton<Logger>.Error(e.ToString());
            SydanoLogger.SydanoLogInfo("ChatCore", "Get Exception while recive message head");
            StopChatService();
        }
    }
    
    void StartMessageRead()
    {
        // Like the header read, this requests only the remaining bytes and starts at
        // recvBufferOffset.
        _sslStream.BeginRead(recvBuffer, recvBufferOffset, recvBufferExpectedSize - recvBufferOffset, new AsyncCallback(ReadBodyCallback), this);
    }
    
    void ReadBodyCallback(IAsyncResult ar)
    {
        try
        {
        if(_socket == null || !_socket.Connected)
        {
            SydanoLogger.SydanoLogInfo("ChatCore", "Socket is null or socket has disconnected ");
            return;
        }

        int numBytesRead = _sslStream.EndRead(ar);
        if(numBytesRead == 0)
        {
            // the socket has been disconnected
            SydanoLogger.SydanoLogInfo("ChatCore", "0 bytes read on the socket in ReadHeaderCallback - this implies that the backend shutdown/closed the socket");
            StopChatService();
            return;
        }

        recvBufferOffset += numBytesRead;

        if(recvBufferOffset < recvBufferExpectedSize)
        {
            // keep reading
            StartMessageRead();
            return;
        }

        // Limited to the expected size because the buffer is usually larger and holds leftover
        // bytes from earlier messages.
        using(MemoryStream stream = new MemoryStream(this.recvBuffer, 0, this.recvBufferExpectedSize,false))
        using(BinaryReader reader = new BinaryReader(stream))
        {
            SydanoLogger.SydanoLogInfo("ChatCore", String.Format("Deserializing chat message "));

            string json = new string(reader.ReadChars(recvJSONSize));
            SydanoLogger.SydanoLogInfo("ChatCore", String.Format("Read payload : {0}", json) );
            // Runs on the read callback thread, before the next header read is started.
            SydanoChat.Instance().OnRecvMessage(json);

            // A buffer grown past 1000 KB for one message is replaced right away rather than
            // waiting for the gradual halving in ReadHeaderCallback.
            if (recvBuffer.Length > 1000 * 1024)
            {
                SydanoLogger.SydanoLogInfo("ChatCore", String.Format("Resizing recvBuffer from {0} to {1}", recvBuffer.Length, MinBufferSize) );
                recvBuffer = new byte[MinBufferSize];
            }
        }
        
        // Passing false resets headerBufferOffset to 0 for the next message.
        StartHeaderRead(false);
        } catch(Exception e)
        {
             SydanoLogger.SydanoLogInfo("ChatCore", "Exception on recv message : " + e.Message);
             StopChatService();
        }

    }
    
    void SendThreadProc()
    {
        
        WaitHandle[] handles = new WaitHandle[] { _exitEvent, _messageWaiting };
        while(true)
        {
 
            // Index 0 is the exit event, and 1 means a message was queued.
            int signaledHandle = WaitHandle.WaitAny(handles);

            // Swapping under the lock lets DoSendMessage keep adding to the new pending list while
            // the writes below run unlocked.
            lock(_sendLock)
            {
                if(_pendingSendBuffers.Count > 0)
                {
                    SydanoLogger.SydanoLogInfo("ChatCore", "Swap Send Buffer");
                    SwapSendBuffer();
                }
            }

            if(_activeSendBuffers.Count > 0)
            {
                try
                {
                    foreach(ArraySegment<byte> buffer in _activeSendBuffers)
                    {
                        if (buffer.Count > 0)
                        {
                            // Each segment is created with offset 0, so writing from index 0 for
                            // Count bytes sends exactly the queued bytes.
                            _sslStream.Write(buffer.Array, 0, buffer.Count);
                        }
                    }
                    SydanoLogger.SydanoLogInfo("ChatCore", "Send Finished");
                }
                catch(Exception ex)
                {
                    LoggerSingleton<Logger>.Error(ex.ToString());
                }
                // Cleared even after a write error, so failed messages are dropped and not
                // retried.
                _activeSendBuffers.Clear();
            }

            // The exit check comes after the flush, so messages queued before StopChatService are
            // still attempted once.
            if(signaledHandle == 0)
                break;
        }
    }
    
    void SwapSendBuffer()
    {
        // Exchanges the two list references instead of copying their entries; the caller holds
        // _sendLock.
        List<ArraySegment<byte>> tempList = _activeSendBuffers;

        _activeSendBuffers =  _pendingSendBuffers;
        _pendingSendBuffers = tempList;
    }
    
    public void DoSendMessage(string messageContent)
    {        
        SydanoLogger.SydanoLogInfo("ChatCore", "Begin Send Chat Message.");
        using (MemoryStream stream = new MemoryStream())
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            // Writing a byte array with BinaryWriter adds no length prefix, so the stream holds
            // only the encoded text.
            writer.Write(Encoding.Default.GetBytes(messageContent));
            // The end position equals the encoded byte count, which is needed because GetBuffer
            // may return a larger array.
            int length = (int)writer.Seek(0, SeekOrigin.End);

            lock (_sendLock)
            {
                // The segment keeps the stream's internal array; the send thread reads it after
                // this using block has disposed the stream.
                _pendingSendBuffers.Add(new ArraySegment<byte>(stream.GetBuffer(), 0, length));
                _messageWaiting.Set();
            }
            SydanoLogger.SydanoLogInfo("ChatCore", "Finished Send Chat Message. ");
        }
    }
}

/*
 * Opens the TLS connection to the edge server as a small sub-state machine that UpdateState
 * advances once per call. It cleans any old connection, waits until the socket is gone or
 * disconnected, then starts connecting exactly once and idles while the asynchronous callbacks
 * run. StartConnect resolves the host and begins the TCP connect, ConnectedAndTLS completes it and
 * begins the TLS handshake, and ConnectCallback finishes the handshake, starts sending and
 * reading, and asks to move to GS_SelectServer. A failure at any of these steps cleans the
 * connection, stores error 601 and asks for GS_Error. The two callbacks run on thread-pool
 * threads, not on the thread that calls UpdateState.
 */
using System;
using System.Security.Cryptography.X509Certificates;

using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Net.Security;


/// <summary>
/// Connecting state, this is used when start connect to server
/// </summary>
public class SydanoStateConnecting : SydanoStateBase
{
    /// <summary>
    /// Holds the resolved edge address and is not reset between attempts. If both lookups in
    /// StartConnect fail, it keeps the previous attempt's address, or stays null on the first
    /// attempt; then BeginConnect throws and the error path records 601.
    /// </summary>
    IPAddress ipAddress;


    private enum SUB_STATE : int
    {
        SS_CLEAN = 0,
        SS_WAITING,
        SS_CONNECT,
        SS_CONNECTING,
    }


    SUB_STATE _substate;

    public SydanoStateConnecting()
    {
        _currentState = SydanoCore.SydanoStates.GS_Connecting;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        _canSendMessage = false;
        _substate = SUB_STATE.SS_CLEAN;
    }

    public override void UpdateState()
    {
        base.UpdateState();

        switch (_substate)
        {
            case SUB_STATE.SS_CLEAN:

                SydanoCore.Instance().CleanConnection(StateName);

                _substate = SUB_STATE.SS_WAITING;
                break;
            case SUB_STATE.SS_WAITING:
                if (SydanoCore.Instance().Socket == null || !SydanoCore.Instance().Socket.Connected)
                {
                    _substate = SUB_STATE.SS_CONNECT;
                }
                break;
            case SUB_STATE.SS_CONNECT:
                // The sub-state moves on before StartConnect runs, so later ticks never start a
                // second connect, whether this attempt succeeds or fails.
                _substate = SUB_STATE.SS_CONNECTING;

                StartConnect();
                break;
            case SUB_STATE.SS_CONNECTING:

                break;
  
        }
    }

    void StartConnect()
    {
        try
        {
            // Takes the first resolved address of any family. A lookup failure or an empty list
            // (index out of range) falls through to the IPv4-only search below.
            ipAddress = Dns.GetHostEntry(SydanoUtils.GetEdgeServerAddress()).AddressList[0];
        }
        catch (Exception)
        {
            IPHostEntry ipHostInfo = null;
            try
            {
                ipHostInfo = Dns.GetHostEntry(SydanoUtils.GetEdgeServerAddress());
            }
            catch (Exception)
            {
            }
            if (ipHostInfo != null && ipHostInfo.AddressList != null)
            {
                foreach (var addr in ipHostInfo.AddressList)
                {
                    if (addr.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ipAddress = addr;
                        break;
                    }
                }
            }
        }

        try
        {
            SydanoLogger.SydanoLogInfo(StateName, "Begin TCP Client");
            SydanoCore.Instance().Socket = new TcpClient();

            SydanoLogger.SydanoLogInfo(StateName, "Begin Connect To TLS!");
            // Completion comes back on ConnectedAndTLS, and this state is passed only as the async
            // state object.
            SydanoCore.Instance().Socket.BeginConnect(ipAddress, SydanoUtils.GetEdgeServerPort(), new AsyncCallback(ConnectedAndTLS), this);
        }
        catch (SocketException e)
        {
            SydanoLogger.SydanoLogInfo(StateName, "Catch Socket Exception!", e.ErrorCode);
            //update error info
            SydanoCore.Instance().CleanConnection(StateName);
            SydanoStateBase._lastErrorCode = 601;
            _canChangeState = true;
            _nextState = SydanoCore.SydanoStates.GS_Error;
        }
        catch (Exception)
        {
            SydanoCore.Instance().CleanConnection(StateName);
            SydanoStateBase._lastErrorCode = 601;
            _canChangeState = true;
            _nextState = SydanoCore.SydanoStates.GS_Error;
        }
    }

    void ConnectedAndTLS(IAsyncResult ar)
    {

        //Begin TLS 
        try
        {
            SydanoCore.Instance().Socket.EndConnect(ar);
            SydanoLogger.SydanoLogInfo(StateName, "TLS Connect is complete!");
            SydanoLogger.SydanoLogInfo(StateName, "SSL Stream is start!");
            // leaveInnerStreamOpen is false, so closing the SslStream also closes the socket's
            // network stream. No validation callback is given, so the server certificate is
            // checked against the host name passed on the next line.
            SydanoCore.Instance().Stream = new SslStream(SydanoCore.Instance().Socket.GetStream(), false);
            SydanoCore.Instance().Stream.BeginAuthenticateAsClient(SydanoUtils.GetEdgeServerAddress(), new AsyncCallback(ConnectCallback), this);
        }
        catch (Exception)
        {
            SydanoCore.Instance().CleanConnection(StateName);
            //update error info
            SydanoStateBase._lastErrorCode = 601;
            _canChangeState = true;
            _nextState = SydanoCore.SydanoStates.GS_Error;
            SydanoLogger.SydanoLogInfo(StateName, "SSL Stream is failed!", SydanoStateBase._lastErrorCode);
        }

        SydanoLogger.SydanoLogInfo(StateName, "SSL Stream is Complete!");       
    }

    void ConnectCallback(IAsyncResult ar)
    {
        try
        {
            SydanoCore.Instance().Stream.EndAuthenticateAsClient(ar);
        }
        catch (Exception)
        {
            SydanoCore.Instance().CleanConnection(StateName);
            SydanoStateBase._lastErrorCode = 601;
            _canChangeState = true;
            _nextState = SydanoCore.SydanoStates.GS_Error;
            return;
        }

        SydanoCore.Instance().SendThread = new Thread(SydanoCore.Instance().SendThreadProc);
        SydanoCore.Instance().SendThread.Name = "SendThread";
        SydanoCore.Instance().SendThread.Start();

        SydanoCore.Instance().StartHeaderRead(false);

        _canChangeState = true;
        _nextState = SydanoCore.SydanoStates.GS_SelectServer;
    }
}

/*
 * Selects a game server after the TLS connection is up and reports the finished login. On entry it
 * calls OnSelectServerInputDelegate. UpdateState then polls SydanoConfigs.ServerName, builds and
 * sends one SSRE message with device, session, server and check data, and waits for
 * OnSelectServerFinished. That callback picks GS_Connected with the reply payload, or GS_Error
 * with code 644. A non-empty payload is passed to OnSydanoLoginDelegate as success only on exit,
 * so the caller hears of the login after the server is chosen.
 */
using System.Collections;


/// <summary>
/// This state start server selection
/// </summary>
public class SydanoStateSelectServer : SydanoStateBase
{
    private enum SubState : int
    {
        GSSS_WAITING_SELECT,
        GSSS_SEND_CGS,
        GSSS_WAITING_CGS,
    }

    SubState _subState;

    private string _resultString = string.Empty;

    public SydanoStateSelectServer()
    {
        _currentState = SydanoCore.SydanoStates.GS_SelectServer;
    }

    public override void OnEnter()
    {
        base.OnEnter();

        _canSendMessage = false;
        _canChangeState = false;

        _resultString = string.Empty;
      
        // This CloseBlock and the OpenBlock called once a name appears bracket the wait for the
        // server choice.
        _subState = SubState.GSSS_WAITING_SELECT;    
        SydanoCore.Instance().CloseBlock();
        // The delegate is expected to set SydanoConfigs.ServerName. UpdateState polls for that
        // value.
        SydanoCore.Instance().OnSelectServerInputDelegate();
    }

    public override void OnExit()
    {
        base.OnExit();

        if (!string.IsNullOrEmpty(_resultString))
        {
            SydanoCore.Instance().OnSydanoLoginDelegate(true, _resultString);
        }

     }

    public override void UpdateState()
    {
        base.UpdateState();

        switch (_subState)
        {
            case SubState.GSSS_WAITING_SELECT:
                {
                    // Any non-empty ServerName ends the wait. A name left from an earlier
                    // selection therefore lets the first tick proceed without the delegate setting
                    // a new one.
                    if (!string.IsNullOrEmpty(SydanoConfigs.ServerName))
                    {
                        SydanoCore.Instance().OpenBlock();
                        
                        SydanoLogger.SydanoLogInfo(StateName, "Server has selected to " + SydanoConfigs.ServerName);
                        
                        _subState = SubState.GSSS_SEND_CGS;
                    }
                }
                break;
            case SubState.GSSS_SEND_CGS:
                {
                    SydanoLogger.SydanoLogInfo(StateName, "Send SelectServer message to server");
                    //Send select server message
                    Hashtable payloadSS = new Hashtable();
                    payloadSS.Add(SydanoConfigs.SydaNo_Client_Param_DeviceId, UnityEngine.SystemInfo.deviceUniqueIdentifier);
                    payloadSS.Add(SydanoConfigs.SydaNo_Client_Param_SessionId, SydanoConfigs.SessionId);
                    payloadSS.Add(SydanoConfigs.SydaNo_Client_Param_ServerName, SydanoConfigs.ServerName);
                    payloadSS.Add(SydanoConfigs.SydaNo_Client_Param_BinMD5, HackValidator.Instance.BinValidtionMark);
            
                    //generate md5 list  
                    payloadSS.Add(SydanoConfigs.SydaNo_Client_Param_DLLList, HackValidator.GetDYLDList());

                    // The reply is delivered to OnSelectServerFinished. The sub-state moves to
                    // waiting right after, so the message is sent only once.
                    BnMessage messageSS = new BnMessage(SydanoJson.jsonEncode(payloadSS), BnMessage.BnMessageType.SSRE, OnSelectServerFinished);
                     SydanoCore.Instance().Send(messageSS);
                    
                    _subState = SubState.GSSS_WAITING_CGS;
                }
                break;
            case SubState.GSSS_WAITING_CGS:
                    break;
        }      
    }

    private void OnSelectServerFinished(BnMessage message)
    {
        SydanoLogger.SydanoLogInfo(StateName, "SelectServer finished with message " + message.GetBnMessageLogInfo());

        _canChangeState = true;        

        if (message.IsMessageSuccess())
        {
            _resultString = message.RecvPayload;
            _nextState = SydanoCore.SydanoStates.GS_Connected;
        }
        else
        {
            // Any failed reply is recorded as 644, which GS_Error reports to OnSydanoLoginDelegate
            // as a failed login before returning to Init.
            SydanoStateBase._lastErrorCode = 644;
            _nextState = SydanoCore.SydanoStates.GS_Error;
        }
    }

}

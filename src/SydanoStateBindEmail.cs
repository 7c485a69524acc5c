/*
 * Binds an email account to the current session. On entry it posts a bind request built from the
 * stored username, password, session id and email, then waits for the callback. Success keeps the
 * response and allows GS_Connecting, while failure reads the response as an error code and allows
 * GS_Error. On exit a pending request is aborted, and a kept response is handed to the default
 * account-info handler.
 */
using UnityEngine;
using System.Collections;

public class SydanoStateBindEmail:SydanoStateBase
{
    SydanoHttplib.HttpRequest _curRequest;

    string _resultString = string.Empty;

    public SydanoStateBindEmail()
    {
        _currentState = SydanoCore.SydanoStates.GS_BindEmail;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        _canSendMessage = false;
        // State changes stay blocked until OnRequestFinished decides the next state.
        _canChangeState = false;
        _resultString = string.Empty;

        SendAuthRequest();
    }

    public override void OnExit()
    {
        base.OnExit();

        if (_curRequest != null)
        {
            _curRequest.isAbort = true;
            _curRequest = null;
        }

        if (!string.IsNullOrEmpty(_resultString))
        {
		    // Unlike the login states, the bind result goes to the default delegate rather than to
		    // SydanoCore.
		    SydanoDefaultDelegates.OnProcessAccountLoginInfoDefault(_resultString);
        }
    }

    public void SendAuthRequest()
    {
        string requestURL = SydanoUtils.LoginServerAddress + SydanoConfigs.SydaNo_ClientRequest_BindAccout;
        SydanoLogger.SydanoLogInfo(StateName, "Send Email User Bind Request to " + requestURL);

        //generate body
        Hashtable source = new Hashtable();
        // The email goes in a separate source table that is passed as the bind request's extra
        // account information.
        source [SydanoConfigs.SydaNo_Client_Param_AccountInfo_Email] = SydanoConfigs.Email;
        Hashtable param = SydanoUtils.GenerateBindParam(SydanoConfigs.Username, SydanoConfigs.SydaNo_Client_LoginType_Email, SydanoConfigs.Password, SydanoConfigs.SessionId, source);

        _curRequest = SydanoHttplib.Request(requestURL, param, OnRequestFinished, 10);
        return;
    }

    void OnRequestFinished(bool success, string responseStr)
    {
        SydanoLogger.SydanoLogInfo(StateName, "Bind Email Finished, Message is " + responseStr);
        if (success)
        {
            _resultString = responseStr;

            _canChangeState = true;
            this._nextState = SydanoCore.SydanoStates.GS_Connecting;

            SydanoLogger.SydanoLogInfo(StateName, "Bind Email Success, Message");
        }
        else
        {
            // On failure the response text holds the numeric error code.
            _lastErrorCode = int.Parse(responseStr);
            _resultString = string.Empty; 
            _canChangeState = true;
            this._nextState = SydanoCore.SydanoStates.GS_Error;
            SydanoLogger.SydanoLogInfo(StateName, "Bind Email Failed, with error code", _lastErrorCode);
        }

    }

}

/*
 * Works like the auto-login state, except that it first tells SydanoCore to clean up the current
 * connection and then requests a fresh login with the stored auto-login parameters. Entry blocks
 * messages and state changes until the request's callback chooses GS_Connecting on success or
 * GS_Error on failure. On exit a pending request is aborted and a kept response goes to
 * SydanoCore.OnProcessAccountLoginInfo.
 */
using UnityEngine;
using System.Collections;

public class SydanoStateAutoRelogin:SydanoStateBase
{
    SydanoHttplib.HttpRequest _curRequest;

    string _resultString = string.Empty;

    public SydanoStateAutoRelogin()
    {
        _currentState = SydanoCore.SydanoStates.GS_AutoRelogin;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        _canSendMessage = false;
        _canChangeState = false;
        _resultString = string.Empty;

        // The old connection is cleared before the new login request is sent.
        SydanoCore.Instance().CleanConnection(StateName);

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
		    SydanoCore.Instance().OnProcessAccountLoginInfo(_resultString);
        }
    }

    public void SendAuthRequest()
    {
        string requestURL = SydanoUtils.LoginServerAddress + SydanoConfigs.SydaNo_ClientRequest_LoginAccout;
        SydanoLogger.SydanoLogInfo(StateName, "Send Autologin User Login Request to " + requestURL);
        //generate body
        Hashtable param = SydanoUtils.GenerateAutoLoginParam();

        _curRequest = SydanoHttplib.Request(requestURL, param, OnRequestFinished, 10);
    }

    void OnRequestFinished(bool success, string responseStr)
    {
        SydanoLogger.SydanoLogInfo(StateName, "Auto relogin Finished, Message is " + responseStr);
        if (success)
        {
            _resultString = responseStr;

            _canChangeState = true;
            this._nextState = SydanoCore.SydanoStates.GS_Connecting;

            SydanoLogger.SydanoLogInfo(StateName, "Auto relogin Success, Message");
        }
        else
        {
            // On failure the response text holds the numeric error code, and clearing the result
            // stops the exit handler from processing it.
            _lastErrorCode = int.Parse(responseStr);
            _resultString = string.Empty; 
            _canChangeState = true;
            this._nextState = SydanoCore.SydanoStates.GS_Error;
            SydanoLogger.SydanoLogInfo(StateName, "Auto relogin Failed, with error code", _lastErrorCode);
        }

    }

}

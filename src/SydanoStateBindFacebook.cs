/*
 * Binds a Facebook account to the current session in a chain of callbacks: it initialises the
 * Facebook SDK if needed, logs in if needed, and then posts a bind request that uses the Facebook
 * user id and access token as credentials. A failed Facebook login goes straight to GS_Error
 * without any request being sent. After the bind request, success keeps the response and allows
 * GS_Connecting, and failure reads the response as an error code and allows GS_Error. On exit a
 * pending request is aborted and a kept response goes to the default account-info handler.
 */
using UnityEngine;
using System.Collections;

public class SydanoStateBindFacebook:SydanoStateBase
{
    string _resultString = string.Empty;

    SydanoHttplib.HttpRequest _curRequest;

    public SydanoStateBindFacebook()
    {
        _currentState = SydanoCore.SydanoStates.GS_BindFacebook;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        _canSendMessage = false;
        _canChangeState = false;
        _resultString = string.Empty;
        LoginFacebookSNS();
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
		    SydanoDefaultDelegates.OnProcessAccountLoginInfoDefault(_resultString);
        }
    }

    void LoginFacebookSNS()
    {
        SydanoLogger.SydanoLogInfo(StateName, "Start Login To Facebook And Get User Info");

        if (FB.IsInitialized)
        {
            SydanoLogger.SydanoLogInfo(StateName, "Facebook has initialized, start login");
            // When the SDK is already initialised, the callback is called directly so both paths
            // continue in the same way.
            OnFacebookInitComplete();
        }
        else
        {
            SydanoLogger.SydanoLogInfo(StateName, "Facebook not initialized, start init");
            FB.Init(OnFacebookInitComplete);
        }
    }

    private void OnFacebookInitComplete()
    {
        SydanoLogger.SydanoLogInfo(StateName, "Facebook init finished, start login");
        if (FB.IsLoggedIn)
        {
            SydanoLogger.SydanoLogInfo(StateName, "Facebook has logined, start request");
            // When the user is already logged in, an empty result with no error is passed, so the
            // same login callback runs and moves on to the bind request.
            FBResult result = new FBResult(string.Empty, null);
            OnFacebookSNSLogin(result);
        }
        else
        {
            SydanoLogger.SydanoLogInfo(StateName, "Facebook not logined, start login");
            FB.Login(string.Empty, OnFacebookSNSLogin);
        }

    }
        

    void OnFacebookSNSLogin(FBResult result)
    {
        SydanoLogger.SydanoLogInfo(StateName, "Facebook login finished , error is " + result.Error);
        // Either a reported error or a login that did not take hold counts as failure, which sets
        // error code 606 and allows the move to GS_Error.
        if (!string.IsNullOrEmpty(result.Error) || !FB.IsLoggedIn)
        {
            SydanoLogger.SydanoLogInfo(StateName, "Get Facebook User Info Failed", 605);
            _canChangeState = true;
            _lastErrorCode = 606;
            this._nextState = SydanoCore.SydanoStates.GS_Error;
        }
        else
        {
            SydanoLogger.SydanoLogInfo(StateName, "Get Facebook User Info Success");
            
            //make fb request start here, and change state after request finished
            SendAuthRequest();
        }
    }

    public void SendAuthRequest()
    {
        string requestURL = SydanoUtils.LoginServerAddress + SydanoConfigs.SydaNo_ClientRequest_BindAccout;
        SydanoLogger.SydanoLogInfo(StateName, "Send Facebook User Bind Request to " + requestURL);

        // Facebook binds send no extra source table; the user id and access token take the place
        // of the username and password.
        Hashtable param = SydanoUtils.GenerateBindParam(FB.UserId, SydanoConfigs.SydaNo_Client_LoginType_Facebook, FB.AccessToken, SydanoConfigs.SessionId, null);

        _curRequest = SydanoHttplib.Request(requestURL, param, OnRequestFinished, 10);
        return;
    }

    void OnRequestFinished(bool success, string responseStr)
    {
        SydanoLogger.SydanoLogInfo(StateName, "Bind Facebook Finished, Message is " + responseStr);
        if (success)
        {
            _resultString = responseStr;

            _canChangeState = true;
            this._nextState = SydanoCore.SydanoStates.GS_Connecting;

            SydanoLogger.SydanoLogInfo(StateName, "Bind Facebook Success, Message");
        }
        else
        {
            // On failure the response text holds the numeric error code.
            _lastErrorCode = int.Parse(responseStr);
            _resultString = string.Empty; 
            _canChangeState = true;
            this._nextState = SydanoCore.SydanoStates.GS_Error;
            SydanoLogger.SydanoLogInfo(StateName, "Bind Facebook Failed, with error code", _lastErrorCode);
        }

    }

}

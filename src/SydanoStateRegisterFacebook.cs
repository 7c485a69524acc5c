/*
 * Registers the current Facebook user with the login server on entry; this is the state the
 * Facebook login moves to when its request answers 450. It reads FB.UserId and FB.AccessToken
 * straight from the SDK, so it relies on the SDK session left by the login state. Success keeps
 * the response and moves to GS_Connecting, while failure parses the response into _lastErrorCode
 * and moves to GS_Error. On exit a pending request is aborted, and a kept response goes to
 * OnProcessAccountLoginInfo.
 */
using static SydanoHttplib;


/// <summary>
/// This state handle the work of facebook registration
/// </summary>
public class SydanoStateRegisterFacebook : SydanoStateBase
{
    private HttpRequest _curRequest;
    private string _resultString = string.Empty;

    public SydanoStateRegisterFacebook()
    {
        _currentState = SydanoCore.SydanoStates.GS_RegisterSNSFacebook;
    }

    public override void OnEnter()
    {
        base.OnEnter();

        _canSendMessage = false;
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
            SydanoCore.Instance().OnProcessAccountLoginInfo(_resultString);
        }
    }

    public void SendAuthRequest()
    {
        var url = SydanoUtils.LoginServerAddress + SydanoConfigs.SydaNo_ClientRequest_RegisterAccout;

        SydanoLogger.SydanoLogInfo(StateName, "Send Facebook User Register Request to " + url);

        // Unlike the email registration, no extra account-info table is passed: only the id, the
        // login type and the token.
        var postData = SydanoUtils.GenerateRegisterParam(FB.UserId, SydanoConfigs.SydaNo_Client_LoginType_Facebook, FB.AccessToken);

        _curRequest = SydanoHttplib.Request(url, postData, OnRequestFinished, 10);
    }

    private void OnRequestFinished(bool success, string responseStr)
    {
        
        SydanoLogger.SydanoLogInfo(StateName, "Register Facebook User Finished, Message is " + responseStr);

        if (success)
        {
            // Kept for OnExit, so the account info is processed only when the machine leaves this
            // state.
            _resultString = responseStr;
            _canChangeState = true;
            _nextState = SydanoCore.SydanoStates.GS_Connecting;

            SydanoLogger.SydanoLogInfo(StateName, "Register Success As Facebook User");
        }
        else
        {
            _resultString = string.Empty;
            _canChangeState = true;
            SydanoStateBase._lastErrorCode = int.Parse(responseStr);
            _nextState = SydanoCore.SydanoStates.GS_Error;

            SydanoLogger.SydanoLogInfo(StateName, "Facebook User Register Failed, with error code", SydanoStateBase._lastErrorCode);
        }        
    }
}

/*
 * Registers a new email account with the login server as soon as the state is entered, sending the
 * configured username, password and email. The request callback chooses the next state. Success
 * keeps the response and moves to GS_Connecting, while failure reads the response as an error code
 * for GS_Error. On exit a pending request is aborted, and a kept success response goes to
 * OnProcessAccountLoginInfo, the same handling the login states use.
 */
using System.Collections;

//http plugin
using static SydanoHttplib;


/// <summary>
/// This state do the work of email registe 
/// </summary>
public class SydanoStateRegisterEmail : SydanoStateBase
{
    private HttpRequest _curRequest;
    private string _resultString = string.Empty;

    public SydanoStateRegisterEmail()
    {
        _currentState = SydanoCore.SydanoStates.GS_RegisterEmail;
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

        SydanoLogger.SydanoLogInfo(StateName, "Send Email User Register Request to " + url);

        // The email goes in a separate account-info table under its own parameter key, next to the
        // username and password.
        Hashtable accountInfo = new Hashtable();
        accountInfo[SydanoConfigs.SydaNo_Client_Param_AccountInfo_Email] = SydanoConfigs.Email;
        var postData = SydanoUtils.GenerateRegisterParam(SydanoConfigs.Username, SydanoConfigs.SydaNo_Client_LoginType_Email, SydanoConfigs.Password, accountInfo);

        _curRequest = SydanoHttplib.Request(url, postData, OnRequestFinished, 10);
    } 

    private void OnRequestFinished(bool success, string responseStr)
    {
        SydanoLogger.SydanoLogInfo(StateName, "Register Email User Finished, Message is " + responseStr);

        if (success)
        {

            _resultString = responseStr;
            _canChangeState = true;
            _nextState = SydanoCore.SydanoStates.GS_Connecting;

            SydanoLogger.SydanoLogInfo(StateName, "Register Success As Email User");
        }
        else
        {
            _resultString = string.Empty;
            _canChangeState = true;
            // A failing response is parsed as the error code. For example, "604" leads GS_Error to
            // report failure to the login delegate and return to Init.
            SydanoStateBase._lastErrorCode = int.Parse(responseStr);
            _nextState = SydanoCore.SydanoStates.GS_Error;

            SydanoLogger.SydanoLogInfo(StateName, "Email User Register Failed, with error code", SydanoStateBase._lastErrorCode);
        }        
    }
}

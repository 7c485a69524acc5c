//http plugin
using static SydanoHttplib;




public class SydanoStateLoginGuest : SydanoStateBase
{
    private HttpRequest _curRequest;
    private string _resultString = string.Empty;

    public SydanoStateLoginGuest()
    {
        _currentState = SydanoCore.SydanoStates.GS_LoginGuest;
    }

    /// <summary>
    /// Sends the guest login on entry. Only OnRequestFinished allows leaving, with the next state
    /// it picks.
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();
        _canSendMessage = false;
        _canChangeState = false;

        _resultString = string.Empty;

        SendAuthRequest();
    }

    /// <summary>
    /// Aborts an unfinished request, then processes the stored login response if the login
    /// succeeded. The failure paths clear it first.
    /// </summary>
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

    /// <summary>
    /// The device's unique identifier is the account name, sent with the device-id login type and
    /// an empty password.
    /// </summary>
    public void SendAuthRequest()
    {       
        var url = SydanoUtils.LoginServerAddress + SydanoConfigs.SydaNo_ClientRequest_LoginAccout;

        SydanoLogger.SydanoLogInfo(StateName, "Send Guest Login Request to " + url);

        //Compose static post data
        var postData = SydanoUtils.GenerateLoginParam(UnityEngine.SystemInfo.deviceUniqueIdentifier, SydanoConfigs.SydaNo_Client_LoginType_DeviceId, string.Empty);

        //Setup http request
        _curRequest = SydanoHttplib.Request(url, postData, OnRequestFinished, 10);
    }


    private void OnRequestFinished(bool success, string responseStr)
    {
        
        SydanoLogger.SydanoLogInfo(StateName, "Guest Login Finished, Message is " + responseStr);

        if (success)
        {
            // The response text is kept until OnExit, where it is passed to
            // OnProcessAccountLoginInfo.
            _resultString = responseStr;
            _canChangeState = true;
            _nextState = SydanoCore.SydanoStates.GS_Connecting;

            SydanoLogger.SydanoLogInfo(StateName, "Login Success As Guest");
        }
        else
        {

            // Exact match on "430" before parsing: this code moves to GS_RegisterGuest, which
            // registers the same device identifier. Any other code, for example "405", is parsed
            // into _lastErrorCode and handled by GS_Error.
            if (responseStr == 430.ToString())
            {

                _resultString = string.Empty;
                _canChangeState = true;
                _nextState = SydanoCore.SydanoStates.GS_RegisterGuest;

                SydanoLogger.SydanoLogInfo(StateName, "Guest Not Registed, Go to auto registe", 430);
            }
            else
            {
                SydanoStateBase._lastErrorCode = int.Parse(responseStr);

                _resultString = string.Empty;
                _canChangeState = true;
                _nextState = SydanoCore.SydanoStates.GS_Error;

                SydanoLogger.SydanoLogInfo(StateName, "Guest Login Failed, with error code", SydanoStateBase._lastErrorCode);
            }
            
        }        
    }
}

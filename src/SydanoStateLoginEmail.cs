//http plugin
using static SydanoHttplib;



public class SydanoStateLoginEmail : SydanoStateBase
{    
    private HttpRequest _curRequest;
    private string _resultString = string.Empty;

    public SydanoStateLoginEmail()
    {
        _currentState = SydanoCore.SydanoStates.GS_LoginEmail;
    }

    /// <summary>
    /// Sends the login request as soon as the state is entered. The outcome arrives through
    /// OnRequestFinished, which is the only place that allows leaving.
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
    /// Aborts a request that is still in flight, then passes a stored successful response to
    /// OnProcessAccountLoginInfo. Failures clear _resultString, so account info is processed only
    /// after a successful login and only once the state is left.
    /// </summary>
    public override void OnExit()
    {
        base.OnExit();

        if (_curRequest != null)
        {
            _curRequest.isAbort = true;
            _curRequest = null;
        }

        if(!string.IsNullOrEmpty(_resultString))
        {
            SydanoCore.Instance().OnProcessAccountLoginInfo(_resultString);
        }
    }


    public void SendAuthRequest( )
    {
        var url = SydanoUtils.LoginServerAddress + SydanoConfigs.SydaNo_ClientRequest_LoginAccout;

        SydanoLogger.SydanoLogInfo(StateName, "Send Email User Login Request to " + url);

        //Compose static post data
        var postData = SydanoUtils.GenerateLoginParam(SydanoConfigs.Username,SydanoConfigs.SydaNo_Client_LoginType_Email,SydanoConfigs.Password);


        //Setup http request
        _curRequest = SydanoHttplib.Request(url, postData, OnRequestFinished, 10);
    }

    private void OnRequestFinished(bool success, string responseStr)
    {
        
        SydanoLogger.SydanoLogInfo(StateName, "Login Email User Finished, Message is " + responseStr);

        if (success)
        {
            _resultString = responseStr;
            _canChangeState = true;
            _nextState = SydanoCore.SydanoStates.GS_Connecting;

            SydanoLogger.SydanoLogInfo(StateName, "Login Success As Email User");
        }
        else
        {
            _resultString = string.Empty;
            _canChangeState = true;
            // On failure the response body is read as the error code that GS_Error dispatches on.
            // For example, "405" makes Error report failure to the login delegate and return to
            // Init.
            SydanoStateBase._lastErrorCode = int.Parse(responseStr);
            _nextState = SydanoCore.SydanoStates.GS_Error;

            SydanoLogger.SydanoLogInfo(StateName, "Email User Login Failed, with error code", SydanoStateBase._lastErrorCode);
        }        
    }
}

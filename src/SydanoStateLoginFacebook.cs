//http plugin
using static SydanoHttplib;


/// <summary>
/// This state do the work of facebook login  
/// </summary>
public class SydanoStateLoginFacebook : SydanoStateBase
{
    private HttpRequest _curRequest;
    private string _resultString = string.Empty;

    public SydanoStateLoginFacebook()
    {
        _currentState = SydanoCore.SydanoStates.GS_LoginSNSFacebook;
    }

    /// <summary>
    /// Starts the Facebook step chain: SDK init if needed, SDK login if needed, then the server
    /// login request. Each step continues from the previous step's callback, and any of them can
    /// end the state.
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();

        _canSendMessage = false;
        _canChangeState = false;

        LoginFacebookSNS();
    }

    /// <summary>
    /// Aborts a pending request and hands a successful response to OnProcessAccountLoginInfo on the
    /// way out. An unregistered user (450) or any failure leaves _resultString empty, so nothing is
    /// processed.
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


    private void LoginFacebookSNS()
    {
        SydanoLogger.SydanoLogInfo(StateName, "Start Login To Facebook And Get User Info");

        // When the SDK is already initialized, the init callback is called directly, so both paths
        // continue in OnFacebookInitComplete.
        if (FB.IsInitialized)
        {
            SydanoLogger.SydanoLogInfo(StateName, "Facebook has initialized, start login");

            OnFacebookInitComplete();
        }
        else
        {
            SydanoLogger.SydanoLogInfo(StateName, "Facebook not initialized, start init");
            FB.Init(this.OnFacebookInitComplete);
        }

    }

    private void OnFacebookInitComplete()
    {
        SydanoLogger.SydanoLogInfo(StateName, "Facebook init finished, start login");

        //this is a small magic. If you have already log , then please do not duplicate login, and triger the logined callback again
        if (FB.IsLoggedIn)
        {
            SydanoLogger.SydanoLogInfo(StateName, "Facebook has logined, start request");

            // An already logged-in session skips FB.Login. An empty result is built so that the
            // same handler as a real login runs, and that handler then checks FB.IsLoggedIn
            // itself.
            FBResult result = new FBResult(string.Empty, null);
            OnFacebookSNSLogin(result);
        }
        else
        {
            SydanoLogger.SydanoLogInfo(StateName, "Facebook not logined, start login");


            FB.Login(string.Empty, OnFacebookSNSLogin);
        }
    }

    private void OnFacebookSNSLogin(FBResult result)
    {
        SydanoLogger.SydanoLogInfo(StateName, "Facebook login finished , error is "+result.Error);

        // A login that returns no error text but leaves FB.IsLoggedIn false also counts as a
        // failure and is recorded as 605.
        if (!string.IsNullOrEmpty(result.Error) || !FB.IsLoggedIn)
        {
                SydanoLogger.SydanoLogInfo(StateName, "Get Facebook User Info Failed", 605);
                _canChangeState = true;
                SydanoStateBase._lastErrorCode = 605;
                _nextState = SydanoCore.SydanoStates.GS_Error;
                return;
        }

        SydanoLogger.SydanoLogInfo(StateName, "Get Facebook User Info Success");
        SendAuthRequest();
    }

    /// <summary>
    /// Sends the Facebook user id and access token as credentials. It runs only after
    /// OnFacebookSNSLogin has confirmed the SDK session.
    /// </summary>
    public void SendAuthRequest()
    {
        var url = SydanoUtils.LoginServerAddress + SydanoConfigs.SydaNo_ClientRequest_LoginAccout;

        SydanoLogger.SydanoLogInfo(StateName, "Send Facebook User Login Request to " + url);

        // Login and registration send the same Facebook user id and access token, but to different
        // endpoints, each with its own parameters.
        var postData = SydanoUtils.GenerateLoginParam(FB.UserId,SydanoConfigs.SydaNo_Client_LoginType_Facebook,FB.AccessToken);

        _curRequest = SydanoHttplib.Request(url, postData, OnRequestFinished, 10);
    }

    private void OnRequestFinished(bool success, string responseStr)
    {
        SydanoLogger.SydanoLogInfo(StateName, "Facebook User Login Finished, Message is " + responseStr);

        if (success)
        {
            _resultString = responseStr;
            _canChangeState = true;
            _nextState = SydanoCore.SydanoStates.GS_Connecting;


            SydanoLogger.SydanoLogInfo(StateName, "Login Success As Facebook User");


        }        
        else
        {
            // The raw response is compared with "450" before any parsing. "450" moves to
            // GS_RegisterSNSFacebook, which registers with the same FB.UserId and FB.AccessToken.
            // Any other code, such as "451", is parsed and sent to GS_Error, where it is reported
            // to the login delegate.
            if (responseStr == 450.ToString())
            {
                _resultString = string.Empty;
                _canChangeState = true;
                _nextState = SydanoCore.SydanoStates.GS_RegisterSNSFacebook;

                SydanoLogger.SydanoLogInfo(StateName, "Facebook User Not Registed, Go to auto registe", 450);
            }    
            else
            {
                SydanoStateBase._lastErrorCode = int.Parse(responseStr);

                _resultString = string.Empty;
                _canChangeState = true;
                _nextState = SydanoCore.SydanoStates.GS_Error;

                SydanoLogger.SydanoLogInfo(StateName, "Facebook User Login Failed, with error code", SydanoStateBase._lastErrorCode);
            }
        }  
    }
}

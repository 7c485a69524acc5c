//http plugin
using static SydanoHttplib;


/// <summary>
/// This state do the work of qest registration
/// </summary>
public class SydanoStateRegisterGuest : SydanoStateBase
{
    private HttpRequest _curRequest;
    private string _resultString = string.Empty;

    public SydanoStateRegisterGuest()
    {
        _currentState = SydanoCore.SydanoStates.GS_RegisterGuest;
    }

    /// <summary>
    /// Registers this device as a guest account on entry. This is the state that guest login moves
    /// to on response 430.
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
    /// Aborts any unfinished request and processes the registration response only if it succeeded,
    /// since the failure branch clears it.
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
    /// Uses the same device identifier, device-id login type and empty password as the guest login,
    /// but posts to the register endpoint.
    /// </summary>
    public void SendAuthRequest()
    {
         var url = SydanoUtils.LoginServerAddress + SydanoConfigs.SydaNo_ClientRequest_RegisterAccout;

         SydanoLogger.SydanoLogInfo(StateName, "Send Guest Register Request to " + url);

        //Compose static post data
        var postData = SydanoUtils.GenerateRegisterParam(UnityEngine.SystemInfo.deviceUniqueIdentifier, SydanoConfigs.SydaNo_Client_LoginType_DeviceId, string.Empty);

        //Setup http request
        _curRequest = SydanoHttplib.Request(url, postData, OnRequestFinished, 10);
    } 


    private void OnRequestFinished(bool success, string responseStr)
    {
        
        SydanoLogger.SydanoLogInfo(StateName, "Register Guest Finishd, Message is " + responseStr);

        if (success)
        {
            _resultString = responseStr;
            _canChangeState = true;
            _nextState = SydanoCore.SydanoStates.GS_Connecting;

            SydanoLogger.SydanoLogInfo(StateName, "Register Success As Guest");
        }
        else
        {
            // Any failure, including another 430, is parsed into _lastErrorCode for GS_Error, so
            // registration never sends the machine back to guest login. 430 is not listed in
            // GS_Error, so it takes the default branch, which clears StartWith and calls the core
            // error delegate.
            SydanoStateBase._lastErrorCode = int.Parse (responseStr);

            _resultString = string.Empty;
            _canChangeState = true;
            _nextState = SydanoCore.SydanoStates.GS_Error;

            SydanoLogger.SydanoLogInfo(StateName, "Guest Register Failed, with error code", SydanoStateBase._lastErrorCode);
        }        
    }
}

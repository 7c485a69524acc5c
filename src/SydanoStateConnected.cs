using UnityEngine;



/// <summary>
/// Connected state, this is used when client is already connected and logined
/// </summary>
public class SydanoStateConnected : SydanoStateBase
{
    /// <summary>
    /// The state machine reads this value to identify the state.
    /// </summary>
    public SydanoStateConnected()
    {
        _currentState = SydanoCore.SydanoStates.GS_Connected;
    }

    /// <summary>
    /// Once connected, messages may be sent. The state never leaves on its own here: only a dropped
    /// socket or an external error moves it on.
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();

        _canSendMessage = true;
        _canChangeState = false;
        // This undoes the OpenBlock done when Init exits. The heartbeat starts only after the
        // connection and server selection have finished.
        SydanoCore.Instance().CloseBlock.Invoke();
        SydanoCore.Instance().StartHeartbeat();
    }

    public override void UpdateState()
    {
        base.UpdateState();
        // This is checked on every update. When the socket reports a disconnect, sending stops
        // before Relogin is called.
        if (!SydanoCore.Instance().Socket.Connected)
        {
            _canSendMessage = false;
            SydanoCore.Instance().Relogin();
            SydanoLogger.SydanoLogInfo(StateName, "Netwok disconnected as socket disconnected, try auto relogin");
        }
    }

    /// <summary>
    /// This interrupution happens when external has request
    /// </summary>
    public override bool OnExitWithExternalError(int errorCode, out SydanoCore.SydanoStates nextState)
    {
        bool result = false;
        // Codes 620 and 624 both go to the error state with auto relogin as the start type, so
        // Init restarts the login. Only 620 also replaces the login and server-selection delegates
        // with the automatic defaults.
        if (errorCode == 620)
        {
        // need to start auto connection procedure

            //saving error
            SydanoStateBase._lastErrorCode = 620;
            
            //change to error state
            nextState = SydanoCore.SydanoStates.GS_Error;


            //set try with
            SydanoCore.Instance().StartWith = SydanoCore.SydanoStartType.GST_AutoRelogin;

            //set user logic format
            SydanoCore.Instance().OnSydanoLoginDelegate = SydanoDefaultDelegates.OnAutoRetryDefault;
            // Without this swap, the relogin would reach server selection and call whatever input
            // delegate was set before.
            SydanoCore.Instance().OnSelectServerInputDelegate = SydanoDefaultDelegates.OnAutoSelectServer;


            result = true;
        }
        else if (errorCode == 624)
        {
            //start long time error process

            //saving error
            SydanoStateBase._lastErrorCode = 624;

            //change to error state
            nextState = SydanoCore.SydanoStates.GS_Error;

            //set try with
            SydanoCore.Instance().StartWith = SydanoCore.SydanoStartType.GST_AutoRelogin;


            result = true;
        }
        else if(errorCode == 621)
        {
        //accept kicked out directely and logout

            SydanoCore.Instance().OnLogoutDelegate.Invoke();
            // Init has no case for GST_None, so after a kick-out it stays in Init until a new
            // start type is set.
            SydanoCore.Instance().StartWith = SydanoCore.SydanoStartType.GST_None;
            nextState = SydanoCore.SydanoStates.GS_Init;
            result = true;
        }
            else if (errorCode == 622)
            {

                // The error code is cleared because the bind states do not go through the error
                // state.
                SydanoStateBase._lastErrorCode = 0;
                nextState = SydanoCore.SydanoStates.GS_BindEmail;
                result = true;
            }
            else if (errorCode == 623)
            {
            // change to bind information

                SydanoStateBase._lastErrorCode = 0;
                nextState = SydanoCore.SydanoStates.GS_BindFacebook;
                result = true;
            }
            else
            {
                // Any other code is left to the base class to decide.
                result = base.OnExitWithExternalError(errorCode, out nextState);
            }
        

        return result;
    }
}

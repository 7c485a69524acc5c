/// <summary>
/// Init state, this is used when client init and start
/// </summary>
public class SydanoStateInit : SydanoStateBase
{
    public SydanoStateInit()
    {
        _currentState = SydanoCore.SydanoStates.GS_Init;
    }

    /// <summary>
    /// Clears core and connection data every time the machine returns here, then waits with
    /// changing disabled until UpdateState finds a start type.
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();

        SydanoCore.Instance().CleanCore(StateName);

        SydanoCore.Instance().CleanConnection(StateName);

        _canSendMessage = false;
        _canChangeState = false;
    }

    public override void UpdateState()
    {
        base.UpdateState();

        // Maps the requested start type to the first state of that flow. GST_None, or any value
        // not listed, leaves _canChangeState false, so the machine stays in Init until some caller
        // sets StartWith.
        switch (SydanoCore.Instance().StartWith)
        {
            case SydanoCore.SydanoStartType.GST_Guest:
                _canChangeState = true;
                _nextState = SydanoCore.SydanoStates.GS_LoginGuest;
                break;
            case SydanoCore.SydanoStartType.GST_Email_Login:
                _canChangeState = true;
                _nextState = SydanoCore.SydanoStates.GS_LoginEmail;
                break;
            case SydanoCore.SydanoStartType.GST_Email_Register:
                _canChangeState = true;
                _nextState = SydanoCore.SydanoStates.GS_RegisterEmail;
                break;
            case SydanoCore.SydanoStartType.GST_SNS_Facebook:
                _canChangeState = true;                
                _nextState = SydanoCore.SydanoStates.GS_LoginSNSFacebook;
                break;
            case SydanoCore.SydanoStartType.GST_AutoLogin:
                _canChangeState = true;
                _nextState = SydanoCore.SydanoStates.GS_AutoLogin;
                break;
            case SydanoCore.SydanoStartType.GST_AutoRelogin:
                _canChangeState = true;
                _nextState = SydanoCore.SydanoStates.GS_AutoRelogin;
                break;

        }
    }

    /// <summary>
    /// StartWith is consumed here so that a later return to Init does not replay the same flow. For
    /// example, when GST_Guest leads to a listed login error, Init waits instead of going back into
    /// guest login.
    /// </summary>
    public override void OnExit()
    {
        base.OnExit();

        SydanoCore.Instance().StartWith = SydanoCore.SydanoStartType.GST_None;
        SydanoCore.Instance().OpenBlock();
    }

}

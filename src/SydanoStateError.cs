
/// <summary>
/// Error state, this is used when internal error happened
/// </summary>
public class SydanoStateError : SydanoStateBase
{
    public SydanoStateError()
    {
        _currentState = SydanoCore.SydanoStates.GS_Error;
    }

    /// <summary>
    /// Decides the whole recovery on entry from _lastErrorCode. The listed login and connection
    /// codes report failure through OnSydanoLoginDelegate, with the code as text. 620 and 624 go
    /// straight to GS_Init and leave StartWith as the raiser set it (GST_AutoRelogin from the
    /// connected state). Unknown codes clear StartWith and report through
    /// OnSydanoCoreErrorDelegate. 621 and 622 are only logged and leave _nextState unchanged.
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();
        _canSendMessage = false;
        _canChangeState = true;
        SydanoLogger.SydanoLogInfo(StateName, "Enter Error Process With Error Code " + SydanoStateBase._lastErrorCode);

        switch (SydanoStateBase._lastErrorCode)
        {
            case 440:
            case 441:
            case 442:
            case 443:
            case 444:
            case 445:

            case 451:
            case 452:
            case 453:
            case 454:

            case 604:
            case 605:
            case 606:
            case 607:

            case 405:
            case 406:
            case 432:
            case 644:

                SydanoCore.Instance().OnSydanoLoginDelegate(false, SydanoStateBase._lastErrorCode.ToString());
                _nextState = SydanoCore.SydanoStates.GS_Init;
                break;

            case 620:
            case 624:

                _nextState = SydanoCore.SydanoStates.GS_Init;
                break;

            case 621:
            case 622:

            // these two error should never apprear here
                SydanoLogger.SydanoLogInfo(StateName, "Interruption should not appear here ", SydanoStateBase._lastErrorCode);
                break;

            default:
            // internal error happened, should stop
                   SydanoCore.Instance().StartWith = SydanoCore.SydanoStartType.GST_None;
                   SydanoCore.Instance().OnSydanoCoreErrorDelegate(SydanoStateBase._lastErrorCode);
                    _nextState = SydanoCore.SydanoStates.GS_Init;
                   break;
        }        

        // Cleared after dispatch so that the next entry to this state does not act on a stale
        // code.
        SydanoStateBase._lastErrorCode = 0; 

        SydanoCore.Instance().CloseBlock();

    }

    /// <summary>
    /// Refuses every external error, so nothing can divert the error handling once it has begun.
    /// </summary>
    public override bool OnExitWithExternalError(int errorCode, out SydanoCore.SydanoStates nextState)
    {
        //Error can not interrupt
        nextState = SydanoCore.SydanoStates.GS_None;
        return false;
    }
}

/*
 * Base class for the core's states. It holds the current and next state, whether sending and state
 * changes are allowed, and the enter and exit callbacks. It also supplies the shared enter,
 * error-exit and exit steps, and the accessors at the end expose those flags.
 */
using System;

public abstract class SydanoStateBase
{
    /// <summary>
    /// Completion codes of a BnMessage besides the server's own error codes.
    /// </summary>
    public enum BatteryNetError
    {
        Success = SydanoErrorCode.GENERAL_NO_ERROR,
        RequestTimeOut = SydanoErrorCode.MESSAGE_TIME_OUT,
    }

    #region Delegate
    //DELEGATES:
    protected SydanoDelegateType.void_delegate_SydanoState _onStateEnter;
    protected SydanoDelegateType.void_delegate_SydanoState_SydanoState _onStateExit;
    #endregion

    protected bool _canSendMessage; //default is false;
    protected SydanoCore.SydanoStates _nextState;

    protected SydanoCore.SydanoStates _currentState;

    protected bool _canChangeState = false;

    /// <summary>
    /// Static, so a single last error code is shared by every state object and survives state
    /// changes.
    /// </summary>
    protected static int _lastErrorCode = 0;
    #region Public Get set Function

    public string StateName
    {
        get { return _currentState.ToString(); }
    }

    public bool CanSendMessage
    {
        get { return _canSendMessage; }
    }
    #endregion

    #region Public Virtual Interface
    public virtual void OnEnter()
    {
        SydanoLogger.SydanoLogInfo(StateName, "On State Enter");

        if (_onStateEnter != null)
        {
            _onStateEnter(this._currentState);
        }
    }

    //return value
    //true present this error has been handled here.
    //false means call failed.
    public virtual bool OnExitWithExternalError(int errorCode, out SydanoCore.SydanoStates nextState)
    {
        SydanoLogger.SydanoLogInfo(StateName, "On State Exit with Error Code " + errorCode);

        // Interruption codes return false with GS_None and leave the fields untouched. Any other
        // code, including 621 logout, is recorded, blocks sending and state changes, and returns
        // GS_Error as the next state.
        switch (errorCode)
        {
            case SydanoErrorCode.INTERRUPTION_RELOGIN:
            case SydanoErrorCode.INTERRUPTION_BIND_EMAIL:
            case SydanoErrorCode.INTERRUPTION_BIND_FACEBOOK:
            case SydanoErrorCode.INTERRUPTION_RESELECT_SERVER:
                nextState = SydanoCore.SydanoStates.GS_None;
                return false;
            default:
                _lastErrorCode = errorCode;

                _canChangeState = false;
                _canSendMessage = false;
                _nextState = SydanoCore.SydanoStates.GS_None;
                nextState = SydanoCore.SydanoStates.GS_Error;

                return true;
        }
    }

    public virtual void OnExit()
    {
        SydanoLogger.SydanoLogInfo(StateName, "On State Exit");

        if (_onStateExit != null)
        {
            // The exit callback runs before _nextState is cleared, so it receives the real target
            // state.
            _onStateExit(this._currentState, _nextState);
        }

        _canChangeState = false;
        _canSendMessage = false;
        _nextState = SydanoCore.SydanoStates.GS_None;
    }


    public virtual void UpdateState() { }
    #endregion

    public bool CanChangeState() { return _canChangeState; }

    public SydanoCore.SydanoStates GetNextState() { return _nextState; }
}

using UnityEngine;

/// <summary>
/// The state machine of an AIAgent: the state it was in, the one it is in and the one it goes to
/// next. A locked machine keeps its current state and refuses new ones.
/// </summary>
public class EWStateMachine
{
	public EWStateAgent _preState;
	public EWStateAgent _curState;
	public EWStateAgent _nextState;

	protected bool _isLocked;

	public bool IsLocked
	{
		get { return _isLocked; }
		set { _isLocked = value; }
	}

	public AIAgent.STATE PreStateID
	{
		get { return _preState == null ? AIAgent.STATE.NONE : _preState.CurrentStateID; }
	}

	public AIAgent.STATE CurrentStateID
	{
		get { return _curState == null ? AIAgent.STATE.NONE : _curState.CurrentStateID; }
	}

	public AIAgent.STATE NextStateID
	{
		get { return _nextState == null ? AIAgent.STATE.NONE : _nextState.CurrentStateID; }
	}

	public void Reset()
	{
		_preState = null;
		_curState = null;
		_nextState = null;
		_isLocked = false;
	}
}

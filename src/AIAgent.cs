using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The AI of a character. It runs a state machine of the EWStateAgents found under it: a state asks
/// for the next one with SetNextState, and when the running state ends it calls ChangeState, which
/// starts the next. Each state reports its steps (STATE_ENTER, STATE_UPDATE, STATE_DONE,
/// STATE_FINISH, STATE_QUIT) to the matching *TaskChange method, where the subclasses decide.
/// </summary>
public class AIAgent : EWObject, EWAgent
{
	public enum STATE
	{
		INVAILD = -1,
		NONE = 0,
		BORN,
		IDLE,
		RUN,
		ATTACK,
		HURT,
		DEAD,
		STAND,
		DEFY,
		AVOID_AND_SHOOT,
		BE_CATCH,
		BE_CATCH_PRO,
		HESITATE,
		LEAVE_AWAY,
		LEVEL_UP,
		LIFEDRAINED,
		PILLAR,
		RESPONDBOSS,
		TURN,
		ARMOR1_BROKEN,
		ARMOR2_BROKEN,
		MAX,
	}

	#region logger
	private class Logger : LoggerSingleton<AIAgent.Logger>
	{
		public Logger()
		{
			SetLoggerName("AI.Agent");
		}
	}
	#endregion

	public float _timeGodForBorn = 0f;
	public float _timeForIdleMin = 1f;
	public float _timeForIdleMax = 2f;
	public float _timeForSuperArmor1Break = 5f;
	public bool _universalTimerForArmor1Broken = false;
	public DelayBornConfig _delayBornConfig = new DelayBornConfig();
	public DelayDeadConfig _delayDeadConfig = new DelayDeadConfig();

	protected ActionController _owner;
	protected ActionController _target;
	protected BrainAgent _agtBrain;
	protected EWStateMachine _state = new EWStateMachine();
	protected Dictionary<STATE, EWStateAgent> _stateDict = new Dictionary<STATE, EWStateAgent>();
	protected HashSet<EW_ACTION_SWITCH_FLAG> _actionSwitchFlags = new HashSet<EW_ACTION_SWITCH_FLAG>();
	protected float _timeForIdleThisTime;
	protected float _timerArmor1Broken;
	protected bool _aiActive;
	protected bool _intoLoopWhenArmorBroken;
	protected bool _playDieAnim = true;
	protected bool _dieWithKnockback;
	protected bool _dieWithFall;
	protected bool _isInAttackEndDelay;
	protected EW_BODY_PART _brokenPart = EW_BODY_PART.none;

	public ActionController ACOwner
	{
		get { return _owner; }
	}

	public ActionController ACTarget
	{
		get { return _target; }
		set { _target = value; }
	}

	public EWStateMachine AIStateAgent
	{
		get { return _state; }
	}

	public BrainAgent agtBrain
	{
		get { return _agtBrain; }
	}

	public bool AIActive
	{
		get { return _aiActive; }
	}

	public float TimeForIdleThisTime
	{
		get { return _timeForIdleThisTime; }
		set { _timeForIdleThisTime = value; }
	}

	public float TimerArmor1Broken
	{
		get { return _timerArmor1Broken; }
		set { _timerArmor1Broken = value; }
	}

	public bool IntoLoopWhenArmorBroken
	{
		get { return _intoLoopWhenArmorBroken; }
		set { _intoLoopWhenArmorBroken = value; }
	}

	public bool PlayDieAnim
	{
		get { return _playDieAnim; }
		set { _playDieAnim = value; }
	}

	public bool DieWithKnockback
	{
		get { return _dieWithKnockback; }
		set { _dieWithKnockback = value; }
	}

	public bool DieWithFall
	{
		get { return _dieWithFall; }
		set { _dieWithFall = value; }
	}

	public bool IsInAttackEndDelay
	{
		get { return _isInAttackEndDelay; }
		set { _isInAttackEndDelay = value; }
	}

	public EW_BODY_PART BrokenPart
	{
		get { return _brokenPart; }
		set { _brokenPart = value; }
	}

	public override bool LogEnabled
	{
		get { return _owner != null ? _owner.LogEnabled : base.LogEnabled; }
	}

	public override string LogName
	{
		get { return _owner != null ? _owner.LogName : base.LogName; }
	}

	#region agent
	public virtual void ResetAgent()
	{
		foreach (EWStateAgent state in _stateDict.Values)
		{
			state.ResetState();
		}
		_state.Reset();
		_actionSwitchFlags.Clear();
		_target = null;
		_aiActive = false;
		_timerArmor1Broken = 0f;
		_intoLoopWhenArmorBroken = false;
		_playDieAnim = true;
		_dieWithKnockback = false;
		_dieWithFall = false;
		_isInAttackEndDelay = false;
		_brokenPart = EW_BODY_PART.none;
	}

	/// <summary>
	/// Takes the owning ActionController and sets up the brain and the states under this object.
	/// </summary>
	public virtual void InitAgent(EWObject owner)
	{
		_owner = owner as ActionController;
		_agtBrain = GetComponentInChildren<BrainAgent>();
		if (_agtBrain != null)
		{
			_agtBrain.InitAgent(this);
		}
		_stateDict.Clear();
		EWStateAgent[] states = GetComponentsInChildren<EWStateAgent>(true);
		foreach (EWStateAgent state in states)
		{
			state.Init(this);
			if (!_stateDict.ContainsKey(state.CurrentStateID))
			{
				_stateDict[state.CurrentStateID] = state;
			}
		}
	}
	#endregion

	#region state machine
	/// <summary>
	/// Starts the AI: a character with a BORN state is born, any other starts idle.
	/// </summary>
	public virtual void ActiveAI()
	{
		_aiActive = true;
		if (HasState(STATE.BORN))
		{
			SetNextState(STATE.BORN, true);
		}
		else
		{
			SetNextState(STATE.IDLE, true);
		}
	}

	public virtual void DeactiveAI()
	{
		_aiActive = false;
		if (_state._curState != null)
		{
			_state._curState.ResetState();
		}
		_state.Reset();
	}

	public bool HasState(STATE state)
	{
		return _stateDict.ContainsKey(state);
	}

	public EWStateAgent GetState(STATE state)
	{
		EWStateAgent agent;
		_stateDict.TryGetValue(state, out agent);
		return agent;
	}

	/// <summary>
	/// Whether this AI may go from its current state to state.
	/// </summary>
	public virtual bool CheckSwitchState(STATE state)
	{
		return HasState(state);
	}

	/// <summary>
	/// Asks for the next state. The running state is told to end; its coroutine then calls
	/// ChangeState. With no state running the next one starts at once. A locked machine or a state
	/// this AI lacks gives false; force skips CheckSwitchState.
	/// </summary>
	public virtual bool SetNextState(STATE state, bool force = false)
	{
		if (_state.IsLocked)
		{
			return false;
		}
		EWStateAgent next = GetState(state);
		if (next == null)
		{
			LogWarn("{0} has no state {1}", LogName, state);
			return false;
		}
		if (!force && !CheckSwitchState(state))
		{
			return false;
		}
		_state._nextState = next;
		if (_state._curState != null && _state._curState.InState)
		{
			_state._curState.Quit();
		}
		else
		{
			ChangeState();
		}
		return true;
	}

	/// <summary>
	/// Called by a state as it ends: the next state asked for becomes the current one and runs.
	/// </summary>
	public virtual void ChangeState()
	{
		if (_state._nextState == null)
		{
			return;
		}
		_state._preState = _state._curState;
		_state._curState = _state._nextState;
		_state._nextState = null;
		LogDebug("{0} state {1} -> {2}", LogName, _state.PreStateID, _state.CurrentStateID);
		_state._curState.Run();
	}

	/// <summary>
	/// Called by a state from StateIn.
	/// </summary>
	public virtual void OnStateIn(STATE state)
	{
	}
	#endregion

	#region action switch flags
	public void SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG flag)
	{
		_actionSwitchFlags.Add(flag);
	}

	public void ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG flag)
	{
		_actionSwitchFlags.Remove(flag);
	}

	public bool HasActionSwitchFlag(EW_ACTION_SWITCH_FLAG flag)
	{
		return _actionSwitchFlags.Contains(flag);
	}
	#endregion

	#region task change
	public virtual void BornTaskChange(EWCommand.CMD cmd)
	{
		if (cmd == EWCommand.CMD.STATE_DONE)
		{
			SetNextState(STATE.IDLE);
		}
	}

	public virtual void IdleTaskChange(EWCommand.CMD cmd)
	{
	}

	public virtual void RunTaskChange(EWCommand.CMD cmd)
	{
	}

	public virtual void AttackTaskChange(EWCommand.CMD cmd)
	{
		if (cmd == EWCommand.CMD.STATE_DONE)
		{
			SetNextState(STATE.IDLE);
		}
	}

	public virtual void HurtTaskChange(EWCommand.CMD cmd)
	{
		if (cmd == EWCommand.CMD.STATE_DONE)
		{
			SetNextState(STATE.IDLE);
		}
	}

	public virtual void DeadTaskChange(EWCommand.CMD cmd)
	{
	}

	public virtual void StandTaskChange(EWCommand.CMD cmd)
	{
		if (cmd == EWCommand.CMD.STATE_DONE)
		{
			SetNextState(STATE.IDLE);
		}
	}

	public virtual void DefyTaskChange(EWCommand.CMD cmd)
	{
		if (cmd == EWCommand.CMD.STATE_DONE)
		{
			SetNextState(STATE.IDLE);
		}
	}

	public virtual void AvoidAndShootTaskChange(EWCommand.CMD cmd)
	{
	}

	public virtual void BeCatchTaskChange(EWCommand.CMD cmd)
	{
		if (cmd == EWCommand.CMD.STATE_DONE)
		{
			SetNextState(STATE.IDLE);
		}
	}

	public virtual void BeCatchProTaskChange(EWCommand.CMD cmd)
	{
		if (cmd == EWCommand.CMD.STATE_DONE)
		{
			SetNextState(STATE.IDLE);
		}
	}

	public virtual void HesitateTaskChange(EWCommand.CMD cmd)
	{
		if (cmd == EWCommand.CMD.STATE_DONE)
		{
			SetNextState(STATE.IDLE);
		}
	}

	public virtual void AwayTaskChange(EWCommand.CMD cmd)
	{
		if (cmd == EWCommand.CMD.STATE_DONE)
		{
			SetNextState(STATE.IDLE);
		}
	}

	public virtual void LevelUpTaskChange(EWCommand.CMD cmd)
	{
		if (cmd == EWCommand.CMD.STATE_DONE)
		{
			SetNextState(STATE.IDLE);
		}
	}

	public virtual void RespondBossTaskChange(EWCommand.CMD cmd)
	{
	}

	public virtual void PillarTaskChange(EWCommand.CMD cmd)
	{
	}

	public virtual void TurnTaskChange(EWCommand.CMD cmd)
	{
		if (cmd == EWCommand.CMD.STATE_DONE)
		{
			SetNextState(STATE.IDLE);
		}
	}

	public virtual void Armor1BrokenTaskChange(EWCommand.CMD cmd)
	{
		if (cmd == EWCommand.CMD.STATE_DONE)
		{
			SetNextState(STATE.IDLE);
		}
	}

	public virtual void Armor2BrokenTaskChange(EWCommand.CMD cmd)
	{
		if (cmd == EWCommand.CMD.STATE_DONE)
		{
			SetNextState(STATE.IDLE);
		}
	}

	public virtual void ReviveTaskChange(EWCommand.CMD cmd)
	{
		if (cmd == EWCommand.CMD.STATE_DONE)
		{
			SetNextState(STATE.IDLE);
		}
	}
	#endregion

	#region events
	public virtual void HpIsChanged(int prevHP, int curHP)
	{
	}

	/// <summary>
	/// HP fell to the lowest share this AI watches.
	/// </summary>
	public virtual void CurHPPercMinReached()
	{
	}

	public virtual void SummonAC(string summonGroupID)
	{
	}

	public virtual void AnimEventStoneBoom()
	{
	}

	public virtual SuperArmor GetSuperArmorPart(EW_BODY_PART bodyPart)
	{
		return null;
	}

	protected virtual void GoToAttack()
	{
	}

	protected virtual void EndCurrentAttack()
	{
	}

	protected virtual void ChangeForm()
	{
	}

	protected virtual void OrderMinionStart()
	{
	}

	protected virtual void OrderMinionEnd()
	{
	}

	protected virtual void UpdateLevelUpConditions()
	{
	}

	protected virtual void OnACCFPFull(ActionController ac, params float[] args)
	{
	}
	#endregion

	protected virtual void Update()
	{
		if (_timerArmor1Broken > 0f)
		{
			_timerArmor1Broken -= Time.deltaTime;
		}
	}
}

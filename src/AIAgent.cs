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
	/// <summary>
	/// Share of the damage a successful parry takes away.
	/// </summary>
	public float _parryDmgReducePerc = 0.5f;
	public bool _rageEnabled = false;
	/// <summary>
	/// Armor of the whole body, put up when the AI starts (see SuperArmor).
	/// </summary>
	public bool _hasSuperArmor = false;
	public int _superArmorValue = 0;
	public float _superArmorAbsorb = 0f;
	public int _superArmorLevel = 1;
	public float _superArmorRecoverTime = -1f;
	public bool _superArmorImmortal = false;
	/// <summary>
	/// The weapon kind taken when the character draws its weapon.
	/// </summary>
	public EW_EQUIPMENTS_TYPE _defaultWeaponType = EW_EQUIPMENTS_TYPE.MAX;
	public bool _isInTown = false;
	/// <summary>
	/// Most minions this AI keeps alive at once.
	/// </summary>
	public int _minionCountMax = 10;
	/// <summary>
	/// Points walked one after another by GotoNextPathPoint while _runOnPath is set.
	/// </summary>
	public Transform[] _pathPoints;
	public bool _runOnPath = false;

	protected ActionController _owner;
	protected ActionController _target;
	protected BrainAgent _agtBrain;
	protected KeyAgent _agtKey;
	protected CountAgent _agtAttackCount;
	protected EotAgent _agtEOT;
	protected RageAgent _agtRage;
	protected EWHurtAgent _agtHurt;
	protected TargetAgent _agtTarget;
	protected AttackBase _curAttack;
	protected SuperArmor _superArmor;
	protected int _aiSkillLevel;
	protected int _curSelectTargetIndex;
	protected bool _deadBoomEnabled;
	protected bool _dieStoneBoom;
	protected float _curTotalDamageBuff;
	protected ActionController _summonMaster;
	protected List<ActionController> _minionList = new List<ActionController>();
	protected int _minionSpawnTotalCount;
	protected int _minionSpawnedFinishCount;
	protected int _curPathPointIdx;
	/// <summary>
	/// Animation events handed on to the running attack (or to the default handlers).
	/// </summary>
	public AniEventWithNoParam AniEventAniIsOver;
	public ACEventIsAttackKeyEvent EventIsAttackKeyEvent;
	public ACEventDirectionKeyEvent EventDirectionKeyEvent;
	public ACEventIsStopAtPoint EventIsStopAtPoint;
	public ACEventOnBulletDead EventOnBulletDead;
	public ACEventOnBulletHit EventOnBulletHit;
	protected EWStateMachine _state = new EWStateMachine();
	protected Dictionary<STATE, EWStateAgent> _stateDict = new Dictionary<STATE, EWStateAgent>();
	protected HashSet<EW_ACTION_SWITCH_FLAG> _actionSwitchFlags = new HashSet<EW_ACTION_SWITCH_FLAG>();
	protected float _timeForIdleThisTime;
	protected float _timeCounterSuperArmor1Break;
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

	public bool AIActive
	{
		get { return _aiActive; }
	}

	public KeyAgent agtKey
	{
		get { return _agtKey; }
	}

	public CountAgent agtAttackCount
	{
		get { return _agtAttackCount; }
	}

	public EotAgent agtEOT
	{
		get { return _agtEOT; }
	}

	public RageAgent agtRage
	{
		get { return _agtRage; }
	}

	public EWHurtAgent agtHurt
	{
		get { return _agtHurt; }
	}

	public TargetAgent agtTarget
	{
		get { return _agtTarget; }
	}

	public AttackBase CurAttack
	{
		get { return _curAttack; }
	}

	public int CurSkillID
	{
		get { return _agtAttackCount != null ? _agtAttackCount.CurSkillID : -1; }
	}

	/// <summary>
	/// The skill being used: entry CurSkillID of the skill map of the current AI level.
	/// </summary>
	public EWSkillConfig CurSkill
	{
		get { return GetSkillConfig(CurSkillID, _aiSkillLevel); }
	}

	public SuperArmor SuperArmor
	{
		get { return _superArmor; }
		set { _superArmor = value; }
	}

	public bool RageEnabled
	{
		get { return _rageEnabled; }
		set { _rageEnabled = value; }
	}

	public List<ActionController> MinionList
	{
		get { return _minionList; }
	}

	/// <summary>
	/// The character that summoned this one (null for others).
	/// </summary>
	public ActionController SummonMaster
	{
		get { return _summonMaster; }
		set { _summonMaster = value; }
	}

	/// <summary>
	/// Round-robin index into a target list (the blink attacks).
	/// </summary>
	public int CurSelectTargetIndex
	{
		get { return _curSelectTargetIndex; }
		set { _curSelectTargetIndex = value; }
	}

	/// <summary>
	/// On death the character fires its "dead" fire port.
	/// </summary>
	public bool DeadBoomEnabled
	{
		get { return _deadBoomEnabled; }
		set { _deadBoomEnabled = value; }
	}

	/// <summary>
	/// The character was picked to explode (DeadStoneBoom).
	/// </summary>
	public bool DieStoneBoom
	{
		get { return _dieStoneBoom; }
	}

	/// <summary>
	/// Share added to the damage this character deals.
	/// </summary>
	public float CurTotalDamageBuff
	{
		get { return _curTotalDamageBuff; }
		set { _curTotalDamageBuff = value; }
	}

	public float TimeForIdleThisTime
	{
		get { return _timeForIdleThisTime; }
		set { _timeForIdleThisTime = value; }
	}

	public float TimerArmor1Broken
	{
		get { return _timeCounterSuperArmor1Break; }
		set { _timeCounterSuperArmor1Break = value; }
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
		_curAttack = null;
		_curSelectTargetIndex = 0;
		_deadBoomEnabled = false;
		_dieStoneBoom = false;
		_curTotalDamageBuff = 0f;
		_minionList.Clear();
		_minionSpawnTotalCount = 0;
		_minionSpawnedFinishCount = 0;
		_curPathPointIdx = 0;
		AniEventAniIsOver = AniIsOver;
		EventIsAttackKeyEvent = null;
		EventDirectionKeyEvent = null;
		EventIsStopAtPoint = null;
		EventOnBulletDead = null;
		EventOnBulletHit = null;
		_timeCounterSuperArmor1Break = 0f;
		_intoLoopWhenArmorBroken = false;
		_playDieAnim = true;
		_dieWithKnockback = false;
		_dieWithFall = false;
		_isInAttackEndDelay = false;
		_brokenPart = EW_BODY_PART.none;
	}

	/// <summary>
	/// Takes the owning ActionController and sets up the brain and the states under this object
	/// (also while the actor is off: the pool sets up its copies before they spawn).
	/// </summary>
	public virtual void InitAgent(EWObject owner)
	{
		_owner = owner as ActionController;
		if (_owner != null)
		{
			_agtKey = _owner.GetComponentInChildren<KeyAgent>(true);
			_agtAttackCount = _owner.GetComponentInChildren<CountAgent>(true);
			_agtEOT = _owner.GetComponentInChildren<EotAgent>(true);
			_agtRage = _owner.GetComponentInChildren<RageAgent>(true);
			_agtHurt = _owner.GetComponentInChildren<EWHurtAgent>(true);
			_agtTarget = _owner.GetComponentInChildren<TargetAgent>(true);
		}
		_superArmor = new SuperArmor();
		_superArmor.Init(this);
		AniEventAniIsOver = AniIsOver;
		_agtBrain = GetComponentInChildren<BrainAgent>(true);
		if (_agtBrain != null)
		{
			_agtBrain.InitAgent(this);
		}
		if (_agtHurt != null)
		{
			_agtHurt.InitAgent(this);
		}
		CollectStates();
	}

	/// <summary>
	/// The states under this object by their ID. A state knows its ID once it has woken (Awake), so
	/// the AI collects them again as it becomes active.
	/// </summary>
	protected void CollectStates()
	{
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
		CollectStates();
		if (_hasSuperArmor)
		{
			_superArmor.CreateArmor(_superArmorValue, _superArmorAbsorb, _superArmorRecoverTime, _superArmorLevel, _superArmorImmortal);
		}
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
		IdleWhenDone(cmd);
	}

	public virtual void IdleTaskChange(EWCommand.CMD cmd)
	{
	}

	public virtual void RunTaskChange(EWCommand.CMD cmd)
	{
	}

	public virtual void AttackTaskChange(EWCommand.CMD cmd)
	{
		if (cmd == EWCommand.CMD.STATE_DONE || cmd == EWCommand.CMD.STATE_FINISH)
		{
			SetNextState(STATE.IDLE);
		}
	}

	public virtual void HurtTaskChange(EWCommand.CMD cmd)
	{
		// The hurt state starts by taking the queued reaction, whose animation it then plays.
		if (cmd == EWCommand.CMD.STATE_ENTER)
		{
			_agtHurt.ApplyNextHitType();
		}
		IdleWhenDone(cmd);
	}

	public virtual void DeadTaskChange(EWCommand.CMD cmd)
	{
	}

	public virtual void StandTaskChange(EWCommand.CMD cmd)
	{
		IdleWhenDone(cmd);
	}

	public virtual void DefyTaskChange(EWCommand.CMD cmd)
	{
		IdleWhenDone(cmd);
	}

	public virtual void AvoidAndShootTaskChange(EWCommand.CMD cmd)
	{
	}

	public virtual void BeCatchTaskChange(EWCommand.CMD cmd)
	{
		IdleWhenDone(cmd);
	}

	public virtual void BeCatchProTaskChange(EWCommand.CMD cmd)
	{
		IdleWhenDone(cmd);
	}

	public virtual void HesitateTaskChange(EWCommand.CMD cmd)
	{
		IdleWhenDone(cmd);
	}

	public virtual void AwayTaskChange(EWCommand.CMD cmd)
	{
		IdleWhenDone(cmd);
	}

	public virtual void LevelUpTaskChange(EWCommand.CMD cmd)
	{
		IdleWhenDone(cmd);
	}

	public virtual void RespondBossTaskChange(EWCommand.CMD cmd)
	{
	}

	public virtual void PillarTaskChange(EWCommand.CMD cmd)
	{
	}

	public virtual void TurnTaskChange(EWCommand.CMD cmd)
	{
		IdleWhenDone(cmd);
	}

	public virtual void Armor1BrokenTaskChange(EWCommand.CMD cmd)
	{
		IdleWhenDone(cmd);
	}

	public virtual void Armor2BrokenTaskChange(EWCommand.CMD cmd)
	{
		IdleWhenDone(cmd);
	}

	public virtual void ReviveTaskChange(EWCommand.CMD cmd)
	{
		IdleWhenDone(cmd);
	}

	/// <summary>
	/// A state that is done goes back to IDLE.
	/// </summary>
	private void IdleWhenDone(EWCommand.CMD cmd)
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

	/// <summary>
	/// The armor on bodyPart; here the one armor of the whole body.
	/// </summary>
	public virtual SuperArmor GetSuperArmorPart(EW_BODY_PART bodyPart)
	{
		return _superArmor;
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

	#region skills
	/// <summary>
	/// Entry skillID of skill map level of the owner's AttackAgent; null when there is none.
	/// </summary>
	public EWSkillConfig GetSkillConfig(int skillID, int level)
	{
		if (_owner == null || _owner.agtAttack == null || skillID < 0 || level < 0)
		{
			return null;
		}
		EWSkillMap[] maps = _owner.agtAttack._skillMaps;
		if (maps == null || level >= maps.Length || maps[level] == null || maps[level]._skillConfigs == null)
		{
			return null;
		}
		EWSkillConfig[] configs = maps[level]._skillConfigs;
		return skillID < configs.Length ? configs[skillID] : null;
	}

	/// <summary>
	/// Index of the skill named skillName in skill map level; -1 when it is not there.
	/// </summary>
	public int GetSkillID(string skillName, int level)
	{
		if (string.IsNullOrEmpty(skillName) || _owner == null || _owner.agtAttack == null || level < 0)
		{
			return -1;
		}
		EWSkillMap[] maps = _owner.agtAttack._skillMaps;
		if (maps == null || level >= maps.Length || maps[level] == null || maps[level]._skillConfigs == null)
		{
			return -1;
		}
		EWSkillConfig[] configs = maps[level]._skillConfigs;
		for (int i = 0; i < configs.Length; ++i)
		{
			if (configs[i] != null && configs[i]._skillName == skillName)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Index of the skill bound to key in the current skill map; -1 when none is.
	/// </summary>
	public int GetSkillIDByKey(EW_KEY_BIND key)
	{
		if (_owner == null || _owner.agtAttack == null)
		{
			return -1;
		}
		EWSkillMap[] maps = _owner.agtAttack._skillMaps;
		if (maps == null || _aiSkillLevel >= maps.Length || maps[_aiSkillLevel] == null || maps[_aiSkillLevel]._skillConfigs == null)
		{
			return -1;
		}
		EWSkillConfig[] configs = maps[_aiSkillLevel]._skillConfigs;
		for (int i = 0; i < configs.Length; ++i)
		{
			if (configs[i] != null && configs[i]._keyBind == key)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Uses skillName at once, whatever the AI is doing: false when the owner is dead, the skill
	/// is not in the current skill map or the ATTACK state is refused. comboID (0 or more) is the
	/// hit the skill starts with; -1 starts it as usual.
	/// </summary>
	public virtual bool GoToAttackForce(string skillName, int comboID = -1)
	{
		if (_owner == null || !_owner.IsAlive || _agtAttackCount == null)
		{
			return false;
		}
		int skillID = GetSkillID(skillName, _aiSkillLevel);
		if (skillID < 0)
		{
			return false;
		}
		if (comboID >= 0)
		{
			GetSkillConfig(skillID, _aiSkillLevel).ComboHitValue = comboID;
		}
		_agtAttackCount.NextSkillID = skillID;
		if (!SetNextState(STATE.ATTACK, true))
		{
			_agtAttackCount.NextSkillID = -1;
			return false;
		}
		return true;
	}

	/// <summary>
	/// Switches to skill map level.
	/// </summary>
	public virtual void ChangeAILevel(int level)
	{
		_aiSkillLevel = Mathf.Max(0, level);
	}
	#endregion

	#region inner commands
	/// <summary>
	/// A command the AI gives itself (or that its brain, states and attacks give it).
	/// </summary>
	public virtual void HandleInnerCmd(EWCommand.CMD cmd, object param1 = null, Vector3 position = default(Vector3), object param2 = null, object param3 = null)
	{
		switch (cmd)
		{
			case EWCommand.CMD.STOP:
				_owner.ACStop(false);
				break;
			case EWCommand.CMD.MOVE_TO_POINT:
				MoveTo(ref position);
				break;
			case EWCommand.CMD.STOP_IS_ARRIVE_POINT:
				_owner.ACStop(false);
				if (EventIsStopAtPoint != null)
				{
					EventIsStopAtPoint();
				}
				break;
			case EWCommand.CMD.DIRECTION_FOLLOW_FORWARD:
				_owner.SetShipForSpeedAndForward(MoveAgent.ROTATE_FLAG.FOLLOW_SPEED);
				break;
			case EWCommand.CMD.ACTION_CHANGEFORM:
				ChangeForm();
				break;
			case EWCommand.CMD.ACTION_CHANGEFORM_START:
				ChangeFormStart();
				break;
			case EWCommand.CMD.ACTION_RESETFORM:
				ResetForm();
				break;
			case EWCommand.CMD.ACTION_RESETFORM_START:
				ResetFormStart();
				break;
			case EWCommand.CMD.ACTION_ORDERMINION_START:
				OrderMinionStart();
				break;
			case EWCommand.CMD.ACTION_ORDERMINION_END:
				OrderMinionEnd();
				break;
			case EWCommand.CMD.ACTION_RESPONDBOSS_START:
				if (HasState(STATE.RESPONDBOSS))
				{
					SetNextState(STATE.RESPONDBOSS, true);
				}
				break;
			case EWCommand.CMD.ACTION_RESPONDBOSS_END:
				if (_state.CurrentStateID == STATE.RESPONDBOSS || _state.NextStateID == STATE.RESPONDBOSS)
				{
					SetNextState(STATE.IDLE, true);
				}
				break;
		}
	}

	/// <summary>
	/// A weapon of the owner hit target (cmd is HURT_* of the body part): only while an attack
	/// runs, with that attack's info and the reaction the owner's weapon gives now.
	/// </summary>
	public virtual void WeaponHitTarget(EWWeapon weapon, ActionController target, MessageReciever msgReceiver, Collider collider, EWCommand.CMD cmd)
	{
		if (_curAttack == null)
		{
			return;
		}
		AttackInfo attackInfo = _curAttack._attackInfo;
		attackInfo._hitType = _owner.CurWeaponHitType;
		attackInfo._effectTime = _owner.CurWeaponEffectTime;
		_owner.ResolveAttack(weapon, attackInfo, target, _curAttack, msgReceiver, collider, cmd);
	}

	/// <summary>
	/// Commands from outside (CommandManager) that are inner commands are handled as such.
	/// </summary>
	public override bool HandleCommand(ref EWCommand ewd)
	{
		HandleInnerCmd(ewd._cmd, ewd._param1, ewd._position, ewd._param2, ewd._param3);
		return true;
	}

	protected virtual void ChangeFormStart()
	{
	}

	protected virtual void ResetForm()
	{
	}

	protected virtual void ResetFormStart()
	{
	}
	#endregion

	#region movement
	/// <summary>
	/// Turns the owner toward target by at most maxAngle degrees (180 or more: all the way).
	/// </summary>
	public void FaceToTarget(ActionController target, float maxAngle)
	{
		if (target == null || _owner == null)
		{
			return;
		}
		Vector3 forward = _owner.ThisTransform.forward;
		Vector3 dir = target.ThisTransform.position - _owner.ThisTransform.position;
		dir.y = 0f;
		if (dir == Vector3.zero)
		{
			return;
		}
		dir.Normalize();
		forward.y = 0f;
		forward.Normalize();
		float angle = Vector3.Angle(forward, dir);
		if (angle > maxAngle)
		{
			float sign = Mathf.Sign(Vector3.Cross(forward, dir).y);
			dir = Quaternion.Euler(0f, sign * maxAngle, 0f) * forward;
		}
		_owner.ThisTransform.forward = dir;
	}

	/// <summary>
	/// Turns the owner toward target: at once, or at its own turning speed.
	/// </summary>
	public void FaceToTarget(ActionController target, bool immediately)
	{
		if (target == null || _owner == null)
		{
			return;
		}
		if (immediately)
		{
			FaceToTarget(target, 360f);
			return;
		}
		Vector3 dir = target.ThisTransform.position - _owner.ThisTransform.position;
		dir.y = 0f;
		if (dir != Vector3.zero)
		{
			_owner.ACRotateTo(dir);
		}
	}

	/// <summary>
	/// Walks the owner to pos.
	/// </summary>
	public virtual void MoveTo(ref Vector3 pos)
	{
		_owner.agtMove.MoveTo(pos);
	}

	/// <summary>
	/// Moves the owner along direction at speed for at most time seconds.
	/// </summary>
	public virtual void MoveByDirection(Vector3 direction, float speed, float time)
	{
		_owner.agtMove.MoveByDirection(direction, speed, time);
	}

	/// <summary>
	/// Walks to the next of _pathPoints (from the last back to the first).
	/// </summary>
	public virtual void GotoNextPathPoint()
	{
		if (_pathPoints == null || _pathPoints.Length == 0)
		{
			return;
		}
		_curPathPointIdx %= _pathPoints.Length;
		Vector3 pos = _pathPoints[_curPathPointIdx].position;
		_curPathPointIdx++;
		MoveTo(ref pos);
	}

	/// <summary>
	/// Whether the owner may go after its target now.
	/// </summary>
	public virtual bool CanSeekTarget()
	{
		return _target != null && _target.IsAlive && !HasActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_MOVE);
	}
	#endregion

	#region input
	/// <summary>
	/// A key of the player: the direction key runs along direction; a skill key uses its skill
	/// or, while that skill runs, is handed to the attack.
	/// </summary>
	public virtual void HandleKeyPress(int key, Vector3 direction)
	{
		if (_owner == null || !_owner.IsAlive)
		{
			return;
		}
		EW_KEY_BIND keyBind = (EW_KEY_BIND)key;
		if (keyBind == EW_KEY_BIND.DIRECTION)
		{
			if (EventDirectionKeyEvent != null && EventDirectionKeyEvent(direction, true))
			{
				return;
			}
			if (_state.CurrentStateID != STATE.ATTACK)
			{
				if (_state.CurrentStateID != STATE.RUN)
				{
					SetNextState(STATE.RUN);
				}
				MoveByDirection(direction, _owner._attrMoveSpeed.DefaultCurValue, 9999f);
			}
			return;
		}
		int skillID = GetSkillIDByKey(keyBind);
		if (skillID < 0 || _agtAttackCount == null)
		{
			return;
		}
		if (_curAttack != null && _agtAttackCount.CurSkillID == skillID && EventIsAttackKeyEvent != null)
		{
			EventIsAttackKeyEvent(keyBind, true);
			return;
		}
		_agtAttackCount.NextSkillID = skillID;
		if (_state.CurrentStateID != STATE.ATTACK)
		{
			SetNextState(STATE.ATTACK);
		}
	}

	/// <summary>
	/// Settings from outside: "RAGE_ENABLE", bool turns rage on or off; "RAGE_FULL" fills the
	/// change form gauge.
	/// </summary>
	public virtual void SetParam(object[] args)
	{
		if (args == null || args.Length == 0)
		{
			return;
		}
		string key = args[0] as string;
		if (key == "RAGE_ENABLE" && args.Length > 1)
		{
			_rageEnabled = (bool)args[1];
		}
		else if (key == "RAGE_FULL")
		{
			_owner._attrCFP.CurValue = _owner._attrCFP.CurMaxValue;
		}
	}

	/// <summary>
	/// Goes into rage mode, the changed form.
	/// </summary>
	public virtual void MakeRage()
	{
		HandleInnerCmd(EWCommand.CMD.ACTION_CHANGEFORM);
	}
	#endregion

	#region death and minions
	/// <summary>
	/// Dies: goes to the DEAD state and leaves the minion list of its summoner.
	/// </summary>
	public virtual void GotoDead()
	{
		if (_summonMaster != null && _summonMaster.agtAI != null)
		{
			_summonMaster.agtAI.MinionList.Remove(_owner);
		}
		if (_state.CurrentStateID == STATE.DEAD || _state.NextStateID == STATE.DEAD)
		{
			return;
		}
		SetNextState(STATE.DEAD, true);
	}

	/// <summary>
	/// Picked by its summoner to explode: dies firing its "dead" fire port.
	/// </summary>
	public virtual void DeadStoneBoom()
	{
		_dieStoneBoom = true;
		_deadBoomEnabled = true;
		_owner.HP = 0;
		GotoDead();
	}

	/// <summary>
	/// A minion this AI summoned has spawned.
	/// </summary>
	public virtual void OnSummonMinionSpawned(ActionController minion)
	{
		if (minion != null && !_minionList.Contains(minion))
		{
			_minionList.Add(minion);
		}
		_minionSpawnedFinishCount++;
	}

	/// <summary>
	/// The drain moment of a life drain attack's animation.
	/// </summary>
	public virtual void LifeDrain()
	{
	}
	#endregion

	/// <summary>
	/// Default handler of AniEventAniIsOver: the running attack hears of it.
	/// </summary>
	public virtual void AniIsOver()
	{
		if (_curAttack != null)
		{
			_curAttack.AniIsOver();
		}
	}

	protected virtual void Update()
	{
		if (_timeCounterSuperArmor1Break > 0f)
		{
			_timeCounterSuperArmor1Break -= Time.deltaTime;
		}
		if (_superArmor != null)
		{
			_superArmor.Update(Time.deltaTime);
		}
	}
}

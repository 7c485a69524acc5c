using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// AI of a melee or ranged fighter: searches a target, runs to it and attacks with its skill map.
/// The skill map in use is the AI level (_aiSkillLevel); bosses change it by HP or time, and the
/// change form (rage mode) switches to the map of the changed form. After skills the _afterSkill
/// conditions may make it idle or wander; bosses answer absorbed damage with a counter skill.
/// </summary>
public class AINormalWarrior : AIAgent
{
	public ChangeFormConfig _changeFormConfig;
	/// <summary>
	/// Skill used when the AI gets up from ARMOR1_BROKEN (one for each attack level, or one for all).
	/// </summary>
	public string _skillForAwake = string.Empty;
	public string[] _skillsForAwake;
	/// <summary>
	/// Counter skill used once the damage taken reaches _damageValueToAction of the max HP; the far
	/// ones when the target is at least _distanceForCounterFar away.
	/// </summary>
	public string _skillForCounter = string.Empty;
	public string[] _skillsForCounter;
	public string[] _skillsForCounterFar;
	public float _distanceForCounterFar = 0f;
	public float _damageValueToAction = 0.1f;
	public bool _haveLevelUpAction = false;
	public bool _levelUpAtAnyTime = false;
	public bool _haveWanderAction = false;
	public List<StateToGoCondition> _afterSkill = new List<StateToGoCondition>();
	/// <summary>
	/// Puts the weapon on the back while running and draws it to attack.
	/// </summary>
	public bool _needHideWeaponWhenRun = false;
	/// <summary>
	/// How long a combo waits for its next hit after an attack.
	/// </summary>
	public float _attackComboLastTime = 0f;
	/// <summary>
	/// Distance from which the target is within attack range (0: only the range triggers tell).
	/// </summary>
	public float _attackRangeDistance = 0f;
	/// <summary>
	/// Most AIs that attack at the same time (the attack tickets); players need none.
	/// </summary>
	public static int _attackTicketMax = 3;
	protected static int _attackTicketUsed;

	protected bool _withinAttackRange;
	protected float _runStateTime;
	protected AIAgent.STATE _weakenState = AIAgent.STATE.NONE;
	protected SuperArmor _brokenArmor;
	protected EW_BODY_PART _hurtPart = EW_BODY_PART.body;
	protected int _curHPMin = -1;
	protected int _curHPMax = -1;
	protected int _damageAbsorbCurrent;
	protected bool _hpBarEnabled;
	protected bool _lvUpEnabled = true;
	protected float _wanderTimeThisTime = -1f;
	protected bool _haverWanderActionThisTime;
	protected int _skillCount;
	protected int _orgSkillMapIndex;
	protected bool _changeFormEnabled;
	protected bool _changingForm;
	protected bool _formChanged;
	protected bool _needResetForm;
	protected NetSkillInfo _netSkillInfo = new NetSkillInfo();
	protected EW_PARRY_EFFECT _parryResult = EW_PARRY_EFFECT.NONE;
	protected bool _ignoreTicketOnce;
	protected bool _hasTicket;

	protected Dictionary<string, ActionController> _blinkValidTargetDict = new Dictionary<string, ActionController>();
	protected List<ActionController> _blinkValidTargetList = new List<ActionController>();
	protected ActionController _blinkNextTarget;
	protected Vector3 _blinkNextPos;
	protected int _blinkHitTargetCount;
	protected int _blinkTargetCountMax;
	protected int _blinkTargetCountMin;

	#region properties
	public EW_PARRY_EFFECT ParryResult
	{
		get { return _parryResult; }
		set { _parryResult = value; }
	}

	public bool NeedResetForm
	{
		get { return _needResetForm; }
		set { _needResetForm = value; }
	}

	public bool IsFormChanged
	{
		get { return _formChanged; }
	}

	public bool IsChangingForm
	{
		get { return _changingForm; }
		set { _changingForm = value; }
	}

	public NetSkillInfo NetSkillInfo
	{
		get { return _netSkillInfo; }
	}

	/// <summary>
	/// Targets the blink attacks may dash to, by LogName and in the order found.
	/// </summary>
	public Dictionary<string, ActionController> BlinkValidTargetDict
	{
		get { return _blinkValidTargetDict; }
	}

	public List<ActionController> BlinkValidTargetList
	{
		get { return _blinkValidTargetList; }
	}

	public ActionController BlinkNextTarget
	{
		get { return _blinkNextTarget; }
		set { _blinkNextTarget = value; }
	}

	/// <summary>
	/// Where the first dash started; dashes with no target go near it.
	/// </summary>
	public Vector3 BlinkNextPos
	{
		get { return _blinkNextPos; }
		set { _blinkNextPos = value; }
	}

	public int BlinkHitTargetCount
	{
		get { return _blinkHitTargetCount; }
		set { _blinkHitTargetCount = value; }
	}

	public int BlinkTargetCountMax
	{
		get { return _blinkTargetCountMax; }
		set { _blinkTargetCountMax = value; }
	}

	public int BlinkTargetCountMin
	{
		get { return _blinkTargetCountMin; }
		set { _blinkTargetCountMin = value; }
	}
	#endregion

	#region agent
	public override void ResetAgent()
	{
		base.ResetAgent();
		ReleaseTicket();
		_withinAttackRange = false;
		_runStateTime = 0f;
		_weakenState = AIAgent.STATE.NONE;
		_brokenArmor = null;
		_curHPMin = -1;
		_curHPMax = -1;
		_damageAbsorbCurrent = 0;
		_lvUpEnabled = true;
		_wanderTimeThisTime = -1f;
		_haverWanderActionThisTime = false;
		_skillCount = 0;
		_changingForm = false;
		_formChanged = false;
		_needResetForm = false;
		_parryResult = EW_PARRY_EFFECT.NONE;
		_ignoreTicketOnce = false;
		_blinkValidTargetDict.Clear();
		_blinkValidTargetList.Clear();
		_blinkNextTarget = null;
		_blinkHitTargetCount = 0;
	}

	public override void ActiveAI()
	{
		_changeFormEnabled = _changeFormConfig != null && _changeFormConfig._enabled;
		_aiSkillLevel = 0;
		_orgSkillMapIndex = 0;
		if (_agtAttackCount != null)
		{
			_agtAttackCount.AttackLevel = _aiSkillLevel;
		}
		base.ActiveAI();
	}
	#endregion

	protected override void Update()
	{
		base.Update();
		if (!_aiActive || _owner == null)
		{
			return;
		}
		if (_attackRangeDistance > 0f)
		{
			_withinAttackRange = _target != null && _target.IsAlive &&
				(_target.ThisTransform.position - _owner.ThisTransform.position).sqrMagnitude <= _attackRangeDistance * _attackRangeDistance;
		}
		if (_lvUpEnabled)
		{
			UpdateLevelUpConditions();
		}
	}

	#region commands
	public override void HandleInnerCmd(EWCommand.CMD cmd, object param1 = null, Vector3 position = default(Vector3), object param2 = null, object param3 = null)
	{
		if (cmd == EWCommand.CMD.ATTACK_OUT_OF_RANGE)
		{
			_withinAttackRange = false;
			return;
		}
		base.HandleInnerCmd(cmd, param1, position, param2, param3);
	}
	#endregion

	#region attack
	/// <summary>
	/// Asks the brain what to do about the target: attack when it is in range, otherwise run to it.
	/// </summary>
	protected override void GoToAttack()
	{
		if (_target == null || !_target.IsAlive)
		{
			_owner.ACBeginToSearch(false);
			return;
		}
		AIAgent.STATE next = AIAgent.STATE.MAX;
		if (_agtBrain != null)
		{
			next = _agtBrain.GetNextStateByRun(_withinAttackRange, !_withinAttackRange);
		}
		else if (_withinAttackRange && _agtAttackCount != null)
		{
			_agtAttackCount.Run();
			next = _agtAttackCount.NextSkillID >= 0 ? AIAgent.STATE.ATTACK : AIAgent.STATE.IDLE;
		}
		if (next == AIAgent.STATE.MAX || next == AIAgent.STATE.INVAILD || next == AIAgent.STATE.NONE)
		{
			if (!_withinAttackRange && _state.CurrentStateID != AIAgent.STATE.RUN)
			{
				SetNextState(AIAgent.STATE.RUN);
			}
			return;
		}
		SetNextState(next);
	}

	/// <summary>
	/// Whether this AI may start an attack now; take keeps the ticket until the attack ends.
	/// </summary>
	protected bool TestTicketAvailable(bool take)
	{
		if (_ignoreTicketOnce || _hasTicket || _owner.IsPlayer)
		{
			return true;
		}
		if (_attackTicketUsed >= _attackTicketMax)
		{
			return false;
		}
		if (take)
		{
			_hasTicket = true;
			_attackTicketUsed++;
		}
		return true;
	}

	protected void ReleaseTicket()
	{
		if (_hasTicket)
		{
			_hasTicket = false;
			_attackTicketUsed = Mathf.Max(0, _attackTicketUsed - 1);
		}
	}

	/// <summary>
	/// Starts (resetCD false) or ends (true) the cool down of skill skillID.
	/// </summary>
	protected void SetSkillINCoolDown(int skillID, bool resetCD)
	{
		if (_agtAttackCount != null && skillID >= 0)
		{
			_agtAttackCount.SetSkillCD(skillID, !resetCD);
		}
	}

	/// <summary>
	/// Keeps what a remote copy of a local player must play: the skill, its level and the hit.
	/// </summary>
	protected virtual void SendAttackCommandToOthers(AttackBase attack, int skillID, int comboID)
	{
		if (!_owner.IsLocalPlayer || attack == null)
		{
			return;
		}
		_netSkillInfo._skillID = skillID;
		_netSkillInfo._ailevel = _aiSkillLevel;
		_netSkillInfo._comboID = comboID;
	}

	/// <summary>
	/// Waits delay seconds with the attack held, then ends it (unless it was left meanwhile).
	/// </summary>
	protected IEnumerator AttackDelayCounter(float delay, AttackBase attack)
	{
		_isInAttackEndDelay = true;
		float timer = delay;
		while (timer > 0f && _isInAttackEndDelay && _curAttack == attack)
		{
			timer -= Time.deltaTime;
			yield return null;
		}
		if (_isInAttackEndDelay && _curAttack == attack)
		{
			EndCurrentAttack();
		}
		_isInAttackEndDelay = false;
	}

	/// <summary>
	/// The running attack ended: go on with the combo or the next skill asked for, run when the
	/// direction key is held, otherwise idle (or DEFY after the last hit of a skill with one).
	/// </summary>
	protected override void EndCurrentAttack()
	{
		_isInAttackEndDelay = false;
		AttackBase attackPrevious = _curAttack;
		if (attackPrevious == null)
		{
			SetNextState(AIAgent.STATE.IDLE);
			return;
		}
		if (!_owner.IsPlayer && attackPrevious.IsFinalAttack)
		{
			if (CurSkill != null && CurSkill.WithDefy)
			{
				SetNextState(AIAgent.STATE.DEFY);
			}
			else
			{
				SetNextState(AIAgent.STATE.IDLE);
			}
			return;
		}
		if (!_owner.IsRemotePlayer && !attackPrevious._ignoreInputWhenEnd &&
			((attackPrevious.ShouldGotoNextHit && attackPrevious.AttackCanSwitch && _owner.ACIncreaseAttackCount(_agtAttackCount.CurSkillID, _aiSkillLevel, attackPrevious) >= 0) ||
			(_agtAttackCount.CurSkillID != _agtAttackCount.NextSkillID && _agtAttackCount.NextSkillID != -1)))
		{
			SetNextState(AIAgent.STATE.ATTACK);
		}
		else if (_owner.IsLocalPlayer && _agtKey != null && !attackPrevious._ignoreInputWhenEnd && _agtKey.GetNextAttackID() != -1 && _agtKey.GetNextAttackID() != _agtAttackCount.CurSkillID)
		{
			_agtAttackCount.NextSkillID = _agtKey.GetNextAttackID();
			SetNextState(AIAgent.STATE.ATTACK);
		}
		else if (_agtKey != null && _agtKey.keyIsPress(EW_KEY_BIND.DIRECTION))
		{
			_owner.ACRevertToDefalutMoveParams();
			SetNextState(AIAgent.STATE.RUN);
			MoveByDirection(_agtKey._directionWanted, _owner._attrMoveSpeed.DefaultCurValue, 9999f);
		}
		else
		{
			SetNextState(AIAgent.STATE.IDLE);
		}
	}

	public override void AttackTaskChange(EWCommand.CMD cmd)
	{
		switch (cmd)
		{
			case EWCommand.CMD.STATE_ENTER:
				AttackEnter();
				break;
			case EWCommand.CMD.STATE_FINISH:
			case EWCommand.CMD.STATE_DONE:
				{
					AttackBase attackPrevious = _curAttack;
					if (attackPrevious != null && attackPrevious._attackEndDelay && attackPrevious.AttackCanSwitch && attackPrevious.ShouldGotoNextHit)
					{
						if (!_isInAttackEndDelay)
						{
							StartCoroutine(AttackDelayCounter(attackPrevious._attackEndDelayTime, attackPrevious));
						}
					}
					else
					{
						EndCurrentAttack();
					}
				}
				break;
			case EWCommand.CMD.STATE_QUIT:
				AttackQuit();
				break;
		}
	}

	/// <summary>
	/// Picks the attack of the skill asked for (or the next hit of the running combo) and starts it.
	/// </summary>
	protected virtual void AttackEnter()
	{
		if (_owner.IsPlayer)
		{
			_owner.SwitchWeaponTo(EnumEquipSlot.MAX, _defaultWeaponType, 1f);
		}
		_owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
		_isInAttackEndDelay = false;
		TestTicketAvailable(true);

		if (!_owner.IsPlayer && _agtAttackCount.CurSkillID == -1 && _agtAttackCount.NextSkillID == -1)
		{
			_agtAttackCount.NextSkillID = 0;
		}

		AttackBase attackToGo = null;
		if (_owner.IsRemotePlayer)
		{
			_agtAttackCount.NextSkillID = _agtAttackCount.CurSkillID = _netSkillInfo._skillID;
			attackToGo = _owner.ACGetAttack(_agtAttackCount.CurSkillID, _netSkillInfo._ailevel, _netSkillInfo._comboID);
		}
		else if (_agtAttackCount.NextSkillID != -1 && _agtAttackCount.NextSkillID != _agtAttackCount.CurSkillID)
		{
			_agtAttackCount.CurSkillID = _agtAttackCount.NextSkillID;
			attackToGo = _owner.ACGetAttack(_agtAttackCount.CurSkillID, _aiSkillLevel);
		}
		else
		{
			int comboID = Mathf.Max(0, _owner.ACGetAttackComboCount(_agtAttackCount.CurSkillID, _aiSkillLevel));
			attackToGo = _owner.ACGetAttack(_agtAttackCount.CurSkillID, _aiSkillLevel, comboID);
		}

		int curSkill = _agtAttackCount.CurSkillID;
		int comboID1 = _owner.ACGetAttackComboCount(curSkill, _aiSkillLevel);
		if (attackToGo == null)
		{
			_agtAttackCount.NextSkillID = -1;
			_agtAttackCount.CurSkillID = -1;
			SetNextState(AIAgent.STATE.IDLE);
			return;
		}

		attackToGo.InitAgent(this);
		if (attackToGo.IsFirstAttack && (CurSkill == null || CurSkill.ComboHitValue <= 0))
		{
			++_skillCount;
		}
		_state._curState.SetSubAgent(attackToGo);
		_curAttack = attackToGo;
		AniEventAniIsOver = new AniEventWithNoParam(_curAttack.AniIsOver);
		EventIsAttackKeyEvent = new ACEventIsAttackKeyEvent(_curAttack.AttackKeyEvent);
		EventDirectionKeyEvent = new ACEventDirectionKeyEvent(_curAttack.DirectionKeyEvent);
		EventIsStopAtPoint = new ACEventIsStopAtPoint(_curAttack.IsStopAtPoint);
		EventOnBulletDead = new ACEventOnBulletDead(_curAttack.OnBulletDead);
		EventOnBulletHit = new ACEventOnBulletHit(_curAttack.OnBulletHit);
		_owner.agtMove._onMoveUpdate += new MoveAgent.funtion_Vector3(_curAttack.OnMoveUpdate);
		_owner.CurWeaponHitType = attackToGo._hitType;
		_owner.CurWeaponEffectTime = attackToGo._hurtEffectTime;
		_parryResult = EW_PARRY_EFFECT.NONE;

		attackToGo.AttackEnter();
		if (attackToGo.IsFirstAttack && _owner._onSkillEnter != null)
		{
			_owner._onSkillEnter(CurSkillID);
		}
		SendAttackCommandToOthers(attackToGo, curSkill, comboID1);
	}

	/// <summary>
	/// Leaves the running attack: puts its skill in cool down, drops the combo unless the next
	/// state goes on with it, and gives the ticket back.
	/// </summary>
	protected virtual void AttackQuit()
	{
		if (_curAttack == null)
		{
			return;
		}
		_isInAttackEndDelay = false;
		int prevSkillID = CurSkillID;
		AIAgent.STATE nextState = _state.NextStateID;
		_owner.ACActiveWeapon(EW_EQUIPMENTS_TYPE.MAX, false);
		AniEventAniIsOver = new AniEventWithNoParam(AniIsOver);
		if (_curAttack.MakeSkillCD)
		{
			SetSkillINCoolDown(_agtAttackCount.CurSkillID, false);
		}
		if (_owner.IsLocalPlayer && _agtKey != null && nextState != AIAgent.STATE.ATTACK)
		{
			_agtKey.UpdateKeyState(true);
		}
		_ignoreTicketOnce = false;
		EventIsAttackKeyEvent = null;
		EventDirectionKeyEvent = null;
		EventIsStopAtPoint = null;
		EventOnBulletDead = null;
		EventOnBulletHit = null;
		_owner.agtMove._onMoveUpdate -= new MoveAgent.funtion_Vector3(_curAttack.OnMoveUpdate);
		ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_MOVE);
		_curAttack.AttackQuit();

		if (_agtAttackCount.AttackLevel != _aiSkillLevel)
		{
			_agtAttackCount.CurSkillID = -1;
			_agtAttackCount.NextSkillID = -1;
			if (_haveLevelUpAction && !_levelUpAtAnyTime)
			{
				SetNextState(AIAgent.STATE.LEVEL_UP);
			}
			else if (!_haveLevelUpAction)
			{
				_agtAttackCount.AttackLevel = _aiSkillLevel;
			}
			nextState = _state.NextStateID;
		}
		if (nextState != AIAgent.STATE.RUN)
		{
			_owner.ACStop(false);
			_owner.ACRevertToDefalutMoveParams();
		}
		if (nextState != AIAgent.STATE.ATTACK)
		{
			EWSkillConfig skill = CurSkill;
			if (skill != null && skill.SkillModule != null && skill.SkillModule._canCacheCombo && _attackComboLastTime > 0f && (_owner.IsLocalPlayer || !_owner.IsPlayer))
			{
				_agtAttackCount.NextSkillID = -1;
				_owner.ACIncreaseAttackCount(_agtAttackCount.CurSkillID, _aiSkillLevel, _curAttack);
			}
			else
			{
				_agtAttackCount.CurSkillID = -1;
				_agtAttackCount.NextSkillID = -1;
			}
			ReleaseTicket();
		}
		_curAttack.NextAttackIdx = -1;
		_curAttack = null;
		if (nextState == AIAgent.STATE.HURT || nextState == AIAgent.STATE.ARMOR1_BROKEN || nextState == AIAgent.STATE.ARMOR2_BROKEN)
		{
			_agtAttackCount.CurSkillID = -1;
			_agtAttackCount.NextSkillID = -1;
		}
		_owner.SetShipForSpeedAndForward(MoveAgent.ROTATE_FLAG.FOLLOW_SPEED);
		_withinAttackRange = false;
		_owner.CurWeaponHitType = EW_HIT_TYPE.NONE;
		_owner.CurWeaponEffectTime = 0f;
		_parryResult = EW_PARRY_EFFECT.NONE;
		_owner.ACSetMoveMode(nextState == AIAgent.STATE.ATTACK ? MoveAgent.MOVE_MODE.BY_ANIMATION : MoveAgent.MOVE_MODE.BY_MOVE_MANUAL);
		if (nextState != AIAgent.STATE.ATTACK)
		{
			_owner.ACStopRotateWeapon();
			if (_owner._onSkillQuit != null)
			{
				_owner._onSkillQuit(prevSkillID);
			}
			if (!_owner.IsPlayer)
			{
				_owner.ACReturnAllWeaponToDefaultSlot();
			}
		}
	}
	#endregion

	#region states
	public override void IdleTaskChange(EWCommand.CMD cmd)
	{
		if (cmd == EWCommand.CMD.STATE_QUIT)
		{
			_owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
		}
		else if (cmd == EWCommand.CMD.STATE_ENTER)
		{
			if (_needResetForm)
			{
				HandleInnerCmd(EWCommand.CMD.ACTION_RESETFORM);
				_needResetForm = false;
				return;
			}
			_timeForIdleThisTime = Random.Range(_timeForIdleMin, _timeForIdleMax);
			ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_MOVE);
			ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
			_owner.SetShipForSpeedAndForward(MoveAgent.ROTATE_FLAG.FOLLOW_SPEED);
			_owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
			HandleInnerCmd(EWCommand.CMD.DIRECTION_FOLLOW_FORWARD);
			_owner.ACStop(false);
			if (!_owner.IsPlayer && (_target == null || !_target.IsAlive))
			{
				_owner.ACBeginToSearch(false);
			}
		}
		else if (cmd == EWCommand.CMD.STATE_DONE)
		{
			if (!_owner.IsPlayer && TestTicketAvailable(false))
			{
				GoToAttack();
			}
		}
	}

	public override void RunTaskChange(EWCommand.CMD cmd)
	{
		if (cmd == EWCommand.CMD.STATE_QUIT)
		{
			if (_state._nextState == null || _state._nextState.CurrentStateID != AIAgent.STATE.RUN)
			{
				_owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
			}
		}
		else if (cmd == EWCommand.CMD.STATE_ENTER)
		{
			if (_state._preState == null || _state._preState.CurrentStateID != AIAgent.STATE.RUN)
			{
				_runStateTime = 0f;
			}
			if (_needHideWeaponWhenRun)
			{
				_owner.SwitchWeaponTo(EnumEquipSlot.back, _defaultWeaponType, 1f);
			}
			_owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_MOVE_MANUAL);
			if (_runOnPath)
			{
				GotoNextPathPoint();
			}
		}
		else if (cmd == EWCommand.CMD.STATE_UPDATE)
		{
			_runStateTime += Time.deltaTime;
			if (_owner._onRunUpdate != null)
			{
				_owner._onRunUpdate(_runStateTime);
			}
		}
		else if (cmd == EWCommand.CMD.STATE_FINISH || cmd == EWCommand.CMD.STATE_DONE)
		{
			if (_agtBrain != null)
			{
				AIAgent.STATE next = _agtBrain.GetNextStateByRun(cmd == EWCommand.CMD.STATE_FINISH || _withinAttackRange, _state._curState.CurrentSubStateID == 0);
				if (next != AIAgent.STATE.MAX)
				{
					SetNextState(next);
				}
			}
			else
			{
				SetNextState(AIAgent.STATE.IDLE);
			}
		}
	}

	public override void LevelUpTaskChange(EWCommand.CMD cmd)
	{
		if (cmd == EWCommand.CMD.STATE_ENTER)
		{
			_agtAttackCount.AttackLevel = _aiSkillLevel;
			_agtAttackCount.CurSkillID = -1;
			_agtAttackCount.NextSkillID = -1;
		}
		base.LevelUpTaskChange(cmd);
	}

	public override void DeadTaskChange(EWCommand.CMD cmd)
	{
		if (cmd == EWCommand.CMD.STATE_ENTER)
		{
			ReleaseTicket();
			_owner.ACEffectByGravity(0);
			_owner.ACStop(false);
			ClearCollider();
			if (_owner.IsPlayer)
			{
				ActionControllerManager.Instance.PlayerIsDead(_owner);
			}
			else if (LevelManager.Instance != null)
			{
				// An enemy of a trigger is down (the trigger counts it) and drops its loot.
				LevelManager.Instance.EnemyDown((int)_owner.ObjectID);
				List<LootData> loot = _owner.ACDataConfig._lootDataList;
				if (loot.Count > 0 && LootManager.Instance != null)
				{
					LootManager.Instance.PrepareLootItemPrefabAll(loot);
					LootManager.Instance.DropLoot(loot, _owner.ThisTransform.position, _owner.ThisTransform.forward, DROP_OFFSET_TYPE.RANDOM, null);
				}
			}
			_playDieAnim = true;
			_dieWithKnockback = false;
			_dieWithFall = false;
			if (_agtHurt != null && _agtHurt._canBeHitFly)
			{
				if (_agtHurt.CurHitType == EW_HIT_TYPE.KNOCK)
				{
					_playDieAnim = false;
				}
				else if (_agtHurt.NextHitType == EW_HIT_TYPE.KNOCK)
				{
					_dieWithKnockback = true;
				}
				else if (_agtHurt.CurHitType == EW_HIT_TYPE.LEVITATE || _agtHurt.NextHitType == EW_HIT_TYPE.LEVITATE)
				{
					if (_agtHurt.AlreadyDeadWhenHurt)
					{
						_playDieAnim = false;
						_agtHurt.AlreadyDeadWhenHurt = false;
					}
					_dieWithFall = true;
				}
			}
			if (_agtEOT != null)
			{
				_agtEOT.PauseEffect(Eot.EOT_TYPE.DEBUFF_OF_TIME, true);
				_agtEOT.ClearEot();
			}
			if (!_dieWithKnockback && _playDieAnim)
			{
				_owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_MOVE_MANUAL);
				HandleInnerCmd(EWCommand.CMD.DIRECTION_FOLLOW_FORWARD);
			}
			else
			{
				_owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
			}
		}
		else if (cmd == EWCommand.CMD.STATE_QUIT)
		{
			_owner.ACStop(false);
			if (_deadBoomEnabled)
			{
				int firePortIndex = _owner.ACGetFirePortIndex("dead");
				if (firePortIndex != -1)
				{
					_owner.ACFire(firePortIndex, -1);
				}
			}
			if (!_owner.IsPlayer)
			{
				_owner.ACDeadNotDestroy();
			}
		}
		else if (cmd == EWCommand.CMD.STATE_DONE && _owner.IsLocalPlayer && LevelManager.Instance != null)
		{
			// The player's death ends the mission as lost once the dead state has played.
			LevelManager.Instance.EndLevel(LevelManager.EndLevelResult.Failed);
		}
	}

	/// <summary>
	/// Takes the owner out of the collision of others (as it dies).
	/// </summary>
	protected void ClearCollider()
	{
		_owner.ACEnableCollider(false);
	}
	#endregion

	#region hp
	/// <summary>
	/// Counts the damage taken (for the counter skill) and reports when HP falls to _curHPMin.
	/// </summary>
	public override void HpIsChanged(int prevHP, int curHP)
	{
		base.HpIsChanged(prevHP, curHP);
		if (curHP < prevHP)
		{
			_damageAbsorbCurrent += prevHP - curHP;
		}
		if (_curHPMin >= 0 && prevHP > _curHPMin && curHP <= _curHPMin)
		{
			CurHPPercMinReached();
		}
	}
	#endregion

	#region change form
	/// <summary>
	/// Uses the skill map level and tells the attack counter when no attack runs.
	/// </summary>
	public override void ChangeAILevel(int level)
	{
		base.ChangeAILevel(level);
		if (_agtAttackCount != null && _state.CurrentStateID != AIAgent.STATE.ATTACK)
		{
			_agtAttackCount.AttackLevel = _aiSkillLevel;
		}
	}

	/// <summary>
	/// Goes into the changed form: plays the change skill (its command time changes the form). A
	/// change asked for during an attack waits.
	/// </summary>
	protected override void ChangeForm()
	{
		if (!_changeFormEnabled || _changingForm || _formChanged || _owner == null || !_owner.IsAlive)
		{
			return;
		}
		if (!string.IsNullOrEmpty(_changeFormConfig._skillWhenChangeForm) && GoToAttackForce(_changeFormConfig._skillWhenChangeForm))
		{
			_changingForm = true;
		}
		else
		{
			ChangeFormStart();
			ChangeFormSkillMap();
		}
	}

	/// <summary>
	/// The moment the form changes: effects and look of the changed form.
	/// </summary>
	protected override void ChangeFormStart()
	{
		_formChanged = true;
		_orgSkillMapIndex = _aiSkillLevel;
		if (_changeFormConfig._mmFXConifg != null)
		{
			_changeFormConfig._mmFXConifg.PlayEffect(_changeFormConfig._fxAfterChangeForm, _owner, 0f);
		}
		if (_owner.agtAvatar != null)
		{
			_owner.agtAvatar.MatFXChageForm(true);
		}
	}

	/// <summary>
	/// Uses the skill map of the changed form.
	/// </summary>
	public void ChangeFormSkillMap()
	{
		_changingForm = false;
		ChangeAILevel(_changeFormConfig._skillMapAfterChangeForm);
		_agtAttackCount.AttackLevel = _aiSkillLevel;
	}

	/// <summary>
	/// Goes back to the first form, with the reset skill when there is one; during an attack it
	/// waits for the next idle.
	/// </summary>
	protected override void ResetForm()
	{
		if (!_formChanged && !_changingForm)
		{
			return;
		}
		if (_state.CurrentStateID == AIAgent.STATE.ATTACK && _changeFormConfig != null && !string.IsNullOrEmpty(_changeFormConfig._skillWhenResetForm))
		{
			_needResetForm = true;
			return;
		}
		if (_changeFormConfig == null || string.IsNullOrEmpty(_changeFormConfig._skillWhenResetForm) || !GoToAttackForce(_changeFormConfig._skillWhenResetForm))
		{
			ResetFormStart();
			ResetFormSkillMap();
		}
	}

	/// <summary>
	/// The moment the form goes back.
	/// </summary>
	protected override void ResetFormStart()
	{
		_formChanged = false;
		_changingForm = false;
		if (_changeFormConfig != null && _changeFormConfig._mmFXConifg != null)
		{
			_changeFormConfig._mmFXConifg.StopEffect();
		}
		if (_owner.agtAvatar != null)
		{
			_owner.agtAvatar.MatFXChageForm(false);
		}
	}

	/// <summary>
	/// Uses the skill map the AI had before it changed form.
	/// </summary>
	public void ResetFormSkillMap()
	{
		_needResetForm = false;
		ChangeAILevel(_orgSkillMapIndex);
		_agtAttackCount.AttackLevel = _aiSkillLevel;
	}
	#endregion
}

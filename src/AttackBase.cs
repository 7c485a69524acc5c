using UnityEngine;

/// <summary>
/// One attack (one step of a skill) of an AIAgent. The attack state calls AttackEnter, then
/// AttackUpdate every frame, and AttackQuit when it leaves; animation events and key presses are
/// handed on to the Ani*/AnimEvent*/key methods. AttackEnd marks the attack done and tells the AI.
/// </summary>
public class AttackBase : MonoBehaviour, EWAgent
{
	public enum ATTACK_STATE
	{
		STEP_1,
		ALL_DONE,
	}

	[AnimationList]
	public string _attackAnimation = string.Empty;
	public AttackInfo _attackInfo = new AttackInfo();
	public AttackConditions[] _attackConditions;
	/// <summary>
	/// Times the animation loops before the attack may end; 0 ends it after the first play.
	/// </summary>
	public int _animationCount = 0;
	public bool _endByAnimationOver = true;
	public bool _endByHitTarget = false;
	public bool _isFinalAttack = false;
	public float _godTime = 0f;
	public float _levitateAttenChange = 0f;
	public float _attackLastTimeDefault = 0f;
	/// <summary>
	/// First hit of its skill: starting it counts a skill use.
	/// </summary>
	public bool _isFirstAttack = false;
	/// <summary>
	/// When it ends, keys pressed during it do not start the next attack.
	/// </summary>
	public bool _ignoreInputWhenEnd = false;
	public bool _showSkillTipWhenStart = false;
	/// <summary>
	/// Reaction and its length that the owner's weapon gives while this attack runs.
	/// </summary>
	public EW_HIT_TYPE _hitType = EW_HIT_TYPE.NONE;
	public float _hurtEffectTime = 0f;
	public int _energyCost = 0;
	/// <summary>
	/// Waits _attackEndDelayTime before going on to the next hit.
	/// </summary>
	public bool _attackEndDelay = false;
	public float _attackEndDelayTime = 0f;
	public bool _pauseCamera = false;
	/// <summary>
	/// Leaving the attack puts its skill in cool down.
	/// </summary>
	public bool _makeSkillCD = true;
	/// <summary>
	/// Fire port that bullets of this attack leave from.
	/// </summary>
	public string _firePortName = string.Empty;
	public MMediaEffectAC _mmEffectMap;
	public TargetChoiceConfig _targetChoiceConfig;

	protected AIAgent _owner;
	protected int _attackAniCode;
	protected ATTACK_STATE _currentState = ATTACK_STATE.STEP_1;
	protected EW_KEY_BIND _currentBindKey = EW_KEY_BIND.NONE;
	protected int _currentAnimationCount;
	protected int _hitTargetCount;
	protected int _nextAttackIdx = -1;
	protected bool _attackCanSwitch;
	protected bool _shouldGotoNextHit;
	protected bool _cacheKeyPress;
	protected bool _endByAnimationOverThisTime;
	protected bool _isInDefy;
	protected float _attackLastTime;
	protected float _timeCounter;
	/// <summary>
	/// Time since AttackEnter, the time that effects of the attack are played at.
	/// </summary>
	protected float _baseTimeCounter;
	/// <summary>
	/// Set while the attack may be left for another state before it can switch.
	/// </summary>
	protected bool _canSwitchToOtherState;
	protected SkillData _skillData;

	protected ActionController _ownerAC
	{
		get { return _owner == null ? null : _owner.ACOwner; }
	}

	public AIAgent Owner
	{
		get { return _owner; }
	}

	public int AttackAniCode
	{
		get { return _attackAniCode; }
	}

	public float AttackLastTime
	{
		get { return _attackLastTime; }
		set { _attackLastTime = value; }
	}

	public ATTACK_STATE CurrentState
	{
		get { return _currentState; }
	}

	public bool AttackCanSwitch
	{
		get { return _attackCanSwitch; }
		set { _attackCanSwitch = value; }
	}

	public bool IsInDefy
	{
		get { return _isInDefy; }
		set { _isInDefy = value; }
	}

	public int NextAttackIdx
	{
		get { return _nextAttackIdx; }
		set { _nextAttackIdx = value; }
	}

	public bool IsFirstAttack
	{
		get { return _isFirstAttack; }
	}

	public bool IsFinalAttack
	{
		get { return _isFinalAttack; }
	}

	public bool ShouldGotoNextHit
	{
		get { return _shouldGotoNextHit; }
		set { _shouldGotoNextHit = value; }
	}

	public bool MakeSkillCD
	{
		get { return _makeSkillCD; }
	}

	public bool TargetChoiceConfigValid
	{
		get { return _targetChoiceConfig != null && _targetChoiceConfig._valid; }
	}

	protected int FirePortIdx
	{
		get { return _ownerAC.ACGetFirePortIndex(_firePortName); }
	}

	public virtual void ResetAgent()
	{
		ResetSteps();
		_isInDefy = false;
	}

	/// <summary>
	/// Back to the first step, with no hit, key or switch kept from the last run.
	/// </summary>
	private void ResetSteps()
	{
		_currentState = ATTACK_STATE.STEP_1;
		_currentAnimationCount = 0;
		_hitTargetCount = 0;
		_nextAttackIdx = -1;
		_attackCanSwitch = false;
		_shouldGotoNextHit = false;
		_cacheKeyPress = false;
		_timeCounter = 0f;
		_baseTimeCounter = 0f;
		_canSwitchToOtherState = false;
	}

	public virtual void InitAgent(EWObject owner)
	{
		_owner = owner as AIAgent;
		if (!string.IsNullOrEmpty(_attackAnimation))
		{
			_attackAniCode = Animator.StringToHash("Base." + _attackAnimation);
			AnimHash.RegisterMapping(_attackAniCode, "Base." + _attackAnimation);
		}
	}

	/// <summary>
	/// Takes the skill's level data (damage scale, element, armour break, rage gain) into the
	/// attack's info; false when there is none.
	/// </summary>
	public virtual bool InitSkillData(SkillData skillData, AIAgent owner)
	{
		if (skillData == null || skillData.CurLevelConfig == null)
		{
			return false;
		}
		_skillData = skillData;
		if (_owner == null)
		{
			InitAgent(owner);
		}
		SkillLevelData level = skillData.CurLevelConfig;
		_attackInfo._isFromSkill = true;
		_attackInfo._skillName = skillData._skillId;
		_attackInfo._damageScale = level._skillDamageScale;
		_attackInfo._elemType = level._elementType;
		_attackInfo._superArmorDestroyScale = level._superArmorDestroyScale;
		_attackInfo._CFPScale = level._changeFormPointScale;
		return true;
	}

	public virtual void AttackEnter()
	{
		ResetSteps();
		_endByAnimationOverThisTime = _endByAnimationOver;
		_attackLastTime = _attackLastTimeDefault;
		if (_mmEffectMap != null)
		{
			_mmEffectMap.PlayEffect(EW_EFFECT_EVENT_POS.AT_BEGIN, _ownerAC, 0f);
		}
		if (_godTime > 0f)
		{
			_owner.SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_GOD);
		}
	}

	public virtual void AttackUpdate()
	{
		// God time runs from the attack's start: the flag goes off on the frame it is crossed.
		if (_godTime > 0f && _timeCounter <= _godTime && _timeCounter + Time.deltaTime > _godTime)
		{
			_owner.ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_GOD);
		}
		_timeCounter += Time.deltaTime;
		_baseTimeCounter += Time.deltaTime;
	}

	/// <summary>
	/// Marks the attack done and lets the AI choose what follows.
	/// </summary>
	public virtual void AttackEnd()
	{
		if (_currentState == ATTACK_STATE.ALL_DONE)
		{
			return;
		}
		_currentState = ATTACK_STATE.ALL_DONE;
		_owner.AttackTaskChange(EWCommand.CMD.STATE_FINISH);
	}

	public virtual void AttackQuit()
	{
		if (_godTime > 0f)
		{
			_owner.ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_GOD);
		}
		_attackCanSwitch = false;
		_shouldGotoNextHit = false;
		_cacheKeyPress = false;
		_currentState = ATTACK_STATE.ALL_DONE;
	}

	/// <summary>
	/// The attack animation finished one loop.
	/// </summary>
	public void AniIsOver()
	{
		_currentAnimationCount++;
		AniOver();
	}

	protected virtual void AniOver()
	{
		if (_endByAnimationOverThisTime && _currentAnimationCount >= _animationCount)
		{
			AttackEnd();
		}
	}

	/// <summary>
	/// The animation reached the point from which the attack may be cancelled into the next one.
	/// </summary>
	public virtual void AniCanSwitch()
	{
		_attackCanSwitch = true;
	}

	public virtual void AniBeforeBulletFire()
	{
	}

	public virtual void AniBulletIsFire()
	{
	}

	public virtual void AnimEventCommandTime()
	{
	}

	public virtual void AnimEventStoneBoom()
	{
	}

	public virtual void AnimEventLifeDrain()
	{
	}

	/// <summary>
	/// A key went down or up during the attack; true when the attack used it.
	/// </summary>
	public virtual bool AttackKeyEvent(EW_KEY_BIND ekb, bool isPress)
	{
		if (isPress)
		{
			_cacheKeyPress = true;
		}
		return AKEvent(ekb, isPress);
	}

	protected virtual bool AKEvent(EW_KEY_BIND ekb, bool isPress)
	{
		return false;
	}

	public virtual bool DirectionKeyEvent(Vector3 direction, bool isPress)
	{
		return false;
	}

	/// <summary>
	/// This attack hit ac.
	/// </summary>
	public virtual void IsHitTarget(ActionController ac, int sharpness, EW_EQUIPMENTS_TYPE weaponType)
	{
		_hitTargetCount++;
		if (_endByHitTarget)
		{
			_endByAnimationOverThisTime = false;
		}
	}

	/// <summary>
	/// A bullet fired by this attack hit target.
	/// </summary>
	public virtual void OnBulletHit(EWBullet bullet, ActionController target)
	{
	}

	/// <summary>
	/// A bullet fired by this attack died.
	/// </summary>
	public virtual void OnBulletDead(EWBullet bullet)
	{
	}

	/// <summary>
	/// The owner stopped at the point it was moving to.
	/// </summary>
	public virtual void IsStopAtPoint()
	{
	}

	/// <summary>
	/// The owner moved this frame by delta while the attack runs.
	/// </summary>
	public virtual void OnMoveUpdate(Vector3 delta)
	{
	}
}

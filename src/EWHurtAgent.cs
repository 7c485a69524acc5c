using UnityEngine;

/// <summary>
/// Takes the hits a character receives. HandleHit runs one hit through the steps that subclasses
/// override: HandleHitSpec (damage changes and the reaction), HandleHitCollider (where it landed),
/// then the damage, HandleHitState (the state the AI goes to) and HandleHitFX. The chosen reaction
/// waits in NextHitType until the hurt state takes it with ApplyNextHitType.
/// </summary>
public class EWHurtAgent : MonoBehaviour, EWAgent
{
	public ACStateHurtConfigList _hurtConfig;
	public HitTypeFXMapConfig _hitTypeFXConfig;
	public bool _canBeHitDown = true;
	public bool _canBeHitLevitate = true;
	public bool _canBeHitFly = true;
	public bool _canBeHitAfterDeath = false;
	public bool _haveRandomNormalHurt = false;
	public int _levitateComboCountMax = 10;

	protected AIAgent _ownerAI;
	protected EW_HIT_TYPE _curHitType = EW_HIT_TYPE.NONE;
	protected EW_HIT_TYPE _nextHitType = EW_HIT_TYPE.NONE;
	protected int _curHurtAnimHash;
	protected float _effectTime;
	protected float _hurtTimer;
	protected int _hitStrength;
	protected EW_OBJECT_TYPE _attackerType;
	protected Vector3 _hitDirection = Vector3.zero;
	protected LevitateHitConfig _curHitConfig;
	protected int _curLevitateComboCount;
	protected float _curLevitateAttenCorrect;
	protected bool _curLevitateEnd;
	protected bool _animLanded;
	protected ActionController _inflictorAC;
	protected bool _alreadyDeadWhenHurt;
	protected AttackResultInfo _resultInfo = new AttackResultInfo();

	protected ActionController _ownerAC
	{
		get { return _ownerAI == null ? null : _ownerAI.ACOwner; }
	}

	public EW_HIT_TYPE CurHitType
	{
		get { return _curHitType; }
		set { _curHitType = value; }
	}

	public EW_HIT_TYPE NextHitType
	{
		get { return _nextHitType; }
		set { _nextHitType = value; }
	}

	public int CurHurtAnimHash
	{
		get { return _curHurtAnimHash; }
	}

	public float EffectTime
	{
		get { return _effectTime; }
		set { _effectTime = value; }
	}

	public Vector3 HitDirection
	{
		get { return _hitDirection; }
		set { _hitDirection = value; }
	}

	public int CurLevitateComboCount
	{
		get { return _curLevitateComboCount; }
	}

	public bool AlreadyDeadWhenHurt
	{
		get { return _alreadyDeadWhenHurt; }
		set { _alreadyDeadWhenHurt = value; }
	}

	public virtual void ResetAgent()
	{
		_curHitType = EW_HIT_TYPE.NONE;
		_nextHitType = EW_HIT_TYPE.NONE;
		_curHurtAnimHash = 0;
		_effectTime = 0f;
		_hurtTimer = 0f;
		_hitDirection = Vector3.zero;
		_alreadyDeadWhenHurt = false;
		ResetHitConfig();
	}

	public virtual void InitAgent(EWObject owner)
	{
		_ownerAI = owner as AIAgent;
		if (_hurtConfig != null)
		{
			_hurtConfig.Init();
		}
	}

	protected void ResetHitConfig()
	{
		_curHitConfig = null;
		_curLevitateComboCount = 0;
		_curLevitateAttenCorrect = 0f;
		_curLevitateEnd = false;
		_animLanded = false;
		_inflictorAC = null;
	}

	/// <summary>
	/// Runs one hit on the owner and returns its result; null when the hit was refused.
	/// </summary>
	public virtual AttackResultInfo HandleHit(AttackUnit attackUnit, AttackInfo attackInfo, ActionController attackAC, AttackBase attack,
		MessageReciever msgReceiver, Collider collider, int formulaDamage, DMG_RESULT_TYPE resultType, EWCommand.CMD cmd)
	{
		_resultInfo.Reset();
		_resultInfo._formulaDamage = formulaDamage;
		_resultInfo._finalDamage = formulaDamage;
		_resultInfo._resultType = resultType;
		_alreadyDeadWhenHurt = !_ownerAC.IsAlive;

		if (!HandleHitSpec(attackUnit, attackInfo, attackAC, attack, _resultInfo, cmd))
		{
			return null;
		}
		if (msgReceiver != null && collider != null)
		{
			HandleHitCollider(msgReceiver, collider, _resultInfo);
		}

		_ownerAC.ACTakeDamage(_resultInfo._finalDamage, attackAC);
		HandleHitState(attackInfo, _resultInfo, cmd);
		HandleHitFX(attackInfo, _resultInfo._hitBodyPart, _resultInfo._hitPos);
		return _resultInfo;
	}

	/// <summary>
	/// False when the owner takes no hit at all (invincible, or dead and not hittable then).
	/// </summary>
	protected virtual bool HandleHitSpec(AttackUnit attackUnit, AttackInfo attackInfo, ActionController attackAC, AttackBase attack, AttackResultInfo resultInfo, EWCommand.CMD cmd)
	{
		if (_ownerAI.HasActionSwitchFlag(EW_ACTION_SWITCH_FLAG.INVINCIBLE) || _ownerAI.HasActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_GOD))
		{
			return false;
		}
		if (!_ownerAC.IsAlive && !_canBeHitAfterDeath)
		{
			return false;
		}
		return true;
	}

	protected virtual EW_HIT_TYPE HandleHitType(AttackUnit attackUnit, AttackInfo attackInfo, ActionController attackAC, int damage)
	{
		EW_HIT_TYPE hitType = attackInfo._hitType;
		if (hitType != EW_HIT_TYPE.NONE)
		{
			NextHitType = hitType;
			_effectTime = attackInfo._effectTime;
		}
		return hitType;
	}

	protected virtual void HandleHitCollider(MessageReciever msgReceiver, Collider collider, AttackResultInfo resultInfo)
	{
		resultInfo._hitPos = collider.transform.position;
	}

	protected virtual void HandleHitState(AttackInfo attackInfo, AttackResultInfo resultInfo, EWCommand.CMD cmd)
	{
		if (!_ownerAC.IsAlive)
		{
			_ownerAI.SetNextState(AIAgent.STATE.DEAD, true);
		}
		else if (resultInfo._hitType != EW_HIT_TYPE.NONE)
		{
			_ownerAI.SetNextState(AIAgent.STATE.HURT);
		}
	}

	protected virtual void HandleHitFX(AttackInfo attackInfo, EW_BODY_PART hitBodyPart, Vector3 hitPos)
	{
	}

	/// <summary>
	/// A hit with no state change: the hurt animation is not played, only the hurt effect.
	/// </summary>
	protected virtual void HurtBlend(EW_HIT_TYPE hitType)
	{
		if (_hitTypeFXConfig != null && hitType != EW_HIT_TYPE.NONE)
		{
			_hitTypeFXConfig.PlayHurtFX(hitType, _ownerAC);
		}
	}

	/// <summary>
	/// The hurt state starts: the queued reaction becomes the current one and picks its animation.
	/// </summary>
	public virtual void ApplyNextHitType()
	{
		if (_nextHitType != EW_HIT_TYPE.NONE)
		{
			_curHitType = _nextHitType;
			_nextHitType = EW_HIT_TYPE.NONE;
		}
		_hurtTimer = _effectTime;
		_curHurtAnimHash = _hurtConfig != null ? _hurtConfig.GetHurtAnim(_curHitType, _ownerAC) : AnimHash.HURT_NOMAL;
	}

	/// <summary>
	/// Called every frame of the hurt state: the reaction lasts its effect time.
	/// </summary>
	public virtual void HurtUpdate()
	{
		if (_hurtTimer > 0f)
		{
			_hurtTimer -= Time.deltaTime;
			if (_hurtTimer <= 0f)
			{
				_curHitType = EW_HIT_TYPE.NONE;
				_ownerAI.HurtTaskChange(EWCommand.CMD.STATE_DONE);
			}
		}
	}

	public void PlayCurHitTypeFX()
	{
		if (_hitTypeFXConfig != null)
		{
			_hitTypeFXConfig.PlayHurtFX(_curHitType, _ownerAC);
		}
	}

	public void StopCurHitTypeFX()
	{
		if (_hitTypeFXConfig != null)
		{
			_hitTypeFXConfig.StopHurtFX(_curHitType);
		}
	}
}

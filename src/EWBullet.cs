using UnityEngine;
using System.Collections;

/// <summary>
/// A fired bullet. Fire starts STATE, which runs while _inState is set; the bullet dies when its
/// life time is over or it is killed, and then goes back to its pool.
/// </summary>
public class EWBullet : EWObject, AttackUnit
{
	public BulletHitInfo[] _hitInfo = new BulletHitInfo[0];
	public AttackInfo _attackInfo = new AttackInfo();
	public LevitateHitConfig _hitConfig;
	public MessageReciever _damageReceiver;

	protected ActionController _ownerAC;
	protected Eot[] _eots;
	protected bool _inState;
	protected bool _isDead;
	protected float _lifeTimer;
	protected AttackBase _ownerAttack;

	public bool IsDead
	{
		get { return _isDead; }
	}

	public EW_OBJECT_TYPE GetObjType()
	{
		return EW_OBJECT_TYPE.OBJ_BULLET;
	}

	public ActionController GetOwner()
	{
		return _ownerAC;
	}

	public void SetOwner(ActionController owner)
	{
		_ownerAC = owner;
	}

	public EW_OBJECT_TYPE GetAttackerType()
	{
		return EW_OBJECT_TYPE.OBJ_BULLET;
	}

	public Eot[] GetEots()
	{
		return _hitInfo.Length > 0 ? _hitInfo[0]._eots : _eots;
	}

	/// <summary>
	/// Its damage receiver hit a body (a HURT_* command, _param1 the actor, _param2 the receiver,
	/// _param3 the collider): the owner resolves the hit with the bullet's attack info.
	/// </summary>
	public override bool HandleCommand(ref EWCommand ewd)
	{
		if ((int)ewd._cmd > 500 && !_isDead && _ownerAC != null)
		{
			ActionController target = ewd._param1 as ActionController;
			if (_ownerAC.ResolveAttack(this, _attackInfo, target, _ownerAttack, ewd._param2 as MessageReciever, ewd._param3 as Collider, ewd._cmd) != null)
			{
				OnHitTarget(target);
			}
		}
		return true;
	}

	/// <summary>
	/// Starts the bullet for owner's attack.
	/// </summary>
	public virtual void Fire(ActionController owner, AttackBase attack)
	{
		SetOwner(owner);
		_ownerAttack = attack;
		_isDead = false;
		_lifeTimer = _hitInfo.Length > 0 ? _hitInfo[0]._lifeTime : 0f;
		StartCoroutine(STATE());
	}

	public virtual void Kill()
	{
		_isDead = true;
	}

	/// <summary>
	/// The bullet hit target; the firing attack hears of it.
	/// </summary>
	public virtual void OnHitTarget(ActionController target)
	{
		if (_ownerAttack != null)
		{
			_ownerAttack.OnBulletHit(this, target);
		}
		if (_hitInfo.Length > 0 && !_hitInfo[0]._canPenetrate)
		{
			Kill();
		}
	}

	protected virtual IEnumerator STATE()
	{
		_inState = true;
		if (null != _damageReceiver)
		{
			_damageReceiver.ActiveLogic();
		}
		while (_inState)
		{
			if (_lifeTimer > 0f)
			{
				_lifeTimer -= Time.deltaTime;
				if (_lifeTimer <= 0f)
				{
					_isDead = true;
				}
			}
			if (_isDead)
			{
				_inState = false;
			}
			yield return null;
		}
		if (null != _damageReceiver)
		{
			_damageReceiver.DeactiveLogic();
		}
	}
}

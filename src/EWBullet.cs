using UnityEngine;
using System.Collections;

/// <summary>
/// A fired bullet. Fire starts STATE, which runs while _inState is set; the bullet dies when its
/// life time is over or it is killed, and then goes back to its pool.
/// </summary>
public class EWBullet : AttackUnit
{
	public BulletHitInfo[] _hitInfo = new BulletHitInfo[0];
	public AttackInfo _attackInfo = new AttackInfo();
	public LevitateHitConfig _hitConfig;
	public MessageReciever _damageReceiver;

	protected bool _inState;
	protected bool _isDead;
	protected float _lifeTimer;
	protected AttackBase _ownerAttack;

	public bool IsDead
	{
		get { return _isDead; }
	}

	public AttackBase OwnerAttack
	{
		get { return _ownerAttack; }
	}

	public override Eot[] GetEots()
	{
		return _hitInfo.Length > 0 ? _hitInfo[0]._eots : _eots;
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

/*
 * Proximity wait attack. In STEP_1 it counts elapsed time, and from _minSleepTime it enables the
 * sphere trigger. A live player entering the trigger sets a flag, and the next update ends the
 * attack. Otherwise the attack ends after _maxSleepTime. The end of an animation is ignored,
 * attack keys are swallowed and the trigger is disabled on quit.
 */
using UnityEngine;
using animatorhashes;

public class AttackBoomClose : AttackBase
{
	public float _minSleepTime = 2f;

	public float _maxSleepTime = 4f;

	public SphereCollider _boomCollider;

	protected float _timeCount;

	protected bool _targetInRange;

	public override void InitAgent(EWObject owner)
	{
		base.InitAgent(owner);
	}

	/// <summary>
	/// Left empty so the animation finishing never ends the attack; only the timer or the trigger
	/// can.
	/// </summary>
	protected override void AniOver()
	{
	}

	public override void AttackEnter()
	{
		base.AttackEnter();
		_timeCount = 0f;
		_targetInRange = false;
		_currentState = AttackBase.ATTACK_STATE.STEP_1;
	}

	public override void AttackUpdate()
	{
		base.AttackUpdate();
		if (_currentState == AttackBase.ATTACK_STATE.STEP_1)
		{
			_timeCount += Time.deltaTime;
			// With the defaults of 2 and 4, the trigger is armed after 2 s and the attack ends
			// after 4 s at the latest.
			if (_timeCount > _maxSleepTime || _targetInRange)
			{
				AttackEnd();
			}
			else if (_timeCount >= _minSleepTime && !_boomCollider.enabled)
			{
				_boomCollider.enabled = true;
			}
		}
	}

	protected void OnJump(ref Vector3 pos, float process)
	{
		_owner.ACOwner.agtMove.SetPosition(pos);
	}

	/// <summary>
	/// Unity trigger callback; it only takes effect while the collider is enabled, which is from
	/// _minSleepTime until quit.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		ActionController aCByCollider = ActionControllerManager.Instance.GetACByCollider(other);
		if (aCByCollider != null && aCByCollider.IsAlive && aCByCollider.IsPlayer)
		{
			_targetInRange = true;
		}
	}

	protected override bool AKEvent(EW_KEY_BIND ekb, bool isPress)
	{
		return true;
	}

	public override void AniBulletIsFire()
	{
		base.AniBulletIsFire();
	}

	public override void AttackEnd()
	{
		_attackCanSwitch = true;
		_shouldGotoNextHit = true;
		base.AttackEnd();
	}

	public override void AttackQuit()
	{
		base.AttackQuit();
		_boomCollider.enabled = false;
	}
}

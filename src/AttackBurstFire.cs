/*
 * Timed rapid-fire attack. The attack animation is replayed each time it finishes, until
 * _burstTime seconds pass; then play speed returns to 1 and the attack ends with a next-hit
 * request. Attack presses, spaced by the _pressCD cooldown, raise the play speed by one boost
 * every _pressCountAnimSpeedBoost accepted presses. A decay timer lowers the speed every
 * _animSpeedAttenCD seconds. Both changes are clamped to the min and max speeds. Direction input
 * turns the owner.
 */
using UnityEngine;
using animatorhashes;

public class AttackBurstFire : AttackBase
{
	private float _burstTimer;

	public float _burstTime = 10f;

	public float _animSpeedMax = 5f;

	public float _animSpeedMin = 1f;

	public float _animSpeedBoostEachPress = 0.2f;

	private float _curAnimSpeed = 1f;

	public float _pressCD = 0.1f;

	private float _pressCDTimer;

	private int _pressCount;

	public int _pressCountAnimSpeedBoost = 2;

	public float _animSpeedAttenCD = 0.5f;

	public float _animSpeedAttenValue = 0.2f;

	private float _animSpeedAttenCDTimer;

	public override void AttackEnter()
	{
		base.AttackEnter();
		_ownerAC.agtAnim.LoopCountEnabled = true;
		_burstTimer = 0f;
		_curAnimSpeed = 1f;
		_pressCount = 0;
		// Both timers start full, so the first accepted press and the first decay each wait one
		// whole period.
		_pressCDTimer = _pressCD;
		_animSpeedAttenCDTimer = _animSpeedAttenCD;
	}

	public override void AttackUpdate()
	{
		base.AttackUpdate();
		_burstTimer += Time.deltaTime;
		if (_burstTimer >= _burstTime)
		{
			_burstTimer = 0f;
			// Play speed is reset before ending, so the next state does not inherit a boosted
			// speed.
			_curAnimSpeed = 1f;
			_owner.ACOwner.AnimPlaySpeed = _curAnimSpeed;
			_shouldGotoNextHit = true;
			_attackCanSwitch = true;
			AttackEnd();
		}
		else
		{
			if (_pressCDTimer > 0f)
			{
				_pressCDTimer -= Time.deltaTime;
				if (_pressCDTimer < 0f)
				{
					_pressCDTimer = 0f;
				}
			}
			if (_animSpeedAttenCDTimer > 0f)
			{
				_animSpeedAttenCDTimer -= Time.deltaTime;
				// The decay period restarts on expiry; with the defaults a speed of 1.4 drops to
				// 1.2 every 0.5 s and then stays at the 1.0 minimum.
				if (_animSpeedAttenCDTimer <= 0f)
				{
					_animSpeedAttenCDTimer = _animSpeedAttenCD;
					_curAnimSpeed -= _animSpeedAttenValue;
					_curAnimSpeed = Mathf.Clamp(_curAnimSpeed, _animSpeedMin, _animSpeedMax);
					_owner.ACOwner.AnimPlaySpeed = _curAnimSpeed;
				}
			}
		}
	}

	public override void AttackEnd()
	{
		base.AttackEnd();
	}

	public override void AttackQuit()
	{
		base.AttackQuit();
		_ownerAC.agtAnim.LoopCountEnabled = false;
	}

	protected override void AniOver()
	{
		// Replaying the animation keeps the loop going until the burst timer ends the attack.
		_owner.ACOwner.ACPlayAnimation(_attackAniCode, 0f);
	}

	public override void AniBeforeBulletFire()
	{
		base.AniBeforeBulletFire();
	}

	public override void AniBulletIsFire()
	{
		base.AniBulletIsFire();
	}

	public override bool AttackKeyEvent(EW_KEY_BIND ekb, bool isPress)
	{
		// Accepts ATTACK_1 or the key bound to this attack, on press only and only once the
		// cooldown is zero; any key returns true and is consumed.
		if (isPress && (ekb == EW_KEY_BIND.ATTACK_1 || ekb == _currentBindKey) && _pressCDTimer == 0f)
		{
			_pressCount++;
			// With the defaults, every 2 accepted presses add 0.2, so 4 presses take 1.0 to 1.4,
			// capped at 5.
			if (_pressCount >= _pressCountAnimSpeedBoost)
			{
				_pressCount = 0;
				_curAnimSpeed += _animSpeedBoostEachPress;
				_curAnimSpeed = Mathf.Clamp(_curAnimSpeed, _animSpeedMin, _animSpeedMax);
				_owner.ACOwner.AnimPlaySpeed = _curAnimSpeed;
			}
			_pressCDTimer = _pressCD;
		}
		return true;
	}

	private void FireBullet()
	{
		_owner.ACOwner.ACFire(FirePortIdx, -1f);
	}

	public override bool DirectionKeyEvent(Vector3 direction, bool isPress)
	{
		if (isPress)
		{
			_owner.ACOwner.ACRotateTo(direction, -1f, true);
		}
		return true;
	}

	public override bool InitSkillData(SkillData skillData, AIAgent owner)
	{
		if (base.InitSkillData(skillData, owner))
		{
			if (skillData.CurLevelConfig._para1Value > 0f && skillData.CurLevelConfig._para1Value > 0f)
			{
				// A positive _para1Value replaces the burst duration, truncated to whole seconds;
				// for example 7.8 gives 7.
				_burstTime = (int)skillData.CurLevelConfig._para1Value;
			}
			return true;
		}
		return false;
	}
}

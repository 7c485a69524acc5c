using UnityEngine;

/// <summary>
/// The rage of an AI: events (being hit, an attack that hit nothing, the target staying far) add
/// rage; when it is full the AI goes into rage (AIAgent.MakeRage) and it starts again from 0.
/// </summary>
public class RageAgent : MonoBehaviour, EWAgent
{
	public enum RageEvent
	{
		BE_HIT = 0,
		ATTACK_OVER_WITH_NOHIT,
	}

	public bool _enabled = true;
	public float _rageMax = 100f;
	public float _rageBeHit = 5f;
	/// <summary>
	/// Added instead of _rageBeHit for a strong hit (critical).
	/// </summary>
	public float _rageBeHitStrong = 10f;
	/// <summary>
	/// Being hit by a bullet adds this share of the hit's rage.
	/// </summary>
	public float _bulletFactor = 0.5f;
	public float _rageAttackNoHit = 10f;
	/// <summary>
	/// Rage a second while the target is farther than _targetFarDistance.
	/// </summary>
	public float _rageTargetFarPerSecond = 5f;
	public float _targetFarDistance = 8f;

	protected AIAgent _ownerAI;
	protected float _rage;
	protected float _lastDistanceTime = -1f;

	public void ResetAgent()
	{
		_rage = 0f;
		_lastDistanceTime = -1f;
	}

	public void InitAgent(EWObject owner)
	{
		_ownerAI = owner as AIAgent;
		if (_ownerAI == null && owner is ActionController)
		{
			_ownerAI = (owner as ActionController).agtAI;
		}
		ResetAgent();
	}

	/// <summary>
	/// Being hit: a bullet counts less, strong counts more.
	/// </summary>
	public void TryEvent(RageEvent evt, EW_OBJECT_TYPE attackerType, bool strong = false)
	{
		float value = 0f;
		if (evt == RageEvent.BE_HIT)
		{
			value = strong ? _rageBeHitStrong : _rageBeHit;
			if (attackerType == EW_OBJECT_TYPE.OBJ_BULLET)
			{
				value *= _bulletFactor;
			}
		}
		else if (evt == RageEvent.ATTACK_OVER_WITH_NOHIT)
		{
			value = _rageAttackNoHit;
		}
		AddRage(value);
	}

	public void TryEvent(RageEvent evt, EWWeapon.WEAPON_HIT_TYPE hitType)
	{
		TryEvent(evt, EW_OBJECT_TYPE.OBJ_NORMAL, false);
	}

	/// <summary>
	/// The target stays far: rage grows with the time since the last check.
	/// </summary>
	public void UpdateTargetDistance(ActionController target)
	{
		float now = Time.time;
		float dt = _lastDistanceTime < 0f ? 0f : now - _lastDistanceTime;
		_lastDistanceTime = now;
		if (target == null || _ownerAI == null || _ownerAI.ACOwner == null)
		{
			return;
		}
		if (Vector3.Distance(target.ThisTransform.position, _ownerAI.ACOwner.ThisTransform.position) > _targetFarDistance)
		{
			AddRage(_rageTargetFarPerSecond * dt);
		}
	}

	/// <summary>
	/// The AI went up a level: rage starts again.
	/// </summary>
	public void OnLevelUp()
	{
		ResetAgent();
	}

	protected void AddRage(float value)
	{
		if (!_enabled || value <= 0f || _ownerAI == null)
		{
			return;
		}
		_rage += value;
		if (_rage >= _rageMax)
		{
			_rage = 0f;
			_ownerAI.MakeRage();
		}
	}
}

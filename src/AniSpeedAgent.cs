using UnityEngine;

/// <summary>
/// Slows the owner's animation for a moment on hits: the play speed falls to a low value, stays
/// there a short time and then climbs back to 1.
/// </summary>
public class AniSpeedAgent : MonoBehaviour, EWAgent
{
	protected enum PHASE
	{
		NONE,
		DOWN,
		HOLD,
		UP,
	}

	protected ActionController _owner;
	protected PHASE _phase = PHASE.NONE;
	protected float _curSpeed = 1f;
	protected float _speedDown;
	protected float _speedUp;
	protected float _minPlaySpeed;
	protected float _holdTimer;

	public void ResetAgent()
	{
		StopEffect(false);
	}

	public void InitAgent(EWObject owner)
	{
		_owner = owner as ActionController;
	}

	/// <summary>
	/// Starts a slowdown: the speed falls by speedDown a second to minPlaySpeed, stays there
	/// minPlayTime plus minPlayLastTime, and rises by speedUp a second back to 1. dumpReduce (0..1)
	/// shortens the stay for attacks that already hit many targets.
	/// </summary>
	public void SlowDownAnimation(float speedDown, float speedUp, float minPlaySpeed, float minPlayTime, float minPlayLastTime, float dumpReduce)
	{
		_speedDown = Mathf.Max(speedDown, 0.01f);
		_speedUp = Mathf.Max(speedUp, 0.01f);
		_minPlaySpeed = Mathf.Clamp(minPlaySpeed, 0f, 1f);
		_holdTimer = Mathf.Max(0f, minPlayTime + minPlayLastTime);
		if (dumpReduce > 0f && dumpReduce < 1f)
		{
			_holdTimer *= dumpReduce;
		}
		_phase = PHASE.DOWN;
	}

	/// <summary>
	/// Ends the slowdown; resetSpeed puts the play speed back to 1 at once.
	/// </summary>
	public void StopEffect(bool resetSpeed)
	{
		_phase = PHASE.NONE;
		_curSpeed = 1f;
		if (resetSpeed && _owner != null)
		{
			_owner.AnimPlaySpeed = 1f;
		}
	}

	void Update()
	{
		if (_phase == PHASE.NONE || _owner == null)
		{
			return;
		}
		// Real time, not Time.deltaTime, would be the same here: the slowdown changes only the
		// animation speed.
		float dt = Time.deltaTime;
		if (_phase == PHASE.DOWN)
		{
			_curSpeed -= _speedDown * dt;
			if (_curSpeed <= _minPlaySpeed)
			{
				_curSpeed = _minPlaySpeed;
				_phase = PHASE.HOLD;
			}
		}
		else if (_phase == PHASE.HOLD)
		{
			_holdTimer -= dt;
			if (_holdTimer <= 0f)
			{
				_phase = PHASE.UP;
			}
		}
		else if (_phase == PHASE.UP)
		{
			_curSpeed += _speedUp * dt;
			if (_curSpeed >= 1f)
			{
				_curSpeed = 1f;
				_phase = PHASE.NONE;
			}
		}
		_owner.AnimPlaySpeed = _curSpeed;
	}
}

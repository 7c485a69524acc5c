/*
 * Runs the armor-1-broken state for normal enemies. On entry it plays either a loop animation or
 * the state's own one. Each frame it checks recovery, using the owner's shared timer when
 * _universalTimerForArmor1Broken is set and its own countdown otherwise.
 */
#define LOGGING_LEVEL_ERROR
using UnityEngine;
using System.Collections;

public class EWStateArmor1Break_normal : EWStateAgent
{
	[AnimationList]
	public string _animLoop;
	protected int _animHashLoop;
	private float _timerRecover;
	
	public override void Run()
	{
		this.StartCoroutine(STATE());
	}
	
	private void Awake()
	{
		_currentStateID = AIAgent.STATE.ARMOR1_BROKEN;
	}

	public override void Init (AIAgent owner)
	{
		base.Init (owner);
		// The loop hash is only computed here, and PlayAnimation may use it, so Init has to run
		// before Run.
		_animHashLoop = Animator.StringToHash("Base." + _animLoop);
		AnimHash.RegisterMapping(_animHashLoop, "Base." + _animLoop);
	}
	
	private IEnumerator STATE()
	{
		_inState = true;
		_timerRecover = _stateOwner._timeForSuperArmor1Break;
		_stateOwner.Armor1BrokenTaskChange(EWCommand.CMD.STATE_ENTER);
		this.PlayAnimation();
		while (_inState)
		{
			if (_stateOwner._universalTimerForArmor1Broken)
			{
				// With the shared timer, IN_GOD is cleared and DONE is sent on every frame the
				// timer is at or below zero, not only once.
				if (_stateOwner.TimerArmor1Broken <= 0)
				{
					_stateOwner.ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_GOD);
					_stateOwner.Armor1BrokenTaskChange(EWCommand.CMD.STATE_DONE);
				}
			}
			else
			{
				if (_timerRecover > 0)
				{
					_timerRecover -= Time.deltaTime;
					_stateOwner.Armor1BrokenTaskChange(EWCommand.CMD.STATE_UPDATE);
					if (_timerRecover <= 0)
					{
						_stateOwner.Armor1BrokenTaskChange(EWCommand.CMD.STATE_DONE);
					}
				}
			}
			yield return null;
		}
		_stateOwner.Armor1BrokenTaskChange(EWCommand.CMD.STATE_QUIT);
		_stateOwner.ChangeState();
	}
	
	public override void PlayAnimation()
	{
		_stateOwner.ACOwner.ACPlayAnimation(_stateOwner.IntoLoopWhenArmorBroken ? _animHashLoop : _aniCode);
		_stateOwner.IntoLoopWhenArmorBroken = false;
	}
}

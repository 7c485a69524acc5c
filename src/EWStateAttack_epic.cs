/*
 * Runs the attack state around an AttackBase sub-agent given through SetSubAgent or
 * CurrentAttackBase. On entry it plays that attack's animation and sets its AttackLastTime. After
 * that it calls AttackUpdate on frames that are neither paused nor in the owner's attack end
 * delay.
 */
#define LOGGING_LEVEL_ERROR
using UnityEngine;
using System.Collections;

public class EWStateAttack_epic : EWStateAgent
{
	private AttackBase _attackBase;
	
	public AttackBase CurrentAttackBase
	{
		set{_attackBase = value;}
	}
	
	public override void ResetState()
	{
		base.ResetState();
		_attackBase = null;
	}
	
	public override void Run()
	{
		this.StartCoroutine(STATE());
	}
	
	public override void SetSubAgent(EWAgent ewa)
	{
		if (ewa != null)
		{
			// A sub-agent that is not an AttackBase yields null here.
			_attackBase = ewa as AttackBase;
		}
		else
		{
			_attackBase = null;
		}
	}
	
	public override EWAgent GetSubAgent()
	{
		return _attackBase;
	}
	
	private void Awake()
	{
		_currentStateID = AIAgent.STATE.ATTACK;
	}
	
	private IEnumerator STATE()
	{
		_inState = true;
		this.StateIn();
		_stateOwner.AttackTaskChange(EWCommand.CMD.STATE_ENTER);
		this.PlayAnimation();
		// AttackLastTime is a third of the current animation length, so a 1.5 s clip gives 0.5 s;
		// _attackBase must be assigned before Run.
		_attackBase.AttackLastTime = _stateOwner.ACOwner.AniGetAnimationLength() * 1 / 3;
		while (_inState)
		{
			if (!GameManager.Instance.GamePaused && !_stateOwner.IsInAttackEndDelay)
			{
				_attackBase.AttackUpdate();
			}
			yield return null;
		}
		_stateOwner.AttackTaskChange(EWCommand.CMD.STATE_QUIT);
		_stateOwner.ChangeState();
	}
	
	public override void PlayAnimation()
	{
		_stateOwner.ACOwner.ACPlayAnimation(_attackBase.AttackAniCode);
	}
	
	public override void StateIn()
	{
		_stateOwner.OnStateIn(_currentStateID);
	}
}

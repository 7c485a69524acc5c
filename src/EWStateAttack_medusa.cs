/*
 * Runs the attack state around an AttackBase sub-agent. It sends ENTER, plays the attack animation
 * and sets AttackLastTime. Then, on each frame that is neither paused nor in the owner's attack
 * end delay, it calls AttackUpdate and sends UPDATE.
 */
#define LOGGING_LEVEL_ERROR
using UnityEngine;
using System.Collections;

public class EWStateAttack_medusa : EWStateAgent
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
		_stateOwner.AttackTaskChange(EWCommand.CMD.STATE_ENTER);
		this.PlayAnimation();
		// A third of the current animation length, so 0.9 s gives 0.3 s; _attackBase must be
		// assigned before Run.
		_attackBase.AttackLastTime = _stateOwner.ACOwner.AniGetAnimationLength() * 1 / 3;
		while (_inState)
		{
			if (!GameManager.Instance.GamePaused && !_stateOwner.IsInAttackEndDelay)
			{
				_attackBase.AttackUpdate();
				_stateOwner.AttackTaskChange(EWCommand.CMD.STATE_UPDATE);
			}
			yield return null;
		}
		_stateOwner.AttackTaskChange(EWCommand.CMD.STATE_QUIT);
		_stateOwner.ChangeState();
	}
	
	public override void PlayAnimation()
	{
		// An attack code of -1 leaves the current animation untouched.
		if (_attackBase.AttackAniCode != -1)
		{
			_stateOwner.ACOwner.ACPlayAnimation(_attackBase.AttackAniCode);
		}
	}
}

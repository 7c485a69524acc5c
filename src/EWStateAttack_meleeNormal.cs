using UnityEngine;
using System.Collections;

/// <summary>
/// The ATTACK state of a normal fighter: AINormalWarrior.AttackEnter picks the attack (the hit of
/// the skill asked for) and hands it here by SetSubAgent; the state plays its animation and runs it
/// each frame until the AI leaves the state (the attack's end tells the AI, AttackTaskChange).
/// </summary>
public class EWStateAttack_meleeNormal : EWStateAgent
{
	private AttackBase _attackBase;

	public override void ResetState()
	{
		base.ResetState();
		_attackBase = null;
	}

	public override void Run()
	{
		StartCoroutine(STATE());
	}

	public override void SetSubAgent(EWAgent ewa)
	{
		_attackBase = ewa as AttackBase;
	}

	public override EWAgent GetSubAgent()
	{
		return _attackBase;
	}

	void Awake()
	{
		_currentStateID = AIAgent.STATE.ATTACK;
	}

	IEnumerator STATE()
	{
		_inState = true;
		_attackBase = null;
		StateIn();
		// the AI finds no attack: it has asked for IDLE already and the state ends
		_stateOwner.AttackTaskChange(EWCommand.CMD.STATE_ENTER);
		PlayAnimation();
		while (_inState)
		{
			if (_attackBase != null && !GameManager.Instance.GamePaused && !_stateOwner.IsInAttackEndDelay)
			{
				_attackBase.AttackUpdate();
			}
			StateProcess();
			yield return null;
		}
		StateOut();
		_stateOwner.AttackTaskChange(EWCommand.CMD.STATE_QUIT);
		_stateOwner.ChangeState();
	}

	public override void PlayAnimation()
	{
		if (_attackBase != null)
		{
			_stateOwner.ACOwner.ACPlayAnimation(_attackBase.AttackAniCode);
		}
	}
}

using UnityEngine;
using System.Collections;

/// <summary>
/// The RUN state of a normal fighter (AINormalWarrior.RunTaskChange answers it). The local player
/// runs while the direction key is held (the AI moves it along the key's direction) and is done
/// when it is let go. An AI runs to its target and finishes once within its attack range
/// (_attackRangeDistance); it is done when it has no live target.
/// </summary>
public class EWStateRun_meleeNormal : EWStateAgent
{
	public override void Run()
	{
		StartCoroutine(STATE());
	}

	void Awake()
	{
		_currentStateID = AIAgent.STATE.RUN;
	}

	IEnumerator STATE()
	{
		_inState = true;

		_stateOwner.RunTaskChange(EWCommand.CMD.STATE_ENTER);

		PlayAnimation();
		StateIn();

		while (_inState)
		{
			_stateOwner.RunTaskChange(EWCommand.CMD.STATE_UPDATE);
			ActionController self = _stateOwner.ACOwner;
			ActionController target = _stateOwner.ACTarget;
			AINormalWarrior fighter = _stateOwner as AINormalWarrior;
			if (self.IsLocalPlayer)
			{
				if (!_stateOwner.agtKey.keyIsPress(EW_KEY_BIND.DIRECTION))
				{
					_stateOwner.RunTaskChange(EWCommand.CMD.STATE_DONE);
				}
			}
			else if (target == null || !target.IsAlive)
			{
				_stateOwner.RunTaskChange(EWCommand.CMD.STATE_DONE);
			}
			else
			{
				Vector3 toTarget = target.ThisTransform.position - self.ThisTransform.position;
				toTarget.y = 0f;
				if (fighter != null && toTarget.magnitude <= fighter._attackRangeDistance)
				{
					_stateOwner.RunTaskChange(EWCommand.CMD.STATE_FINISH);
				}
				else
				{
					_stateOwner.MoveByDirection(toTarget, self._attrMoveSpeed.CurValue, 9999f);
				}
			}

			StateProcess();

			yield return null;
		}

		StateOut();

		_stateOwner.RunTaskChange(EWCommand.CMD.STATE_QUIT);

		_stateOwner.ChangeState();
	}
}

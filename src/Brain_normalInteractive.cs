/*
 * Chooses an AI owner's next state. InitAgent must run first to store the owner as an AIAgent.
 * GetNextStateByRun then maps the owner's liveness, the target and the search flag to DEAD,
 * ATTACK, IDLE or a move command. GetNextStateByBorn always yields IDLE.
 */
using UnityEngine;

[AddComponentMenu("EW3/Logic/EWObject/PlayAndEnemy/Agent/AI/BrainAgent/Brain_normalInteractive")]
public class Brain_normalInteractive : BrainAgent
{
	protected AIAgent     _owner;

	public Brain_normalInteractive()
	{
	}

	public void Reset()
	{
		ResetAgent();
		
		_owner = null;
	}

	public override void InitAgent(EWObject owner)
	{
		// The owner must be an AIAgent, because the cast otherwise leaves _owner null and
		// GetNextStateByRun dereferences it at once.
		_owner = owner as AIAgent;
	}
    public override AIAgent.STATE GetNextStateByRun(bool findedTarget, bool inFinding)
    {
        AIAgent.STATE state = AIAgent.STATE.MAX;

		if (_owner.ACOwner.IsAlive)
		{
			if (findedTarget && null != _owner.ACTarget && _owner.ACTarget.IsAlive)
			{
				_owner.agtAttackCount.Run();
				// A negative NextSkillID after Run gives IDLE instead of ATTACK, even though the
				// target is alive.
				if (_owner.agtAttackCount.NextSkillID >= 0)
				{
					state = AIAgent.STATE.ATTACK;
				}
				else
				{
					state = AIAgent.STATE.IDLE;
				}
			}
			else if(!inFinding)
			{
				state = AIAgent.STATE.IDLE;
			}
			else if (inFinding)
			{
                // A seekable target issues a move to its local position and leaves the state at
                // MAX; otherwise movement stops and the agent idles.
                if (_owner.CanSeekTarget())
                {
                    _owner.HandleInnerCmd(EWCommand.CMD.MOVE_TO_POINT, null, _owner.ACTarget.ThisTransform.localPosition, null, null);
                }
                else
                {
                    _owner.HandleInnerCmd(EWCommand.CMD.STOP_IS_ARRIVE_POINT, null);

                    state = AIAgent.STATE.IDLE;
                }
			}
		}
		else
		{
			state = AIAgent.STATE.DEAD;
		}

		return state;
    }

    public override AIAgent.STATE GetNextStateByBorn()
    {
		AIAgent.STATE state = AIAgent.STATE.MAX;

        state = AIAgent.STATE.IDLE;

		return state;
    }
}

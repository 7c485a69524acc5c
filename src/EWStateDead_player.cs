/*
 * Runs the player's death state for a fixed 3 seconds. Invincibility, no movement and no rotation
 * are set on entry and not cleared here. The dead task gets UPDATE every frame, DONE once on the
 * frame the timer crosses zero, and FINISH on every later frame until _inState goes false.
 * StateOut, QUIT and ChangeState then follow.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("EW3/Logic/EWObject/PlayAndEnemy/Agent/AI/State/Player/Dead")]
public class EWStateDead_player : EWStateAgent
{
    public EWStateDead_player() { }

    public override void Run()
    {
        StartCoroutine(STATE());
    }

    void Awake()
    {
        _currentStateID = AIAgent.STATE.DEAD;
    }

    IEnumerator STATE()
    {
        _inState = true;
        _stateOwner.DeadTaskChange(EWCommand.CMD.STATE_ENTER);

        float timeLast = 3f;

        _stateOwner.SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.INVINCIBLE);
        _stateOwner.SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_MOVE);
        _stateOwner.SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_ROTATE);

        PlayAnimation();

        StateIn();

        while (_inState)
        {
            _stateOwner.DeadTaskChange(EWCommand.CMD.STATE_UPDATE);

            if (timeLast > 0f)
            {
                timeLast -= Time.deltaTime;

                // DONE is sent exactly once, because on the next frame timeLast is already at or
                // below zero and the else branch runs instead.
                if (timeLast <= 0f)
                {
                    _stateOwner.DeadTaskChange(EWCommand.CMD.STATE_DONE);
                }
            }
            else
            {
                _stateOwner.DeadTaskChange(EWCommand.CMD.STATE_FINISH);
            }


            StateProcess();
            yield return null;
        }

        StateOut();
        _stateOwner.DeadTaskChange(EWCommand.CMD.STATE_QUIT);
        _stateOwner.ChangeState();
    }

}

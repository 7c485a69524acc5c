/*
 * Runs an idle state that lasts TimeForIdleThisTime seconds. STATE_UPDATE goes out every frame.
 * Once the timer ends, STATE_DONE is also sent each frame, but only while the owner's target
 * exists and is alive.
 */
using UnityEngine;
using System.Collections;

public class EWStateIdle_epic : EWStateAgent
{
    public EWStateIdle_epic() { }
	
    public override void Run()
    {
        StartCoroutine(STATE());
    }

    void Awake()
    {
        _currentStateID = AIAgent.STATE.IDLE;
    }

    IEnumerator STATE()
    {
        _inState = true;

        _stateOwner.IdleTaskChange(EWCommand.CMD.STATE_ENTER);

        float timeLast = _stateOwner.TimeForIdleThisTime;

        // Skips the animation if STATE_ENTER already cleared _inState; the loop is then skipped
        // too and the state ends at once.
        if (_inState)
        {
            PlayAnimation();
        }
        StateIn();

        while (_inState)
        {
            _stateOwner.IdleTaskChange(EWCommand.CMD.STATE_UPDATE);

            if (timeLast > 0f)
            {
                timeLast -= Time.deltaTime;
                
            }
            else if (_stateOwner.ACOwner.TargetAC != null && _stateOwner.ACOwner.TargetAC.IsAlive)
            {
                _stateOwner.IdleTaskChange(EWCommand.CMD.STATE_DONE);
            }

            StateProcess();
            yield return null;
        }

        StateOut();

        _stateOwner.IdleTaskChange(EWCommand.CMD.STATE_QUIT);

        _stateOwner.ChangeState();
    }
}

/*
 * Runs the monster idle state. After STATE_ENTER and the animation, the unit turns to its target
 * once. It then waits TimeForIdleThisTime seconds and afterwards sends STATE_DONE every frame
 * while the owner's target is alive.
 */
using UnityEngine;
using System.Collections;

public class EWStateIdle_monster : EWStateAgent
{
    public EWStateIdle_monster() { }
	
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

        // Read after STATE_ENTER, so the timer reflects any value that step set.
        float timeLast =  _stateOwner.TimeForIdleThisTime;

        if (_inState)
        {
            PlayAnimation();
        }
        // The one-time turn needs a target. An AI follower also needs that target to be alive,
        // while other units turn even toward a dead one.
        if (_stateOwner.ACTarget != null)
        {
            if (!_stateOwner.ACOwner.IsAIFollower || _stateOwner.ACTarget.IsAlive)
            {
                _stateOwner.FaceToTarget(_stateOwner.ACTarget, 181f);
            }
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

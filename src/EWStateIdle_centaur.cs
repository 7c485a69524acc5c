/*
 * Runs the idle state as a timed wait. It waits TimeForIdleThisTime seconds, read after
 * STATE_ENTER, sending STATE_UPDATE every frame. Once the wait is over, it sends STATE_DONE on
 * every frame for as long as the owner has a live target.
 */
using UnityEngine;
using System.Collections;

public class EWStateIdle_centaur : EWStateAgent
{
    public EWStateIdle_centaur() { }
	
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

        float timerIdle = _stateOwner.TimeForIdleThisTime;

        PlayAnimation();

        StateIn();

        while (_inState)
        {
            _stateOwner.IdleTaskChange(EWCommand.CMD.STATE_UPDATE);

            if (timerIdle > 0f)
            {
                timerIdle -= Time.deltaTime;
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

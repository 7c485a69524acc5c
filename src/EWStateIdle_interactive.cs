/*
 * Runs the idle state for interactive objects. It sends STATE_ENTER and plays the animation if
 * still in state. Then STATE_UPDATE and StateProcess run every frame until _inState goes false.
 */
using UnityEngine;
using System.Collections;

public class EWStateIdle_interactive : EWStateAgent
{
    public EWStateIdle_interactive() { }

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

        float timeLast =  _stateOwner.TimeForIdleThisTime;

        if (_inState)
        {
            PlayAnimation();
        }
        StateIn();

        while (_inState)
        {
            _stateOwner.IdleTaskChange(EWCommand.CMD.STATE_UPDATE);

            // This countdown sends no STATE_DONE, so leaving idle depends entirely on _inState
            // being cleared.
            if (timeLast > 0f)
            {
                timeLast -= Time.deltaTime;

            }

            StateProcess();
            yield return null;
        }

        StateOut();

        _stateOwner.IdleTaskChange(EWCommand.CMD.STATE_QUIT);

        _stateOwner.ChangeState();
    }
}

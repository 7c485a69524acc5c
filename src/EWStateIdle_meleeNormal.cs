/*
 * Runs the melee idle state for a fixed 2 seconds. After that it sends STATE_DONE on every frame
 * until _inState goes false.
 */
using UnityEngine;
using System.Collections;

public class EWStateIdle_meleeNormal : EWStateAgent
{
    public EWStateIdle_meleeNormal() { }
	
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

        float timeLast = 2f; //发呆2秒，结束前会面向怪物.

        PlayAnimation();
        StateIn();



        while (_inState)
        {
            _stateOwner.IdleTaskChange(EWCommand.CMD.STATE_UPDATE);

            if (timeLast > 0f)
            {
                timeLast -= Time.deltaTime;

                // Only non-player units turn, and they re-aim at ACTarget on every frame of the
                // countdown, not just once.
                if (!_stateOwner.ACOwner.IsPlayer)
                {
                    _stateOwner.FaceToTarget(_stateOwner.ACTarget, 181f);
                }
            }
            else
            {
                // Unlike other idle states, this DONE does not wait for a live target.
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

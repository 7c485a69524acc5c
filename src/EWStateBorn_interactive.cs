/*
 * Runs the birth state of an interactive object as a per-frame coroutine. The owner turns
 * invincible on entry, and the flag is dropped once _timeGodForBorn seconds have passed. The born
 * task gets ENTER, then UPDATE every frame, then QUIT after StateOut, and the owner then changes
 * state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Interactive Object 出生状态
/// </summary>
[AddComponentMenu("EW3/Logic/EWObject/PlayAndEnemy/Agent/AI/State/Interactive/Born")]
public class EWStateBorn_interactive : EWStateAgent
{
    public EWStateBorn_interactive() { }

    public override void Run()
    {
        StartCoroutine(STATE());
    }

    void Awake()
    {
        _currentStateID = AIAgent.STATE.BORN;
    }
	
	IEnumerator STATE()
    {
        _inState = true;

        float timeCount = _stateOwner._timeGodForBorn;



        _stateOwner.SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.INVINCIBLE);
        _stateOwner.BornTaskChange(EWCommand.CMD.STATE_ENTER);

        StateIn();

        // Only player-owned objects play the birth animation here; others enter the state without
        // one.
        if (_stateOwner.ACOwner.IsPlayer)
        {
            PlayAnimation();
        }

        while (_inState)
        {
            // If _timeGodForBorn starts at zero or below, this branch never runs and INVINCIBLE
            // stays set for the whole state.
            if (timeCount > 0f)
            {
                timeCount -= Time.deltaTime;
                if (timeCount <= 0f)
                {
                    _stateOwner.ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.INVINCIBLE);
                }
            }

            _stateOwner.BornTaskChange(EWCommand.CMD.STATE_UPDATE);

            StateProcess();

            yield return null;

        }
        StateOut();

        _stateOwner.BornTaskChange(EWCommand.CMD.STATE_QUIT);

        _stateOwner.ChangeState();
	}
}

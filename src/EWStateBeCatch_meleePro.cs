/*
 * Runs the pro be-caught state as a coroutine. BeCatchProTaskChange gets STATE_ENTER, then the
 * animation and StateIn run, and StateProcess ticks each frame while _inState holds. StateOut,
 * STATE_QUIT and ChangeState then follow in that order, with no STATE_UPDATE sent in between.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Be Catch Pro State for melee Enemy
/// </summary>

public class EWStateBeCatch_meleePro : EWStateAgent
{
    public EWStateBeCatch_meleePro() { }

    public override void Run()
    {
        StartCoroutine(STATE());
    }

    void Awake()
    {
        _currentStateID = AIAgent.STATE.BE_CATCH_PRO;
    }

    IEnumerator STATE()
    {
        _inState = true;

        _stateOwner.BeCatchProTaskChange(EWCommand.CMD.STATE_ENTER);

        PlayAnimation();

        StateIn();

        while (_inState)
        {
            StateProcess();

            yield return null;
        }

        StateOut();

        _stateOwner.BeCatchProTaskChange(EWCommand.CMD.STATE_QUIT);

        _stateOwner.ChangeState();
    }
}

/*
 * Runs the be-caught state of a melee enemy as a coroutine. The owner's be-catch task gets
 * STATE_ENTER, then the animation plays and StateIn runs. StateProcess runs once per frame while
 * _inState holds, and StateOut, STATE_QUIT and ChangeState follow. No STATE_UPDATE is sent during
 * the loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Be Catch State for melee Enemy
/// </summary>

public class EWStateBeCatch_meleeNormal : EWStateAgent
{
    public EWStateBeCatch_meleeNormal() { }

    public override void Run()
    {
        StartCoroutine(STATE());
    }

    void Awake()
    {
        _currentStateID = AIAgent.STATE.BE_CATCH;
    }

    IEnumerator STATE()
    {
        _inState = true;

        _stateOwner.BeCatchTaskChange(EWCommand.CMD.STATE_ENTER);

        PlayAnimation();

        StateIn();

        while (_inState)
        {
            StateProcess();

            yield return null;
        }

        StateOut();

        _stateOwner.BeCatchTaskChange(EWCommand.CMD.STATE_QUIT);

        _stateOwner.ChangeState();
    }
}

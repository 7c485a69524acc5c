/*
 * Runs the turn state. Per-frame STATE_UPDATE and StateProcess are wrapped in the task's ENTER and
 * QUIT, and ChangeState follows.
 */
using UnityEngine;
using System.Collections;

public class EWStateTurn_centaur : EWStateAgent
{
    public EWStateTurn_centaur() { }

    public override void Run()
    {
        StartCoroutine(STATE());
    }

    void Awake()
    {
        _currentStateID = AIAgent.STATE.TURN;
    }

    IEnumerator STATE()
    {
        _inState = true;

        _stateOwner.TurnTaskChange(EWCommand.CMD.STATE_ENTER);
        PlayAnimation();
        StateIn();

        while (_inState)
        {
            _stateOwner.TurnTaskChange(EWCommand.CMD.STATE_UPDATE);

            StateProcess();

            yield return null;
        }

        StateOut();

        _stateOwner.TurnTaskChange(EWCommand.CMD.STATE_QUIT);

        _stateOwner.ChangeState();
    }

    /// <summary>
    /// Empty, so no animation starts when the turn state begins.
    /// </summary>
    public override void PlayAnimation()
    {
    }
}

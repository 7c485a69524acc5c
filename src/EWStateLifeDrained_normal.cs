/*
 * Runs the life-drained state without sending any task messages. It plays the animation, runs
 * StateIn, runs StateProcess each frame while _inState holds, then calls StateOut and ChangeState.
 */
using UnityEngine;
using System.Collections;

public class EWStateLifeDrained_normal : EWStateAgent
{
    public EWStateLifeDrained_normal() { }

    public override void Run()
    {
        StartCoroutine(STATE());
    }

    void Awake()
    {
        _currentStateID = AIAgent.STATE.LIFEDRAINED;
    }

    IEnumerator STATE()
    {
        _inState = true;

        PlayAnimation();

        StateIn();

        while (_inState)
        {
            StateProcess();

            yield return null;
        }

        StateOut();

        _stateOwner.ChangeState();
    }
}

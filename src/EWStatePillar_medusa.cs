/*
 * Runs the pillar state. The pillar task gets ENTER, per-frame UPDATE and QUIT around the StateIn,
 * StateProcess and StateOut steps, and ChangeState follows.
 */
using UnityEngine;
using System.Collections;

public class EWStatePillar_medusa : EWStateAgent
{
    public EWStatePillar_medusa(){}

    void Awake()
    {
        _currentStateID = AIAgent.STATE.PILLAR;
    }

    public override void Run()
    {
        StartCoroutine(STATE());
    }

    IEnumerator STATE()
    {  
        _inState = true;

        _stateOwner.PillarTaskChange(EWCommand.CMD.STATE_ENTER);

        PlayAnimation();
        StateIn();

        while (_inState)
        {
            _stateOwner.PillarTaskChange(EWCommand.CMD.STATE_UPDATE);

            StateProcess();
            
            yield return null;
        }
        StateOut();

        // Deactive Time and Quit Conditions and Clean job
        _stateOwner.PillarTaskChange(EWCommand.CMD.STATE_QUIT);

        _stateOwner.ChangeState();
    }

    /// <summary>
    /// Left empty, so the PlayAnimation call in the coroutine starts no animation for this state.
    /// </summary>
    public override void PlayAnimation()
    {
    }
}

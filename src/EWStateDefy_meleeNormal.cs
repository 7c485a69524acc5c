/*
 * Runs the defy state as a coroutine. The defy task gets STATE_ENTER, and the animation and
 * StateIn run. Each frame then sends STATE_UPDATE and runs StateProcess until _inState goes false,
 * after which StateOut, STATE_QUIT and ChangeState close the state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EWStateDefy_meleeNormal : EWStateAgent 
{   
    #region framework functions

    public EWStateDefy_meleeNormal() { }

    /// <summary>
    /// Adds nothing beyond the base initialisation.
    /// </summary>
    public override void Init(AIAgent owner)
    {
        base.Init(owner);
    }

    public override void Run()
    {
        StartCoroutine(STATE());
    }

    void Awake()
    {
        _currentStateID = AIAgent.STATE.DEFY;
    }

    IEnumerator STATE()
    {
        _inState = true;

        _stateOwner.DefyTaskChange(EWCommand.CMD.STATE_ENTER);

        // Play Animation
        PlayAnimation();

        StateIn();

        while (_inState)
        {
            _stateOwner.DefyTaskChange(EWCommand.CMD.STATE_UPDATE);

            StateProcess();

            yield return null;
        }

        StateOut();

        // Deactive Time and Quit Conditions and Clean job
        _stateOwner.DefyTaskChange(EWCommand.CMD.STATE_QUIT);

        _stateOwner.ChangeState();
    }
    #endregion
}

/*
 * Runs the respond-boss state. The task gets STATE_ENTER, then the animation and StateIn run. Each
 * frame sends STATE_UPDATE and runs StateProcess until _inState goes false, and then StateOut,
 * STATE_QUIT and ChangeState follow.
 */
using UnityEngine;
using System.Collections;

public class EWStateRespondBoss_meleeNormal_ : EWStateAgent
{
    #region framework functions

    public EWStateRespondBoss_meleeNormal_() { }

    public override void Run()
    {
        StartCoroutine(STATE());
    }

    void Awake()
    {
        _currentStateID = AIAgent.STATE.RESPONDBOSS;
    }

    IEnumerator STATE()
    {
        _inState = true;

        _stateOwner.RespondBossTaskChange(EWCommand.CMD.STATE_ENTER);
        PlayAnimation();
        StateIn();

        while (_inState)
        {
            _stateOwner.RespondBossTaskChange(EWCommand.CMD.STATE_UPDATE);

            StateProcess();

            yield return null;
        }

        StateOut();

        // Deactive Time and Quit Conditions and Clean job

        _stateOwner.RespondBossTaskChange(EWCommand.CMD.STATE_QUIT);

        _stateOwner.ChangeState();
    }

    #endregion
}

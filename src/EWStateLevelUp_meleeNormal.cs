/*
 * Runs the level-up state. The level-up task gets STATE_ENTER, then the animation and StateIn run.
 * STATE_UPDATE and StateProcess run each frame until _inState goes false, and StateOut, STATE_QUIT
 * and ChangeState finish it.
 */
using UnityEngine;
using System.Collections;

public class EWStateLevelUp_meleeNormal : EWStateAgent
{
    public EWStateLevelUp_meleeNormal(){}
    // Use this for initialization
    public override void Init( AIAgent owner)
    {
        // Only forwards to the base Init.
        base.Init(owner);
    }

	public override void Run () 
    {
        StartCoroutine(STATE());
	}
    void Awake()
    {
        _currentStateID = AIAgent.STATE.LEVEL_UP;
    }

    IEnumerator STATE()
    {  
        _inState = true;

        // Active Time and Quit Conditions
        _stateOwner.LevelUpTaskChange(EWCommand.CMD.STATE_ENTER);

        PlayAnimation();
        StateIn();

        while (_inState)
        {
            _stateOwner.LevelUpTaskChange(EWCommand.CMD.STATE_UPDATE);

            StateProcess();
            
            yield return null;
        }

        StateOut();

        // Deactive Time and Quit Conditions and Clean job
        _stateOwner.LevelUpTaskChange(EWCommand.CMD.STATE_QUIT);

        _stateOwner.ChangeState();
    }

}

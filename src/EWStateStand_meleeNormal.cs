/*
 * Runs the stand state. STATE_UPDATE and StateProcess run each frame until _inState goes false,
 * bracketed by StateIn and StateOut and by the task's ENTER and QUIT, and ChangeState follows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("EW3/Logic/EWObject/PlayAndEnemy/Agent/AI/State/MeleeNormal/Stand")]
public class EWStateStand_meleeNormal : EWStateAgent
{


    public EWStateStand_meleeNormal() { }

    public override void Run()
    {
        StartCoroutine(STATE());
    }

    void Awake()
    {
        _currentStateID = AIAgent.STATE.STAND;
    }

	
	IEnumerator STATE()
    {
        _inState = true;

        //PlayAnimation
        PlayAnimation();
		
        // Here the animation starts before STATE_ENTER, the reverse of most sibling states, so the
        // task's enter step runs with the stand animation already started.
        _stateOwner.StandTaskChange(EWCommand.CMD.STATE_ENTER);
        
        StateIn();

        while (_inState)
        {
            _stateOwner.StandTaskChange(EWCommand.CMD.STATE_UPDATE);
            
            StateProcess();

            yield return null;
		}
        
        StateOut();

        _stateOwner.StandTaskChange(EWCommand.CMD.STATE_QUIT);

        _stateOwner.ChangeState();
	}

}

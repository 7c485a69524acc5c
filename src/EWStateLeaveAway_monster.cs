/*
 * Runs the leave-away state. The away task gets STATE_ENTER and StateIn runs. STATE_UPDATE and
 * StateProcess then tick each frame until _inState goes false, followed by StateOut, STATE_QUIT
 * and ChangeState. This coroutine starts no animation.
 */
using UnityEngine;
using System.Collections;

public class EWStateLeaveAway_monster : EWStateAgent
{
    public EWStateLeaveAway_monster(){}
    // Use this for initialization
    public override void Init( AIAgent owner)
    {
        // Adds nothing beyond the base initialisation.
        base.Init(owner);
    }

	public override void Run () 
    {
        StartCoroutine(STATE());
	}
    void Awake()
    {
        _currentStateID = AIAgent.STATE.LEAVE_AWAY;
    }

    IEnumerator STATE()
    {  
        _inState = true;

        // Active Time and Quit Conditions
        _stateOwner.AwayTaskChange(EWCommand.CMD.STATE_ENTER);

        StateIn();

        while (_inState)
        {
            _stateOwner.AwayTaskChange(EWCommand.CMD.STATE_UPDATE);

            StateProcess();

            yield return null;
        }

        StateOut();

        // Deactive Time and Quit Conditions and Clean job

        _stateOwner.AwayTaskChange(EWCommand.CMD.STATE_QUIT);

        _stateOwner.ChangeState();
    }

}

using UnityEngine;
using System.Collections;

/// <summary>
/// Hesitate state. The owner's HesitateTaskChange does all the work, no animation or
/// StateIn/StateOut hooks run, and the state ends only when _inState is cleared.
/// </summary>
public class EWStateHesitate_monster : EWStateAgent
{
    public EWStateHesitate_monster(){}
    // Use this for initialization
    public override void Init( AIAgent owner)
    {
        base.Init(owner);
    }

	public override void Run () 
    {
        StartCoroutine(STATE());
	}
    void Awake()
    {
        _currentStateID = AIAgent.STATE.HESITATE;
    }

    IEnumerator STATE()
    {  
        _inState = true;
        // Active Time and Quit Conditions
        _stateOwner.HesitateTaskChange(EWCommand.CMD.STATE_ENTER);

        while (_inState)
        {
            _stateOwner.HesitateTaskChange(EWCommand.CMD.STATE_UPDATE);

            yield return null;
        }

        // Deactive Time and Quit Conditions and Clean job
        _stateOwner.HesitateTaskChange(EWCommand.CMD.STATE_QUIT);

        _stateOwner.ChangeState();
    }

}

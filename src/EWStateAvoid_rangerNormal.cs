using UnityEngine;
using System.Collections;

/// <summary>
/// Avoid-and-shoot state. All per-frame work goes to the owner's AvoidAndShootTaskChange; no
/// animation, StateIn or StateOut runs here.
/// </summary>
public class EWStateAvoid_rangerNormal : EWStateAgent
{
    public EWStateAvoid_rangerNormal(){}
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
        _currentStateID = AIAgent.STATE.AVOID_AND_SHOOT;
    }

    IEnumerator STATE()
    {  
        _inState = true;

        // Active Time and Quit Conditions
        _stateOwner.AvoidAndShootTaskChange(EWCommand.CMD.STATE_ENTER);

        while (_inState)
        {
            _stateOwner.AvoidAndShootTaskChange(EWCommand.CMD.STATE_UPDATE);

            yield return null;
        }

        // Deactive Time and Quit Conditions and Clean job

        _stateOwner.AvoidAndShootTaskChange(EWCommand.CMD.STATE_QUIT);

        _stateOwner.ChangeState();
    }

}

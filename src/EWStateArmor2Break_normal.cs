/*
 * Runs the armor-2-broken state as a coroutine: ENTER and the animation on entry, UPDATE every
 * frame while _inState holds, then QUIT and a state change on the owner.
 */
using UnityEngine;
using System.Collections;

public class EWStateArmor2Break_normal : EWStateAgent
{
	public override void Run()
	{
		this.StartCoroutine(STATE());
	}
	
	private void Awake()
	{
		_currentStateID = AIAgent.STATE.ARMOR2_BROKEN;
	}
	
	private IEnumerator STATE()
	{
		_inState = true;
		_stateOwner.Armor2BrokenTaskChange(EWCommand.CMD.STATE_ENTER);
		this.PlayAnimation();
		while (_inState)
		{
			_stateOwner.Armor2BrokenTaskChange(EWCommand.CMD.STATE_UPDATE);
			yield return null;
		}
		_stateOwner.Armor2BrokenTaskChange(EWCommand.CMD.STATE_QUIT);
		_stateOwner.ChangeState();
	}
}

/*
 * Form-reset attack step: the animation command event sends the reset-form start command, and
 * quitting applies the reset or leaves it pending on the AI.
 */
using UnityEngine;
using animatorhashes;

public class AttackBeginResetForm : AttackNormal
{
	protected bool _resetDone;

	public override void AttackEnter()
	{
		base.AttackEnter();
		_resetDone = false;
		_ownerAC.ACDisplay(true);
	}

	public override void AnimEventCommandTime()
	{
		_owner.HandleInnerCmd(EWCommand.CMD.ACTION_RESETFORM_START, null);
		_resetDone = true;
	}

	public override void AttackQuit()
	{
		base.AttackQuit();
		// If the command event never fired, NeedResetForm defers the reset instead of swapping in
		// the reset skill map.
		if (!_resetDone)
		{
			_ownerAINormal.NeedResetForm = true;
		}
		else
		{
			_ownerAINormal.ResetFormSkillMap();
		}
		_ownerAC.ACDisplay(true);
	}
}

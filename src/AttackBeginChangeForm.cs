/*
 * Form-change attack step: the animation command event sends the change-form start command, and
 * quitting settles the outcome; the character is shown on entry and on quit.
 */
using UnityEngine;
using animatorhashes;

public class AttackBeginChangeForm : AttackNormal
{
	public override void AttackEnter()
	{
		base.AttackEnter();
		_ownerAC.ACDisplay(true);
	}

	public override void AttackQuit()
	{
		base.AttackQuit();
		// If no form change happened, only the changing flag is cleared; otherwise the changed
		// skill map is applied.
		if (!_ownerAINormal.IsFormChanged)
		{
			_ownerAINormal.IsChangingForm = false;
		}
		else
		{
			_ownerAINormal.ChangeFormSkillMap();
		}
		_ownerAC.ACDisplay(true);
	}

	public override void AnimEventCommandTime()
	{
		_owner.HandleInnerCmd(EWCommand.CMD.ACTION_CHANGEFORM_START, null);
	}
}

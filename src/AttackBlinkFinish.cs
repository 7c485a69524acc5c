/*
 * Final blink stage. Entry stops rotation, loops the animation count, shows the character again
 * and plays the major finishing animation with its effect. When the animation is over the attack
 * ends without asking for another hit, and ending sends UIBATTLESELECTEND before the base end
 * runs.
 */
using UnityEngine;
using animatorhashes;

public class AttackBlinkFinish : AttackBase
{
	public EW_EFFECT_EVENT_POS _minorFX;

	public EW_EFFECT_EVENT_POS _majorFX;

	private AINormalWarrior _ownerAINormal
	{
		get
		{
			return _owner as AINormalWarrior;
		}
	}

	public override void AttackEnter()
	{
		base.AttackEnter();
		_ownerAC.ACSTopRotate();
		_ownerAC.agtAnim.LoopCountEnabled = true;
		_owner.ACOwner.ACDisplay(true);
		bool flag = _ownerAINormal.BlinkValidTargetList.Count == 0 || _ownerAINormal.BlinkHitTargetCount < _ownerAINormal.BlinkTargetCountMax;
		flag = false;
		_attackAniCode = ((!flag) ? AnimHash.BLINKFINALMAJOR : AnimHash.BLINKFINALMINOR);
		_mmEffectMap.PlayEffect((!flag) ? _majorFX : _minorFX, _owner.ACOwner, _baseTimeCounter, string.Empty);
	}

	public override void AttackEnd()
	{
		// The UI message goes out on every end path, before the base end handling.
		ManagerEventDispatcher.SendCommonMsg("UIBATTLESELECTEND", new object[0]);
		base.AttackEnd();
	}

	public override void AttackQuit()
	{
		base.AttackQuit();
		_ownerAC.agtAnim.LoopCountEnabled = false;
	}

	protected override void AniOver()
	{
		_attackCanSwitch = true;
		// No next hit is requested, so the blink sequence stops here.
		_shouldGotoNextHit = false;
		AttackEnd();
	}

	public override bool AttackKeyEvent(EW_KEY_BIND ekb, bool isPress)
	{
		return base.AttackKeyEvent(ekb, isPress);
	}

	public override bool DirectionKeyEvent(Vector3 direction, bool isPress)
	{
		return base.DirectionKeyEvent(direction, isPress);
	}
}

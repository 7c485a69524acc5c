/*
 * Runs a revive action as an attack state. Entering locks rotation, sets the invulnerability flag
 * and turns on animation loop counting. Either the animation ending or the attack becoming
 * switchable reports STATE_DONE to the owner's revive task. Quitting turns loop counting back off.
 */
using UnityEngine;

public class AttackRevive : AttackBase {
    public AttackRevive() {
    }

    protected override void AniOver() {
        // The ALL_DONE check makes the stop, flag clearing and speed restore run once, even if the
        // animation end fires again.
        if (_currentState != AttackBase.ATTACK_STATE.ALL_DONE) {
            _nextAttackIdx = -1;
            _currentState = AttackBase.ATTACK_STATE.ALL_DONE;
            _owner.ACOwner.ACStop(false);
            _owner.ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_MOVE);
            _owner.ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
            _owner.ACOwner.ACRestoreToDefaultSpeed();
            _owner.ReviveTaskChange(EWCommand.CMD.STATE_DONE);
        }
    }


    protected override bool AKEvent(EW_KEY_BIND ekb, bool isPress) {
        return true;
    }


    public override void AttackUpdate() {
        base.AttackUpdate();
        if (_attackCanSwitch) {
            // Unlike AniOver, this path reports STATE_DONE without setting ALL_DONE or clearing
            // the movement flags.
            if (_currentState != AttackBase.ATTACK_STATE.ALL_DONE) {
                _owner.ReviveTaskChange(EWCommand.CMD.STATE_DONE);
            }
        }
    }


    public override void AttackEnter() {
        base.AttackEnter();

        _ownerAC.agtAnim.LoopCountEnabled = true;
        _owner.SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
        _owner.SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_GOD);
        _currentState = AttackBase.ATTACK_STATE.STEP_1;
    }


    public override void AniBulletIsFire() {
        base.AniBulletIsFire();
    }


    public override void AttackQuit() {
        base.AttackQuit();
        _ownerAC.agtAnim.LoopCountEnabled = false;
    }
}

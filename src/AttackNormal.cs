/*
 * Provides the general attack step used by warrior AIs and players. It controls how the attack
 * ends and whether it moves on to a next hit. Key presses, hits on targets and animation loop
 * counts decide this, together with _endByAnimationOverThisTime and _attackCanSwitch. An optional
 * timed weapon swap runs during the attack, and the character can turn around when entering or
 * leaving it.
 */
using UnityEngine;

public class AttackNormal : AttackBase
{
    public EW_CHARACTER_EFFECT _attackEffect = EW_CHARACTER_EFFECT.INVALID;

    //equip
    public bool _canSwitchWeapon = false;
    public EnumEquipSlot _newWeaponSlot;
    public EW_EQUIPMENTS_TYPE _targetWeaponType;

    public bool _invertDirWhenEnter = false;
    public bool _invertDirWhenExit = false;

    public float _timeForSwitchStart = 0.0f;
    public float _timeForSwitchEnd = 0.0f;

    /// <summary>
    /// Seconds since AttackEnter, used to time the weapon swap.
    /// </summary>
    protected float _timeCountForSwitch = 0;

    protected AINormalWarrior _ownerAINormal
    {
        get
        {
            return this._owner as AINormalWarrior;
        }
    }

    public override void InitAgent(EWObject owner)
    {
        base.InitAgent(owner);
    }

    protected override void AniOver()
    {
        if (_hitTargetCount > 0 && _endByHitTarget)
        {
            //如果击中了敌人，则没法通过动画来结束该技能
            _endByAnimationOverThisTime = false;
        }
        // Ends after the configured number of loops. For a final attack of a defy skill, the
        // second-to-last loop instead closes the switch window and stops the attack from ending by
        // animation.
        if(_currentAnimationCount >= _animationCount)
        {
            AttackEnd();
        }
        else if (_currentAnimationCount >= _animationCount-1 && _owner.CurSkill != null && _owner.CurSkill.WithDefy
            && _isFinalAttack)
        {
            _attackCanSwitch = false;
            _endByAnimationOverThisTime = false;
        }
    }
    public override void AttackEnter()
    {
        base.AttackEnter();

        if (_animationCount > 0)
        {
            _ownerAC.agtAnim.LoopCountEnabled = true;
        }

        _currentState = ATTACK_STATE.STEP_1;

        if (_owner.CurSkill != null)
        {
            _owner.CurSkill.FinalAttackIsHitTarget = false;
        }

        _timeCountForSwitch = 0;
        // A start time of zero or less swaps at once, because the counter has just been reset to
        // zero.
        if (_canSwitchWeapon && _timeForSwitchStart <= _timeCountForSwitch)
        {
            _owner.ACOwner.SwitchWeaponTo(_newWeaponSlot, _targetWeaponType, 1f);
        }
        if (_invertDirWhenEnter && _owner.agtKey.keyIsPress(EW_KEY_BIND.DIRECTION))
        {
            // Turns to the opposite of the held direction.
            Vector3 dir = _owner.agtKey._directionWanted * -1;
            _owner.ACOwner.ACRotateToDirection(ref dir, true);
        }
    }

    public override void AttackUpdate()
    {
        base.AttackUpdate();
        if (_currentState == ATTACK_STATE.STEP_1)
        {
            if (_canSwitchWeapon)
            {
                bool isSwitch = false;
                // Swaps on the frame the counter crosses the start time. For example, with the
                // counter at 0.48, a delta of 0.03 and a start of 0.5, the swap happens this
                // frame.
                if (_timeCountForSwitch <= _timeForSwitchStart && _timeCountForSwitch + Time.deltaTime > _timeForSwitchStart)
                {
                    _owner.ACOwner.SwitchWeaponTo(_newWeaponSlot, _targetWeaponType, 1f);
                    isSwitch = true;
                }

                // A negative end time turns off the swap back. Otherwise the swap back is
                // requested on every later frame past the end, except on the frame of the swap
                // itself.
                if (!isSwitch && _timeCountForSwitch + Time.deltaTime > _timeForSwitchEnd && _timeForSwitchEnd >= 0)
                {
                    _owner.ACOwner.SwitchWeaponTo(EnumEquipSlot.MAX, _targetWeaponType, 1f);
                }
            }
            _timeCountForSwitch += Time.deltaTime;

            _attackLastTime -= Time.deltaTime;
            // The empty branch keeps the attack going while the local player holds the bound key
            // and the only condition is TO_END. Any other case ends it, unless the attack ends by
            // animation.
            if (_shouldGotoNextHit && _attackCanSwitch)//如果attack有延续条件，过了这个条件也不管，还是需要按键值结束技能
            {
                if (_owner.CurSkill != null && _currentBindKey == _owner.agtKey.ActiveKey 
                    && _attackConditions != null && _attackConditions.Length == 1
                    && _attackConditions[0]._attCon == AttackConditions.ATTACK_JUMP_CONDITIONS.TO_END
                    && _owner.ACOwner.IsLocalPlayer)
                {

                }
                else
                {
                    if (!_endByAnimationOverThisTime)
                    {
                        AttackEnd();
                    }
                }
            }
            else if ((_attackLastTime <= 0 && !_shouldGotoNextHit && _cacheKeyPress) || (_attackCanSwitch))
            {
                // AI with no bound key always continues. Players need the bound key to be active,
                // and a local player with no bound key continues on any active key, which is also
                // passed on as a new key press.
                if (( _currentBindKey == EW_KEY_BIND.NONE && !_owner.ACOwner.IsPlayer) || //for AI, dont care what key is pressed
                        (_currentBindKey != EW_KEY_BIND.NONE && _currentBindKey == _owner.agtKey.ActiveKey
                        || (_currentBindKey == EW_KEY_BIND.NONE && _owner.ACOwner.IsLocalPlayer && _owner.agtKey.ActiveKey > 0)))
                {
                    _shouldGotoNextHit = true;
                    if (_currentBindKey == EW_KEY_BIND.NONE && _owner.ACOwner.IsLocalPlayer && _owner.agtKey.ActiveKey > 0)
                    {
                        _owner.HandleKeyPress((int)_owner.agtKey.ActiveKey, Vector3.zero);
                    }
                }

            }
            if (_attackCanSwitch)
            {
                // While switching is open, releasing all keys ends the attack, except for an AI
                // with no bound key, or when the animation decides the end.
                if (_currentBindKey != EW_KEY_BIND.NONE || _owner.ACOwner.IsLocalPlayer)
                {
                    if (_owner.agtKey.ActiveKey == 0 && !_endByAnimationOverThisTime)
                    {
                        AttackEnd();
                    }
                }
            }
        }
    }

    public override void IsHitTarget(ActionController ac, int sharpness, EW_EQUIPMENTS_TYPE weaponType)
    {
        base.IsHitTarget(ac, sharpness, weaponType);
        if (_owner.CurSkill != null && _isFinalAttack)
        {
            // Records that the final attack of the current skill landed. AttackEnter clears this
            // flag again.
            _owner.CurSkill.FinalAttackIsHitTarget = true;
        }
        if (_owner.CurSkill != null && _owner.CurSkill.WithDefy && _isFinalAttack)
        {
            _endByAnimationOverThisTime = false;
        }
    }
    protected override bool AKEvent(EW_KEY_BIND ekb, bool isPress)
    {
        // Reports true for every key, whether pressed or released.
        return true;
    }

    public override void AniBulletIsFire()
    {
        base.AniBulletIsFire();
    }
    public override void AttackEnd()
    {
        base.AttackEnd();
    }

    public override void AttackQuit()
    {
        // On quit, the swap back runs only when the end time is not negative and is below the
        // start time plus this frame's delta. For example, start 0.2 and end 0.1 qualify.
        if (_canSwitchWeapon && _timeForSwitchStart + Time.deltaTime > _timeForSwitchEnd && _timeForSwitchEnd >= 0)
        {
            _owner.ACOwner.SwitchWeaponTo(EnumEquipSlot.MAX, _targetWeaponType, 1f);
        }

        base.AttackQuit();
        if (_invertDirWhenExit)
        {
            if (_owner.agtKey.keyIsPress(EW_KEY_BIND.DIRECTION))
            {
                Vector3 dir = _owner.agtKey._directionWanted * -1;
                _owner.ACOwner.ACRotateToDirection(ref dir, true);
            }
            else
            {
                // With no direction held, the character turns to face backwards.
                Vector3 dir = _owner.ACOwner.ThisTransform.forward * -1;
                _owner.ACOwner.ACRotateToDirection(ref dir, true);
            }
        }
        if (_animationCount > 0)
        {
            _ownerAC.agtAnim.LoopCountEnabled = false;
        }
    }
}

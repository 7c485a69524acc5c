/*
 * Runs the AI for a boss-style enemy on top of the normal warrior AI. On activation it builds one
 * super armor per configured body part and sorts child NavMeshObstacles into left-hand and
 * right-hand lists. State handlers for born, idle, armor-1-broken and armor-2-broken states set
 * movement flags, revive armors, toggle the hurt flash and hand obstacles, and pick follow-up
 * skills. Armor-1 breaks are counted, and reaching _countsBrokenToAwake switches the break to the
 * head until that state quits. OnStateIn toggles hurt collision parts per state.
 * UpdateLevelUpConditions changes the AI level from HP or timers, or otherwise fires a counter
 * skill once enough damage has been absorbed.
 */
using UnityEngine;
using System.Collections.Generic;

public class AiEpicBoss : AINormalWarrior
{
    /// <summary>
    /// Per-part armor setup read by ActiveAI: the armor's maximum is _armorBrokenPercent times the
    /// owner's HP plus _armorBrokenValue, so 0.1 with 5000 HP plus 200 gives 700.
    /// _skillsAfterBroken is indexed by the current attack level, and _brokenLastTime becomes the
    /// break duration.
    /// </summary>
    [System.Serializable]
    public class SuperArmorInfo
    {
        public EW_BODY_PART _part;
        public float _armorBrokenPercent;
        public float _armorBrokenValue;
        public float _absorbValue;
        public bool _beBloodArmor;
        public bool _beImmortalArmor;
        public string[] _skillsAfterBroken;
        public float _brokenLastTime = 5.0f;
    }

    /// <summary>
    /// Read by OnStateIn: when the entered state matches _state, the parts in _partToDeActive are
    /// switched off before the parts in _partToActive are switched on.
    /// </summary>
    [System.Serializable]
    public class CollisionStateInfo
    {
        public AIAgent.STATE _state;
        public EW_BODY_PART[] _partToActive;
        public EW_BODY_PART[] _partToDeActive;
    }

    /// <summary>
    /// Reset to 0 on entering idle, then raised by _idleRotateAccelerate per second while below
    /// _idleMaxRotateSpeed; with 45 and 90 it reaches the cap after two seconds.
    /// </summary>
    protected float _idleRotateSpeed;
    public float _idleRotateAccelerate = 45.0f;
    public float _idleMaxRotateSpeed = 90.0f;

    public string _skillAfterLevelUp = string.Empty;
    
    /// <summary>
    /// Indexed by _aiSkillLevel; a level equal to the array length means no entry applies and the
    /// level no longer changes.
    /// </summary>
    public LEVEL_UP_CDI[] _levelUpInfo;
    public int _countsBrokenToAwake = 4;
    public SuperArmorInfo[] _superArmorInfo;

    /// <summary>
    /// Raised on each armor-1 break; set back to 0 after a head break quits or when armor 2 breaks.
    /// </summary>
    protected int _currentBrokenCounts;

    /// <summary>
    /// Five slots, indexed by the body part's enum value minus one, so configured parts must have
    /// values 1 to 5.
    /// </summary>
    protected SuperArmor[] _superArmorList;

    public CollisionStateInfo[] _collisionStateInfos;

    protected List<UnityEngine.NavMeshObstacle> _leftHandObstacles;
    protected List<UnityEngine.NavMeshObstacle> _rightHandObstacles;

    /// <summary>
    /// Records which part's break caused the count to reach _countsBrokenToAwake, before the broken
    /// part is switched to the head.
    /// </summary>
    protected EW_BODY_PART _brokenFrom;
    public EW_BODY_PART BrokenFrom
    {
        get { return _brokenFrom; }
    }

    /// <summary>
    /// Only the two hand parts have obstacles; any other part is ignored.
    /// </summary>
    public void SetHandObstacle(EW_BODY_PART part, bool toActive)
    {
        if (part == EW_BODY_PART.leftHand)
        {
            foreach (UnityEngine.NavMeshObstacle obs in _leftHandObstacles)
            {
                obs.enabled = toActive;
            }
        }
        else if (part == EW_BODY_PART.rightHand)
        {
            foreach (UnityEngine.NavMeshObstacle obs in _rightHandObstacles)
            {
                obs.enabled = toActive;
            }
        }
    }

    public override void ActiveAI()
    {
        _superArmorList = new SuperArmor[5];
        base.ActiveAI();

        _owner.IgnoreGravity = true;

        for (int i = 0; i < _superArmorInfo.Length; ++i)
        {
            // A part with enum value 3 goes into slot 2; GetSuperArmorPart uses the same offset.
            int _index = (int)_superArmorInfo[i]._part - 1;
            float _max = _superArmorInfo[i]._armorBrokenPercent * _owner.HP + _superArmorInfo[i]._armorBrokenValue;
            _superArmorList[_index] = new SuperArmor();
            _superArmorList[_index].Init(this);
            _superArmorList[_index].CreateArmor((int)_max,
                _superArmorInfo[i]._absorbValue,
                -1.0f, 1, _superArmorInfo[i]._beImmortalArmor);

            _superArmorList[_index].BreakArmor(0);
        }

        _currentBrokenCounts = 0;

        // Obstacles whose name contains "left" or " L " go to the left hand, and every other
        // obstacle counts as right hand. All are disabled here and then re-enabled together at the
        // end of activation.
        UnityEngine.NavMeshObstacle[] _obstacles = _owner.GetComponentsInChildren<UnityEngine.NavMeshObstacle>();
        _leftHandObstacles = new List<UnityEngine.NavMeshObstacle>();
        _rightHandObstacles = new List<UnityEngine.NavMeshObstacle>();
        foreach (UnityEngine.NavMeshObstacle obs in _obstacles)
        {
            if (obs.name.Contains("left") || obs.name.Contains(" L "))
            {
                _leftHandObstacles.Add(obs);
            }
            else
            {
                _rightHandObstacles.Add(obs);
            }

            obs.enabled = false;
        }

        _hpBarEnabled = true;

        SetHandObstacle(EW_BODY_PART.leftHand, true);
        SetHandObstacle(EW_BODY_PART.rightHand, true);
    }

    /// <summary>
    /// Hurt commands are offset by 500, so command value 501 maps to slot 0, the same slot as body
    /// part 1.
    /// </summary>
    public SuperArmor GetSuperArmorPart(EWCommand.CMD hurtType)
    {
        return _superArmorList[(int)hurtType - 500 - 1];
    }
    public override SuperArmor GetSuperArmorPart(EW_BODY_PART bodyPart)
    {
        return _superArmorList[(int)bodyPart - 1];
    }

    /// <summary>
    /// Returns the first matching entry's duration, or 0 when the part has no entry.
    /// </summary>
    protected float GetSuperArmorBrokenTime(EW_BODY_PART bodyPart)
    {
        foreach (SuperArmorInfo saInfo in _superArmorInfo)
        {
            if (saInfo._part == bodyPart)
            {
                return saInfo._brokenLastTime;
            }
        }
        return 0;
    }
    /// <summary>
    /// Picks the entry for the current attack level, so each non-empty array needs more entries
    /// than the highest attack level; returns empty when no entry has skills.
    /// </summary>
    protected string GetSkillAfterBroken(EW_BODY_PART bodyPart)
    {
        foreach (SuperArmorInfo saInfo in _superArmorInfo)
        {
            if (saInfo._part == bodyPart)
            {
                if (saInfo._skillsAfterBroken != null && saInfo._skillsAfterBroken.Length > 0)
                {
                    return saInfo._skillsAfterBroken[_agtAttackCount.AttackLevel];
                }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Entering the born state locks movement and rotation and starts searching. Quitting clears
    /// those and other flags and turns the hand obstacles off, and finishing goes to idle.
    /// </summary>
    public override void BornTaskChange(EWCommand.CMD cmd)
    {
        switch (cmd)
        {
            case EWCommand.CMD.STATE_ENTER:
                SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_MOVE);
                SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
                _runOnPath = false;

                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
                _owner.ACBeginToSearch(true);
                break;
            case EWCommand.CMD.STATE_UPDATE:
                break;
            case EWCommand.CMD.STATE_QUIT:
                ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_MOVE);
                ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
                ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.INVINCIBLE);
                ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_RIGIDBODY2);
                SetHandObstacle(EW_BODY_PART.leftHand, false);
                SetHandObstacle(EW_BODY_PART.rightHand, false);
                break;
            case EWCommand.CMD.STATE_DONE:
                SetNextState(AIAgent.STATE.IDLE);
                break;
        }
    }
    public override void IdleTaskChange(EWCommand.CMD cmd)
    {
        switch (cmd)
        {
            case EWCommand.CMD.STATE_ENTER:
                // Each idle visit waits a random time between the configured minimum and maximum.
                _timeForIdleThisTime = Random.Range(_timeForIdleMin, _timeForIdleMax);

                if (_owner.IsPlayer)
                {
                    ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_MOVE);
                    ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
                    _owner.SetShipForSpeedAndForward(MoveAgent.ROTATE_FLAG.FOLLOW_SPEED);
                }

                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);

                // For a player-owned agent, movement is unlocked first so the ship follows its
                // speed direction; then the agent stops and rotation starts again from zero.
                HandleInnerCmd(EWCommand.CMD.DIRECTION_FOLLOW_FORWARD);
                _owner.ACStop();

                _idleRotateSpeed = 0;
                break;

            case EWCommand.CMD.STATE_UPDATE:
                // The check comes before the add, so the speed can pass the maximum by at most one
                // frame's step.
                if (_idleRotateSpeed < _idleMaxRotateSpeed)
                {
                    _idleRotateSpeed += _idleRotateAccelerate * Time.deltaTime;
                }
                FaceToTarget(_target, _idleRotateSpeed * Time.deltaTime);
                break;

            case EWCommand.CMD.STATE_QUIT:
                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
                break;

            case EWCommand.CMD.STATE_FINISH:

                break;

            case EWCommand.CMD.STATE_DONE:
                {
                    // The epic skill is chosen from the owner's local x position; an empty name
                    // leaves the AI without a forced attack.
                    string skName = _agtAttackCount.GetSkillOfEpic(_owner.ThisTransform.localPosition.x);
                    if (skName != string.Empty)
                    {
                        GoToAttackForce(skName);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Handles a single armor break: the owner stops, gets the IN_RIGIDBODY2 flag, and moves
    /// manually for the break duration.
    /// </summary>
    public override void Armor1BrokenTaskChange(EWCommand.CMD cmd)
    {
        switch (cmd)
        {
            case EWCommand.CMD.STATE_ENTER:
                _owner.ACStop();
                SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_RIGIDBODY2);
                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_MOVE_MANUAL);
                _timeCounterSuperArmor1Break = _timeForSuperArmor1Break;

                _currentBrokenCounts++;

                // The armor and part hit are stored so quitting the state can revive that same
                // armor.
                _brokenArmor = _superArmor;
                _brokenPart = _hurtPart;

                // Equality is tested, so the awake path runs only on the exact break that reaches
                // the count, for example the fourth with the default 4. The hit armor and the head
                // armor are revived at once, and the hand obstacles come back on.
                if (_currentBrokenCounts == _countsBrokenToAwake)
                {
                    _owner.agtAvatar.HurtFlashLoop(true);

                    _brokenFrom = _brokenPart;
                    _superArmor.Revive(1);
                    _brokenPart = EW_BODY_PART.head;
                    SuperArmor _arm2 = GetSuperArmorPart(EWCommand.CMD.HURT_HEAD);
                    _arm2.Revive(1);

                    SetHandObstacle(EW_BODY_PART.leftHand, true);
                    SetHandObstacle(EW_BODY_PART.rightHand, true);
                }
                // Read after the possible switch to the head, so an awake break lasts as long as
                // the head entry's _brokenLastTime.
                _timeForSuperArmor1Break = GetSuperArmorBrokenTime(_brokenPart);
                break;

            case EWCommand.CMD.STATE_UPDATE:
                break;

            case EWCommand.CMD.STATE_QUIT:
                // Only a head break resets the counter, removes the hand obstacles and stops the
                // flash; every break revives its stored armor and clears the part to MAX.
                if (_brokenPart == EW_BODY_PART.head)
                {
                    _currentBrokenCounts = 0;

                    SetHandObstacle(EW_BODY_PART.leftHand, false);
                    SetHandObstacle(EW_BODY_PART.rightHand, false);

                    _owner.agtAvatar.HurtFlashLoop(false);
                }
                _brokenPart = EW_BODY_PART.MAX;
                _brokenArmor.Revive(1);
                ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_RIGIDBODY2);
                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
                break;

            case EWCommand.CMD.STATE_DONE:
                {
                    // The follow-up skill depends on the part that broke, or on the head after an
                    // awake; with no skill the AI returns to idle.
                    string _skBrokenName = GetSkillAfterBroken(_brokenPart);
                    if (_skBrokenName != string.Empty)
                    {
                        GoToAttackForce(_skBrokenName);
                    }
                    else
                    {
                        SetNextState(AIAgent.STATE.IDLE);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// The full break makes the owner invincible via IN_GOD, resets the break count, revives every
    /// created armor, and enables animation loop counting until the state quits.
    /// </summary>
    public override void Armor2BrokenTaskChange(EWCommand.CMD cmd)
    {
        switch (cmd)
        {
            case EWCommand.CMD.STATE_ENTER:
                _owner.ACStop();
                SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_GOD);
                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_MOVE_MANUAL);

                _owner.agtAvatar.HurtFlashLoop(true);
                _currentBrokenCounts = 0;
                foreach (SuperArmor sar in _superArmorList)
                {
                    if (sar != null)
                    {
                        sar.Revive(1);
                    }
                }

                _owner.agtAnim.LoopCountEnabled = true;
                break;

            case EWCommand.CMD.STATE_UPDATE:
                break;

            case EWCommand.CMD.STATE_QUIT:
                _superArmor.Revive(1);
                ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_GOD);
                _owner.agtAvatar.HurtFlashLoop(false);
                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
                _owner.agtAnim.LoopCountEnabled = false;
                break;

            case EWCommand.CMD.STATE_DONE:
                SetNextState(AIAgent.STATE.IDLE);
                break;
        }
    }

    /// <summary>
    /// Stops any hurt flash on each state change. An ordinary (non-head) armor-1 break disables all
    /// hurt parts and enables only the body, skipping the per-state table.
    /// </summary>
    public override void OnStateIn(AIAgent.STATE state)
    {
        _owner.agtAvatar.HurtFlashLoop(false);
        if (state == AIAgent.STATE.ARMOR1_BROKEN && _brokenPart != EW_BODY_PART.head)
        {
            _owner.ACEnableHurtPart(EW_BODY_PART.MAX, false);
            _owner.ACEnableHurtPart(EW_BODY_PART.body, true);
            return;
        }
        foreach (CollisionStateInfo csInfo in _collisionStateInfos)
        {
            if (csInfo._state == state)
            {
                if (csInfo._partToDeActive != null)
                {
                    foreach (EW_BODY_PART p in csInfo._partToDeActive)
                    {
                        _owner.ACEnableHurtPart(p, false);
                    }
                }
                if (csInfo._partToActive != null)
                {
                    foreach (EW_BODY_PART p in csInfo._partToActive)
                    {
                        _owner.ACEnableHurtPart(p, true);
                    }
                }
            }
        }
    }
    /// <summary>
    /// The target is clamped to 0 through the array length inclusive. Nothing happens unless the
    /// current level indexes an entry, whose timer is reset even when the level stays the same.
    /// </summary>
    public void ChangeToAiLevel(int targetlvl)
    {
        targetlvl = Mathf.Clamp(targetlvl, 0, _levelUpInfo.Length);
        if (_aiSkillLevel < _levelUpInfo.Length && _aiSkillLevel >= 0)
        {
            _levelUpInfo[_aiSkillLevel].TimeCounter = 0;

            if (targetlvl != _aiSkillLevel)
            {
                _aiSkillLevel = targetlvl;
                // Moving to level 2 checks entry 1, so the skin flash follows the setting of the
                // level just passed.
                if (_aiSkillLevel > 0 && _levelUpInfo[_aiSkillLevel - 1]._needNewSkinColor)
                {
                    _owner.agtAvatar.HurtFlashLoop(true);
                }
                else
                {
                    _owner.agtAvatar.HurtFlashLoop(false);
                }
                _damageAbsorbCurrent = 0;
                // A level-up action plays at once if allowed at any time, otherwise only outside
                // attack and hurt states. Without one, the attack level updates directly unless an
                // attack is running.
                if (_haveLevelUpAction && _levelUpAtAnyTime)
                {
                    SetNextState(AIAgent.STATE.LEVEL_UP, true);
                }
                else if (_haveLevelUpAction && _state.CurrentStateID != AIAgent.STATE.ATTACK && _state.CurrentStateID != AIAgent.STATE.HURT)
                {
                    SetNextState(AIAgent.STATE.LEVEL_UP, true);
                }
                else if (_state.CurrentStateID != AIAgent.STATE.ATTACK)
                {
                    _agtAttackCount.AttackLevel = _aiSkillLevel;
                }

                if (_rageEnabled)
                {
                    _agtRage.OnLevelUp();
                }
            }
        }
    }
    /// <summary>
    /// Checks, in order, HP dropping to the level-up threshold, HP rising above the level-down
    /// threshold, and the level's timers. The first that applies sets the new level; with none,
    /// absorbed damage can trigger a counter skill.
    /// </summary>
    protected override void UpdateLevelUpConditions()
    {
        bool _forceUpdate = false;
        int _newAiLevel = _aiSkillLevel;
        if (_aiSkillLevel <= _levelUpInfo.Length - 1 && _owner.IsAlive)
        {
            LEVEL_UP_CDI _info = _levelUpInfo[_aiSkillLevel];
            _info.TimeCounter += Time.deltaTime;
            // HP at or below _hpUpValue raises the level by one; for example, 0.5 with HP at 40
            // percent moves level 1 to 2.
            if (_info._hpUpValue >= _owner.HPPerc && _newAiLevel < _levelUpInfo.Length)
            {
                _newAiLevel++;
                _forceUpdate = true;
            }
            if (!_forceUpdate)
            {
                // Neither _info nor the HP value changes inside the loop, so a true condition
                // lowers the level all the way to 0 in one call.
                while (_info._hpDownValue < _owner.HPPerc && _newAiLevel > 0)
                {
                    _newAiLevel--;
                    _forceUpdate = true;
                }
            }
            if (!_forceUpdate) //auto change
            {
                // The time-up limit is tested first; each limit counts only when positive.
                if (_info._timeUpValue > 0.0f && _info.TimeCounter > _info._timeUpValue)
                {
                    _newAiLevel++;
                    _forceUpdate = true;
                }
                else if (_info._timeDownValue > 0.0f && _info.TimeCounter > _info._timeDownValue)
                {
                    _newAiLevel--;
                    _forceUpdate = true;
                }
            }
        }

        // update level ai
        if (_forceUpdate)
        {
            ChangeToAiLevel(_newAiLevel);
        }
        else if (_owner.IsSpawned)
        {
            // Absorbed damage is compared as a share of default max HP: 600 out of 5000 is 0.12,
            // which passes a 0.1 threshold.
            if ((float)_damageAbsorbCurrent / (float)_owner._attrHP.DefaultMaxValue > _damageValueToAction)
            {
                string _skillForCounterThisTime = _skillForCounter;
                // Distances are compared squared to avoid a square root; a far distance of 5
                // becomes 25. With no target the distance stays 0, so a far skill applies only
                // when that squared distance is 0 or less.
                float _disForCounterFarSqr = _distanceForCounterFar * _distanceForCounterFar;
                float _distanceSqrBetweenTarget = 0;
                if (_target != null)
                {
                    _distanceSqrBetweenTarget = (_owner.ThisTransform.localPosition - _target.ThisTransform.localPosition).sqrMagnitude;
                }

                // The far list is used when it has an entry for the attack level and the target is
                // at least that far. Otherwise the near list is used, and failing both, the single
                // _skillForCounter.
                if (_skillsForCounterFar != null && _skillsForCounterFar.Length > 0
                    && _skillsForCounterFar.Length > _agtAttackCount.AttackLevel
                    && _distanceSqrBetweenTarget >= _disForCounterFarSqr)
                {
                    _skillForCounterThisTime = _skillsForCounterFar[_agtAttackCount.AttackLevel];
                }
                else if (_skillsForCounter != null && _skillsForCounter.Length > _agtAttackCount.AttackLevel)
                {
                    _skillForCounterThisTime = _skillsForCounter[_agtAttackCount.AttackLevel];
                }

                if (_skillForCounterThisTime != string.Empty && _owner.IsAlive
                    && _agtAttackCount.SkillIsInMap(_skillForCounterThisTime))
                {
                    // The absorbed total resets whenever a valid counter skill exists, but the
                    // attack is forced only while armor 1 is not broken.
                    _damageAbsorbCurrent = 0;
                    if (!_hasSuperArmor || (_hasSuperArmor && !_superArmor.ArmorIsBroken(1)))
                    {
                        GoToAttackForce(_skillForCounterThisTime);
                    }
                }
                else if (_rageEnabled)
                {
                    // When no counter skill applies, the rage component gets the target distance
                    // instead.
                    _agtRage.UpdateTargetDistance(_target);
                }
            }
            else if (_rageEnabled)
            {
                _agtRage.UpdateTargetDistance(_target);
            }
        }
    }
}

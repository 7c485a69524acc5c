/*
 * AINormalMC adds two health-driven behaviours on top of AINormalWarrior: a form change triggered
 * by HP bands, and a forced skill after enough accumulated damage. ActiveAI picks the starting HP
 * band and converts _HPLostPercSkill into an absolute damage threshold. HpIsChanged adds up
 * damage, rolls the HP-loss skills once the threshold is reached, and rechecks the form trigger
 * while the CFP gauge is full. CheckTriggerCFP either issues ACTION_CHANGEFORM at once or arms a
 * countdown that Update finishes. ChangeForm defers a request made during ATTACK through
 * _wantToChangeForm, and the idle and run handlers issue that request on their next ENTER or
 * UPDATE.
 */
using System;
using UnityEngine;

[Serializable]
public class HPLostSkillConfig
{
    public string _skill;

    /// <summary>
    /// Width of this entry's slice of the roll; slices follow array order, so chances 0.3 and 0.5
    /// give (0,0.3) and (0.3,0.8), and a roll above the total picks nothing.
    /// </summary>
    public float _chance;
}

[Serializable]
public class CFPCondition
{
    /// <summary>
    /// Together with _HPPercMin this bounds the band: it matches when HPPerc &gt; min and &lt;=
    /// max, so min 0.3, max 0.6 matches 0.6 but not 0.3.
    /// </summary>
    public float _HPPercMax;

    public float _HPPercMin;

    /// <summary>
    /// Probability that a single CheckTriggerCFP call issues the form change immediately.
    /// </summary>
    public float _chanceTrigger;

    /// <summary>
    /// Seconds Update waits before issuing the form change when the immediate roll fails.
    /// </summary>
    public float _triggerCountTime;
}

public class AINormalMC : AINormalWarrior
{
    /// <summary>
    /// Scanned in order and the first containing band wins, so overlapping bands resolve to the
    /// earliest entry.
    /// </summary>
    public CFPCondition[] _CFPConditions;
    /// <summary>
    /// Band chosen by the previous check; CheckTriggerCFP compares it with the new band to decide
    /// whether to restart the countdown.
    /// </summary>
    protected CFPCondition _curCFPCondition;
    /// <summary>
    /// Positive while a delayed form change is pending; Update counts it down.
    /// </summary>
    protected float _CFPTriggerTimer;
    /// <summary>
    /// Set by ChangeForm during ATTACK; blocks CheckTriggerCFP until an idle or run handler issues
    /// ACTION_CHANGEFORM and clears it.
    /// </summary>
    protected bool _wantToChangeForm;

    /// <summary>
    /// Damage summed since the last roll; heals never subtract from it.
    /// </summary>
    protected int _curHPLostSkill;
    public HPLostSkillConfig[] _skillsHPLost;
    /// <summary>
    /// Fraction of max HP; ActiveAI multiplies it by CurMaxValue and truncates, so 0.25 of 1000
    /// gives 250.
    /// </summary>
    public float _HPLostPercSkill;
    protected int _HPLostSkill;

    /// <summary>
    /// Clears the damage threshold to 0, so until ActiveAI runs again every HpIsChanged call passes
    /// the damage check.
    /// </summary>
    public override void ResetAgent()
	{
		base.ResetAgent();
        _wantToChangeForm = false;
        _curHPLostSkill = 0;

        _curCFPCondition = null;
        _CFPTriggerTimer = 0;

        _HPLostSkill = 0;
	}

    public override void ActiveAI()
    {
        base.ActiveAI();

        // Seeds the band so the first CheckTriggerCFP can tell whether the band changed.
        _curCFPCondition = GetCurCFPCondition();

        _HPLostSkill = (int)(_owner._attrHP.CurMaxValue * _HPLostPercSkill);
    }

    protected override void Update()
	{
		base.Update();

        // Issues ACTION_CHANGEFORM once: after crossing zero the timer is no longer positive and
        // stops counting.
        if (_CFPTriggerTimer > 0)
        {
            _CFPTriggerTimer -= Time.deltaTime;
            if (_CFPTriggerTimer <= 0)
            {
                HandleInnerCmd(EWCommand.CMD.ACTION_CHANGEFORM);
            }
        }
	}

    /// <summary>
    /// Returns null when HPPerc falls in no band.
    /// </summary>
    protected CFPCondition GetCurCFPCondition()
    {
        CFPCondition condition = null;
        for (int i = 0; i < _CFPConditions.Length; ++i)
        {
            CFPCondition tmp = _CFPConditions[i];
            if (_owner.HPPerc > tmp._HPPercMin && _owner.HPPerc <= tmp._HPPercMax)
            {
                condition = tmp;
                break;
            }
        }

        return condition;
    }

    protected override void OnACCFPFull(ActionController ac, params float[] args)
    {
        // Ignores CFP-full events raised by other controllers.
        if (_changeFormEnabled && ac == _owner)
        {
            CheckTriggerCFP();
        }
    }

    public override void HpIsChanged(int prevHP, int curHP)
    {
        base.HpIsChanged(prevHP, curHP);

        // Negative on damage: 800 to 650 gives -150, adding 150 to the accumulator.
        int loseHP = curHP - prevHP;
        if (loseHP < 0)
        {
            _curHPLostSkill += 0 - loseHP;
        }

        // Rechecking on every HP change while the gauge stays full lets a band crossing after the
        // gauge filled still trigger.
        if (_owner._attrCFP.Full)
        {
            CheckTriggerCFP();
        }


        if (_curHPLostSkill >= _HPLostSkill)
        {
            // Reset before rolling, so damage past the threshold is dropped: 300 accumulated
            // against 250 restarts at 0.
            _curHPLostSkill = 0;

            float r = UnityEngine.Random.Range(0f, 1f);
            float v = 0f;
            // Slices are disjoint, so at most one entry can contain r; if its skill fails
            // SkillIsCD, no later entry matches and no skill is forced.
            for (int i = 0; i < _skillsHPLost.Length; ++i)
            {
                float chance = _skillsHPLost[i]._chance;
                if (r > v && r < v + chance)
                {
                    string tmpSkillName = _skillsHPLost[i]._skill;
                    if (_agtAttackCount.SkillIsCD(tmpSkillName))
                    {
                        GoToAttackForce(tmpSkillName);
                        break;
                    }
                }

                v += chance;
            }
        }
    }

    protected void CheckTriggerCFP()
    {
        // Skips while form changes are disabled, already done, or already deferred.
        if (_changeFormEnabled && !_formChanged && !_wantToChangeForm)
        {
            CFPCondition lastCondition = _curCFPCondition;
            _curCFPCondition = GetCurCFPCondition();
            // No matching band leaves the countdown as it was.
            if (_curCFPCondition == null)
            {
                return;
            }

            float r = UnityEngine.Random.Range(0f, 1f);
            if (r < _curCFPCondition._chanceTrigger)
            {
                // Cleared so Update does not issue a second change.
                _CFPTriggerTimer = 0;
                HandleInnerCmd(EWCommand.CMD.ACTION_CHANGEFORM);
            }
            else if (_CFPTriggerTimer <= 0 || lastCondition != _curCFPCondition)
            {
                // Restarts only when no countdown is running or the band changed; staying in the
                // same band with 1 s left keeps the 1 s rather than restarting at
                // _triggerCountTime.
                _CFPTriggerTimer = _curCFPCondition._triggerCountTime;
            }
        }
    }

    protected override void ChangeForm()
    {
        if (_changingForm)
        {
            return;
        }

        // During ATTACK the request is stored and replayed by the idle or run handlers instead of
        // interrupting the attack.
        if (_state.CurrentStateID == AIAgent.STATE.ATTACK)
        {
            _wantToChangeForm = true;
            return;
        }

        if (_changeFormConfig._skillWhenChangeForm != string.Empty)
        {
            // If the skill is missing from the map or the owner is dead, nothing happens and
            // _changingForm stays false, so a later call can try again.
            if (_owner.IsAlive && _agtAttackCount.SkillIsInMap(_changeFormConfig._skillWhenChangeForm))
            {
                GoToAttackForce(_changeFormConfig._skillWhenChangeForm);

                _changingForm = true;

                SoundManager.Instance.PlayBGM("bgm_rage_mode");
            }
        }
    }

    /// <summary>
    /// On ENTER and UPDATE a pending reset is issued before a deferred form change, and only one of
    /// the two per call; the normal idle work runs only when neither is pending.
    /// </summary>
    public override void IdleTaskChange(EWCommand.CMD cmd)
    {
        if (cmd == EWCommand.CMD.STATE_QUIT)
        {
            _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
        }
        else if (cmd == EWCommand.CMD.STATE_ENTER)
        {
            if (_needResetForm)
            {
                HandleInnerCmd(EWCommand.CMD.ACTION_RESETFORM);
                _needResetForm = false;
            }
            else if (_wantToChangeForm)
            {
                HandleInnerCmd(EWCommand.CMD.ACTION_CHANGEFORM);
                _wantToChangeForm = false;
            }
            else
            {
                // Idle duration is randomised between _timeForIdleMin and _timeForIdleMax each
                // time idle starts.
                _timeForIdleThisTime = UnityEngine.Random.Range(_timeForIdleMin, _timeForIdleMax);

                this.ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_MOVE);
                this.ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
                this._owner.SetShipForSpeedAndForward(MoveAgent.ROTATE_FLAG.FOLLOW_SPEED);

                if (GameManager.Instance.IsPVPMode)
                {
                    _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_MOVE_MANUAL);
                }

                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);

                HandleInnerCmd(EWCommand.CMD.DIRECTION_FOLLOW_FORWARD);
                this._owner.ACStop();
            }
        }
        else if (cmd == EWCommand.CMD.STATE_UPDATE)
        {
            if (_needResetForm)
            {
                HandleInnerCmd(EWCommand.CMD.ACTION_RESETFORM);
                _needResetForm = false;
            }
            else if (_wantToChangeForm)
            {
                HandleInnerCmd(EWCommand.CMD.ACTION_CHANGEFORM);
                _wantToChangeForm = false;
            }
            else
            {
                this._owner.ACStop();
            }
        }
        else if (cmd == EWCommand.CMD.STATE_FINISH)
        {
        }
        else if (cmd == EWCommand.CMD.STATE_DONE)
        {
            // Attacking from idle requires the cheat flag off, a non-player owner and an available
            // ticket.
            if (!EWCheat._onlyIdle && !_owner.IsPlayer && TestTicketAvailable(false))
            {
                // Go Attack
                GoToAttack();
            }
        }
    }

    /// <summary>
    /// Every run phase except QUIT first issues a pending reset or deferred form change, skipping
    /// its normal work for that call.
    /// </summary>
    public override void RunTaskChange(EWCommand.CMD cmd)
    {
        if (cmd == EWCommand.CMD.STATE_QUIT)
        {
            // Manual move mode is kept when the next state is another run.
            if (_state._nextState.CurrentStateID != AIAgent.STATE.RUN)
            {
                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
            }

            if (_owner.agtVisualGhost != null && !_owner.agtVisualGhost._activateDelayAtStart)
            {
                _owner.ACDeActivateDelayGhost();
            }
        }
        else if (cmd == EWCommand.CMD.STATE_ENTER)
        {
            if (_needResetForm)
            {
                HandleInnerCmd(EWCommand.CMD.ACTION_RESETFORM);
                _needResetForm = false;
            }
            else if (_wantToChangeForm)
            {
                HandleInnerCmd(EWCommand.CMD.ACTION_CHANGEFORM);
                _wantToChangeForm = false;
            }
            else
            {
                _owner.ACActivateDelayGhost();

                // The timer only restarts when arriving from a non-run state, so chained runs keep
                // accumulating time.
                if (_state._preState.CurrentStateID != AIAgent.STATE.RUN)
                {
                    _runStateTime = 0f;
                }



                if (_needHideWeaponWhenRun)
                {
                    _owner.SwitchWeaponTo(EnumEquipSlot.back, _defaultWeaponType);
                }

                this._owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_MOVE_MANUAL);

                if (this._state._curState.CurrentSubStateID == 1)
                {
                    this.GotoNextPathPoint();
                }
            }
        }
        else if (cmd == EWCommand.CMD.STATE_UPDATE)
        {
            if (_needResetForm)
            {
                HandleInnerCmd(EWCommand.CMD.ACTION_RESETFORM);
                _needResetForm = false;
            }
            else if (_wantToChangeForm)
            {
                HandleInnerCmd(EWCommand.CMD.ACTION_CHANGEFORM);
                _wantToChangeForm = false;
            }
            else
            {
                // A remote player that has stopped moving after more than 0.1 s of running drops
                // back to idle.
                if (!_owner.ACIsMoving && _owner.IsRemotePlayer && _runStateTime > 0.1f)
                {
                    SetNextState(AIAgent.STATE.IDLE);
                }

                _runStateTime += Time.deltaTime;
                if (_owner._onRunUpdate != null)
                    _owner._onRunUpdate(_runStateTime);
            }
        }
        else if (cmd == EWCommand.CMD.STATE_FINISH)
        {
            if (_needResetForm)
            {
                HandleInnerCmd(EWCommand.CMD.ACTION_RESETFORM);
                _needResetForm = false;
            }
            else if (_wantToChangeForm)
            {
                HandleInnerCmd(EWCommand.CMD.ACTION_CHANGEFORM);
                _wantToChangeForm = false;
            }
            else
            {
                // move done
                AIAgent.STATE next = AIAgent.STATE.MAX;
                if (_agtBrain != null)
                {
                    // FINISH passes true as the first argument while DONE passes
                    // _withinAttackRange; without a brain no next state is set.
                    next = _agtBrain.GetNextStateByRun(true, _state._curState.CurrentSubStateID == 0);
                    this.SetNextState(next);
                }
            }
        }
        else if (cmd == EWCommand.CMD.STATE_DONE)
        {
            if (_needResetForm)
            {
                HandleInnerCmd(EWCommand.CMD.ACTION_RESETFORM);
                _needResetForm = false;
            }
            else if (_wantToChangeForm)
            {
                HandleInnerCmd(EWCommand.CMD.ACTION_CHANGEFORM);
                _wantToChangeForm = false;
            }
            else
            {
                // move done
                AIAgent.STATE next = AIAgent.STATE.MAX;
                if (_agtBrain != null)
                {
                    next = _agtBrain.GetNextStateByRun(_withinAttackRange, _state._curState.CurrentSubStateID == 0);
                    this.SetNextState(next);
                }
            }
        }
    }
}

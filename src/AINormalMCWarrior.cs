/*
 * AINormalMCWarrior adds a defensive reaction to AINormalMC: when the target is alive, in ATTACK
 * and closer than _distToDefense, a roll against _chanceToDefense may force the Defense skill.
 * ActiveAI first overwrites that skill's maximum cooldown with _skillCDDefense. The reaction is
 * checked on idle UPDATE and on run FINISH and DONE, always after the pending reset and deferred
 * form change handling, and a successful roll returns before the usual stop or next-state
 * selection. ChangeFormConfig holds serialisable form-change settings; ChangeForm in AINormalMC
 * reads _changeFormConfig._skillWhenChangeForm.
 */
using UnityEngine;

[System.Serializable]
public class ChangeFormConfig
{
	public bool _enabled;

	public string _skillWhenChangeForm;
    public int _skillMapAfterChangeForm;
    public int _skillMapAfterChangeForm4Skill;
	public string _skillWhenResetForm;
	/// <summary>
	/// The initializer value applies only where serialized data does not override it.
	/// </summary>
	public string _bladeTrailGroupName = "default";

	public bool _autoChangeForm;

    public MMediaEffectAC _mmFXConifg;
    public EW_EFFECT_EVENT_POS _fxAfterChangeForm;
}

public class AINormalMCWarrior : AINormalMC
{
    /// <summary>
    /// Written into the Defense skill's _coolDownTimeMax by ActiveAI, replacing the skill's own
    /// value.
    /// </summary>
    public float _skillCDDefense;
    /// <summary>
    /// Name used for GetSkill, SkillIsCD and GoToAttackForce.
    /// </summary>
    protected string _skillDefense = "Defense";

    /// <summary>
    /// Strict comparison: a target exactly 7 units away does not prompt a defense.
    /// </summary>
    public float _distToDefense = 7f;

    /// <summary>
    /// Chance per eligible check; in idle this is rolled on every UPDATE call while the target
    /// stays eligible.
    /// </summary>
    public float _chanceToDefense = 0.5f;

    public override void ActiveAI()
    {
        base.ActiveAI();

        // The result is dereferenced directly, so the owner's attack agent is expected to hold a
        // skill with this name.
        EWSkill tmpSkill = _owner.agtAttack.GetSkill(_skillDefense);
        tmpSkill._coolDownTimeMax = _skillCDDefense;
    }

    /// <summary>
    /// Matches the AINormalMC version except that idle UPDATE may force Defense instead of
    /// stopping.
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
                // The target must be alive and its own AI in ATTACK before distance is measured.
                if (_owner.TargetAC != null && _owner.TargetAC.IsAlive && _owner.TargetAC.agtAI.AIStateAgent.CurrentStateID == AIAgent.STATE.ATTACK)
                {
                    float dis = Vector3.Distance(_owner.ThisTransform.position, _owner.TargetAC.ThisTransform.position);
                    if (dis < _distToDefense)
                    {
                        float r = Random.Range(0f, 1f);
                        // Both the roll and SkillIsCD must pass; returning skips ACStop for this
                        // update.
                        if (r < _chanceToDefense && _agtAttackCount.SkillIsCD(_skillDefense))
                        {
                            GoToAttackForce(_skillDefense);
                            return;
                        }
                    }
                }

                this._owner.ACStop();
            }
        }
        else if (cmd == EWCommand.CMD.STATE_FINISH)
        {
        }
        else if (cmd == EWCommand.CMD.STATE_DONE)
        {
            // Same attack gating as the base idle DONE handler.
            if (!EWCheat._onlyIdle && !_owner.IsPlayer && TestTicketAvailable(false))
            {
                // Go Attack
                GoToAttack();
            }
        }
    }

    /// <summary>
    /// Matches the AINormalMC version except that FINISH and DONE try the Defense reaction before
    /// choosing the next state.
    /// </summary>
    public override void RunTaskChange(EWCommand.CMD cmd)
    {
        if (cmd == EWCommand.CMD.STATE_QUIT)
        {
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

                // Chained runs keep accumulating _runStateTime, since it restarts only when
                // arriving from another state.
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
                // A stopped remote player returns to idle once running time exceeds 0.1 s.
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
            else if(_wantToChangeForm)
            {
                HandleInnerCmd(EWCommand.CMD.ACTION_CHANGEFORM);
                _wantToChangeForm = false;
            }
            else
            {
                // Same eligibility test as idle UPDATE; a forced Defense returns before the brain
                // picks a state.
                if (_owner.TargetAC != null && _owner.TargetAC.IsAlive &&  _owner.TargetAC.agtAI.AIStateAgent.CurrentStateID == AIAgent.STATE.ATTACK)
                {
	                float dis = Vector3.Distance(_owner.ThisTransform.position, _owner.TargetAC.ThisTransform.position);
	                if (dis < _distToDefense)
	                {
		                float r = Random.Range(0f, 1f);
		                if (r < _chanceToDefense && _agtAttackCount.SkillIsCD(_skillDefense))
		                {
			                GoToAttackForce(_skillDefense);
			                return;
		                }
	                }
                }
                // move done
                AIAgent.STATE next = AIAgent.STATE.MAX;
                if (_agtBrain != null)
                {
                    // FINISH always reports true as the first argument, unlike DONE.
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
                // Same Defense test as FINISH; without it firing, the next state uses
                // _withinAttackRange.
                if ( _owner.TargetAC != null && _owner.TargetAC.IsAlive && _owner.TargetAC.agtAI.AIStateAgent.CurrentStateID == AIAgent.STATE.ATTACK)
                {
	                float dis = Vector3.Distance(_owner.ThisTransform.position, _owner.TargetAC.ThisTransform.position);
	                if (dis < _distToDefense)
	                {
		                float r = Random.Range(0f, 1f);
		                if (r < _chanceToDefense && _agtAttackCount.SkillIsCD(_skillDefense))
		                {
			                GoToAttackForce(_skillDefense);
			                return;
		                }
	                }
                }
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

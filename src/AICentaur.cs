/*
 * Runs a boss AI that turns toward its target in stepped animations before attacking, and that can
 * briefly command nearby minions. When Idle finishes and the boss is not facing the target, it
 * moves to TURN. In TURN, each update picks a minor, side or back turn from the angle to the
 * target, and AnimOver clears the busy flag so the next update can choose again. This repeats
 * until the boss faces the target or uses up its turn budget. OrderMinionStart messages minions,
 * swaps the skill map level and starts a timer that Update advances until it raises
 * ACTION_ORDERMINION_END. The file also holds two serializable phase config classes.
 */
using System.Collections.Generic;
using UnityEngine;

public class AICentaur : AiNormalBoss
{
    /// <summary>
    /// Set to 1 on entering TURN and raised by each side or back turn and each finished minor-turn
    /// sequence. Once it exceeds _turnCountMax, the boss attacks whatever the angle. With a max of
    /// 3, it reaches 4 after three turns and the attack follows.
    /// </summary>
    int _curTurnCount;
    int _curMinorTurnCount;
    /// <summary>
    /// While true, the TURN update starts no new turn. AnimOver clears it when the current
    /// animation ends, and quitting TURN also clears it.
    /// </summary>
    bool _adjustingAngle;
    /// <summary>
    /// Marks that the playing animation is the repeating TURNMINOR loop, so AnimOver replays it
    /// instead of just ending the turn.
    /// </summary>
    bool _minorTurnAdjusting;
    public bool _alwaysTurn;

    bool _orderingMinion;
    public string _skillAfterOrder;

    /// <summary>
    /// These thresholds are degrees compared against AngleBetweenTarget. Under 5 counts as facing,
    /// 5 to under 60 gets a minor turn, 60 to under 150 a left or right turn, and 150 or more a
    /// turn back.
    /// </summary>
    public float _angleThresholdFaceTarget = 5;
    public float _angleThresholdSmallTurn = 60;
    public float _angleThresholdBigTurn = 150;
    public int _turnCountMax = 3;
    public int _minorTurnCountMax = 5;
    public float _turnAngleSpeedFactor = 1;

    public float _orderMinionTime = 2f;
    /// <summary>
    /// -1 means no order is running. From 0 up to _orderMinionTime it is counting.
    /// </summary>
    float _orderMinionTimer = -1;
    public int _orderMinionCountMax = 20;
    public float _orderMinionRange = 10f;

    List<ActionController> minionList = new List<ActionController>();
    public int skillMapIndexOrderMinion = 1;

    /// <summary>
    /// Vector3.Angle returns an unsigned 0 to 180 and includes height difference. The 181 used
    /// without a target lies above every real angle.
    /// </summary>
    float AngleBetweenTarget
    {
        get
        {
            if (_owner.TargetAC != null)
                return Vector3.Angle(_owner.ThisTransform.forward, _owner.TargetAC.ThisTransform.position - _owner.ThisTransform.position);
            else
                return 181;
        }
    }
    bool IsFacingTarget
    {
        get
        {
            if (_owner.TargetAC != null)
                return (AngleBetweenTarget <= _angleThresholdFaceTarget);
            else
                return false;
        }
    }

    protected override void Update()
    {
        base.Update();
        if (!GameManager.Instance.GamePaused && _owner != null)
        {
            if (_orderMinionTimer >= 0)
            {
                // The timer advances only on unpaused frames. The first frame it reaches
                // _orderMinionTime, it goes back to -1 and the end command fires once. With 2
                // seconds at 60 fps, that is about 120 frames.
                if (_orderMinionTimer >= 0 && _orderMinionTimer < _orderMinionTime)
                {
                    _orderMinionTimer += Time.deltaTime;
                }
                else
                {
                    _orderMinionTimer = -1;
                    HandleInnerCmd(EWCommand.CMD.ACTION_ORDERMINION_END, null);
                }
            }
        }
    }

    protected override void OrderMinionStart()
    {
        // Replaces the list with the current query result, so OrderMinionEnd messages exactly the
        // minions that got the start command.
        minionList = ActionControllerManager.Instance.GetTargetCentaurMinion(_owner, _owner.Faction, _orderMinionRange, _orderMinionCountMax);
        foreach (var item in minionList)
        {
            var cmd = new EWCommand() { _cmd = EWCommand.CMD.ACTION_RESPONDBOSS_START };
            CommandManager.Instance.SendFast(ref cmd, item);
        }

        _orderMinionTimer = 0;
        _orderingMinion = true;
        // Saves the current attack level so OrderMinionEnd can restore it. AttackLevel is then
        // copied from _aiSkillLevel after the level change, and level-up stays off until the order
        // ends.
        _orgSkillMapIndex = _agtAttackCount.AttackLevel;
        ChangeAILevel(skillMapIndexOrderMinion);
        _agtAttackCount.AttackLevel = _aiSkillLevel;
        _lvUpEnabled = false;

    }

    protected override void OrderMinionEnd()
    {
        foreach (var item in minionList)
        {
            var cmd = new EWCommand() { _cmd = EWCommand.CMD.ACTION_RESPONDBOSS_END };
            CommandManager.Instance.SendFast(ref cmd, item);
        }

        // Cleared only after the end commands are sent, because the loop above needs the list.
        minionList.Clear();
        _orderingMinion = false;
        ChangeAILevel(_orgSkillMapIndex);
        _agtAttackCount.AttackLevel = _aiSkillLevel;
        _lvUpEnabled = true;

        // After the order, the configured follow-up skill is forced rather than chosen by the
        // normal attack logic.
        GoToAttackForce(_skillAfterOrder, -1);
    }

    public override void IdleTaskChange(EWCommand.CMD cmd)
    {
        if (cmd == EWCommand.CMD.STATE_QUIT)
        {
            _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
        }
        else if (cmd == EWCommand.CMD.STATE_ENTER)
        {
            _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
            HandleInnerCmd(EWCommand.CMD.DIRECTION_FOLLOW_FORWARD, null);
            if (!_owner.IsPlayer)
                _owner.ACStop(false);
            _timeForIdleThisTime = Random.Range(_timeForIdleMin, _timeForIdleMax);
        }
        else if (cmd == EWCommand.CMD.STATE_UPDATE)
        {
        }
        else if (cmd == EWCommand.CMD.STATE_FINISH)
        {
        }
        else if (cmd == EWCommand.CMD.STATE_DONE)
        {
            if (_owner.TargetAC != null)
            {
                if (!IsFacingTarget)
                {
                    SetNextState(AIAgent.STATE.TURN);
                }
                else
                {
                    // When _alwaysTurn is set and the boss already faces the target, Idle ends
                    // here without starting an attack.
                    if (!_alwaysTurn)
                        GoToAttack();
                }
            }
        }
    }

    public override void TurnTaskChange(EWCommand.CMD cmd)
    {
        if (cmd == EWCommand.CMD.STATE_QUIT)
        {
            _adjustingAngle = false;
            _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
            // Quitting puts rotation back to manual and drops the AnimOver callback, so a late
            // animation end cannot change turn state.
            _owner.ACSetRotateMode(MoveAgent.MOVE_MODE.BY_MOVE_MANUAL);
            AniEventAniIsOver = null;
            _owner.agtAnim.LoopCountEnabled = false;
        }

        else if (cmd == EWCommand.CMD.STATE_ENTER)
        {
            _curTurnCount = 1;
            _adjustingAngle = false;
            _minorTurnAdjusting = false;
            _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
            _owner.ACSetRotateMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
            HandleInnerCmd(EWCommand.CMD.DIRECTION_FOLLOW_FORWARD, null);
            if (!_owner.IsPlayer)
                _owner.ACStop(false);
            // Turn progress depends on this callback, since AnimOver is what clears
            // _adjustingAngle between turns.
            AniEventAniIsOver = AnimOver;
            _owner.agtAnim.LoopCountEnabled = true;
        }

        else if (cmd == EWCommand.CMD.STATE_UPDATE)
        {
            if (_owner.TargetAC != null)
            {
                if (!_adjustingAngle)
                {
                    Vector3 v = _owner.TargetAC.ThisTransform.position - _owner.ThisTransform.position;
                    // The height is removed so ACRotateTo turns only about the vertical axis.
                    // AngleBetweenTarget still includes height.
                    v.y = 0;
                    // Facing or an exhausted turn budget ends turning first. The remaining
                    // branches split the angle into the three turn bands.
                    if (AngleBetweenTarget < _angleThresholdFaceTarget || _curTurnCount > _turnCountMax)
                    {
                        _curTurnCount = 1;
                        GoToAttack();
                    }
                    else if (AngleBetweenTarget >= _angleThresholdFaceTarget && AngleBetweenTarget < _angleThresholdSmallTurn)
                    {
                        _adjustingAngle = true;
                        _minorTurnAdjusting = true;
                        _owner.ACSetRotateMode(MoveAgent.MOVE_MODE.BY_MOVE_MANUAL);
                        // Angle speed is scaled for the minor turn. AnimOver restores defaults
                        // with ACRevertToDefalutMoveParams when the minor loop ends.
                        _owner.CurAngleSpeed = _owner.ACAttrConfig._angleSpeed * _turnAngleSpeedFactor;
                        _owner.ACRotateTo(v, -1, false);
                        _owner.ACPlayAnimation(AnimHash.TURNMINOR, 0f);
                        _curMinorTurnCount = 1;
                    }
                    else if (AngleBetweenTarget >= _angleThresholdSmallTurn && AngleBetweenTarget < _angleThresholdBigTurn)
                    {
                        _adjustingAngle = true;
                        _owner.ACSetRotateMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
                        // A positive projection onto the boss's right vector means the target is
                        // on the right. Zero counts as right.
                        float dot = Vector3.Dot(ACTarget.ThisTransform.position - _owner.ThisTransform.position, _owner.ThisTransform.right);
                        if (dot >= 0)
                            _owner.ACPlayAnimation(AnimHash.TURNRIGHT, 0f);
                        else
                            _owner.ACPlayAnimation(AnimHash.TURNLEFT, 0f);
                        _curTurnCount++;
                    }
                    else if (AngleBetweenTarget >= _angleThresholdBigTurn)
                    {
                        _adjustingAngle = true;
                        _owner.ACSetRotateMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
                        _owner.ACPlayAnimation(AnimHash.TURNBACK, 0f);
                        _curTurnCount++;
                    }
                }
            }
        }

        else if (cmd == EWCommand.CMD.STATE_FINISH)
        {

        }

        else if (cmd == EWCommand.CMD.STATE_DONE)
        {
        }
    }

    public override void HurtTaskChange(EWCommand.CMD cmd)
    {
        base.HurtTaskChange(cmd);
        // Rotation is stopped after every hurt-state command, whatever the base handling did.
        _owner.ACSTopRotate();
    }

    public override void AttackTaskChange(EWCommand.CMD cmd)
    {
        base.AttackTaskChange(cmd);

        if (cmd == EWCommand.CMD.STATE_ENTER)
        {
            _owner.ACStop(true);
        }
    }

    public override void Armor1BrokenTaskChange(EWCommand.CMD cmd)
    {
        if (cmd == EWCommand.CMD.STATE_ENTER)
        {
            _owner.ACStop(false);
            _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_MOVE_MANUAL);
            _owner.agtAvatar.HurtFlashLoop(true);
            // The super-armor break timer is set only when entering from an unweakened state, so
            // entering again while weakened does not restart it.
            if (_universalTimerForArmor1Broken && _weakenState == STATE.NONE)
            {
                _timeCounterSuperArmor1Break = _timeForSuperArmor1Break;
            }
            _weakenState = STATE.ARMOR1_BROKEN;
        }
        else if (cmd == EWCommand.CMD.STATE_UPDATE)
        {

        }
        else if (cmd == EWCommand.CMD.STATE_QUIT)
        {
            // Armor is restored unless the next state is HURT.
            if (_state.NextStateID != AIAgent.STATE.HURT)
                _superArmor.Revive(1);
            _owner.agtAvatar.HurtFlashLoop(false);
            _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
        }
        else if (cmd == EWCommand.CMD.STATE_DONE)
        {
            string skillForAwake = _skillForAwake;
            // A per-level awake skill overrides the default when the array covers the current
            // level. With AttackLevel 2 and three entries, entry 2 is used.
            if (_skillsForAwake != null && _skillsForAwake.Length > _agtAttackCount.AttackLevel)
                skillForAwake = _skillsForAwake[_agtAttackCount.AttackLevel];
            if (skillForAwake != string.Empty && _owner.IsAlive && _agtAttackCount.SkillIsInMap(skillForAwake))
            {
                GoToAttackForce(skillForAwake, -1);
            }
            else
            {
                SetNextState(AIAgent.STATE.IDLE);
            }
            _weakenState = STATE.NONE;
        }
    }

    void AnimOver()
    {
        if (_minorTurnAdjusting)
        {
            // The minor loop ends on facing, on drifting past the small-turn band, or after the
            // sixth replay when the max is 5. The whole loop then counts as one turn.
            if (AngleBetweenTarget < _angleThresholdFaceTarget || AngleBetweenTarget > _angleThresholdSmallTurn || _curMinorTurnCount > _minorTurnCountMax)
            {
                _curMinorTurnCount = 1;
                _adjustingAngle = false;
                _minorTurnAdjusting = false;
                _curTurnCount++;
                _owner.ACRevertToDefalutMoveParams();
            }
            else
            {
                Vector3 v = _owner.TargetAC.ThisTransform.position - _owner.ThisTransform.position;
                _owner.ACRotateTo(v, -1, false);
                _curMinorTurnCount++;
                _owner.ACPlayAnimation(AnimHash.TURNMINOR, 0f);
            }
        }
        else
        {
            _adjustingAngle = false;
        }
    }

    protected override void GoToAttack()
    {
        // While ordering minions, the brain picks the next state in attack range. Out of range, a
        // paused attack counter is resumed with the boss facing forward.
        if (_orderingMinion)
        {
            if (_withinAttackRange)
            {
                AIAgent.STATE nextState = AIAgent.STATE.MAX;
                nextState = _agtBrain.GetNextStateByRun(_withinAttackRange, true);
                SetNextState(nextState);
            }
            else
            {
                if (_agtAttackCount.InPause == true)
                {
                    HandleInnerCmd(EWCommand.CMD.DIRECTION_FOLLOW_FORWARD, null);
                    _agtAttackCount.Run();
                }
            }
        }
        else
        {
            base.GoToAttack();
        }
    }
}

//载体柱阶段配置
[System.Serializable]
public class PillarPhaseConfig
{
    public float _HPPercToClimb;            //触发的HP百分比（触发载体柱阶段）
    public float _pillarDuration;           //载体柱寄生时间
    public float _weakDuration;             //线虫Boss虚弱状态持续时间
    public string _summonGroupID;           //召唤组配置key(触发的召唤组ID，需要在召唤组ID标的SummonGroup_T目录里下达配置)
}

//最终阶段配置
[System.Serializable]
public class FinalPhaseConfig
{
    public float _HPPercMax = 1;            //最终阶段上限
    public float _minionPercToSummon;       //触发召唤的当前小弟百分比
    public float _chanceUseSkill;
    public float _chanceLifeDrain;
    public int _skillMinionCountMin;        //触发技能召唤的小弟下限
    public int _skillMinionCountMax;        //触发技能召唤的小弟上限
    public float _HPPercMin;

    public string _summonGroupID;           //召唤组配置key(触发的召唤组ID，需要在召唤组ID标的SummonGroup_T目录里下达配置)

    public int GetRandomSkillMinionCount()            //得到召唤小怪数量
    {
        // The integer Random.Range excludes its upper bound, so the +1 makes the max reachable.
        // Min 2 and max 4 give 2, 3 or 4.
        return Random.Range(_skillMinionCountMin, _skillMinionCountMax + 1);
    }
}

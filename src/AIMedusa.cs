/*
 * Drives a boss AI that fights on the ground, climbs pillars at set HP floors, then switches to a
 * final phase split into HP bands. Each time CurHPPercMinReached runs, it either sends the boss
 * into the PILLAR state or moves on to the next final-phase band. PillarTaskChange steps a
 * sub-state machine (RUNTO, CLIMBUP, CLIMBIDLE, then JUMPDOWN or FALLDOWN) through
 * PillarPhaseUpdate, OnPillarPhaseEnter and OnEventAnimOver. On the pillar the boss summons
 * minions through SummonAC. Killing every spawned minion makes it fall into ARMOR1_BROKEN unless
 * _alwaysPillar is set, while letting _climbIdleTimer run out makes it jump down to IDLE. In the
 * final phase the idle state rolls per-band chances to summon, drain life or detonate the minions
 * nearest the local player.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using MONO;

/// <summary>
/// Overrides the Born, Idle, Attack, Armor1Broken and Pillar task callbacks of AiNormalBoss so that
/// attacks made during a pillar phase return to the PILLAR state instead of IDLE.
/// </summary>
public class AIMedusa : AiNormalBoss
{
    /// <summary>
    /// Sub-state of the PILLAR AI state. NONE means the boss is not on a pillar. PillarPhaseUpdate
    /// moves NONE to RUNTO and RUNTO to CLIMBUP, the end of the climb animation moves CLIMBUP to
    /// CLIMBIDLE, and CLIMBIDLE leaves through JUMPDOWN (timer out) or FALLDOWN (wave cleared),
    /// whose animation end resets it to NONE.
    /// </summary>
    protected enum PILLARPHASE
    {
        NONE,
        RUNTO,
        CLIMBUP,
        CLIMBIDLE,
        JUMPDOWN,
        FALLDOWN
    }

    /// <summary>
    /// Animator state names without the layer prefix; Awake hashes each one as "Base." plus the
    /// name, so these must name states on the Base layer.
    /// </summary>
    public string _runLoopAnim;
    protected int _runLoopAnimHash;

    public string _climbUpAnim;
    protected int _climbUpAnimHash;

    public string _climbIdleAnim;
    protected int _climbIdleAnimHash;

    public string _climbDownAnim;
    protected int _climbDownAnimHash;

    public string _fallDownAnim;
    protected int _fallDownAnimHash;

    /// <summary>
    /// Read by EndCurrentAttack and by the PILLAR state entry to decide whether a finished attack
    /// returns to the pillar; any value other than NONE keeps the boss in the pillar cycle.
    /// </summary>
    protected PILLARPHASE _curPillarPhase;

    /// <summary>
    /// Every object tagged Pillar when Awake runs; RUNTO picks the one farthest from the boss, and
    /// CurHPPercMinReached only enters the PILLAR state when this holds at least one object.
    /// </summary>
    protected GameObject[] _pillarList;

    /// <summary>
    /// One entry per climb, used in order through _curPillarPhaseIndex, which advances each time
    /// the boss comes down from a pillar.
    /// </summary>
    public PillarPhaseConfig[] _pillarPhaseConfigs;
    protected int _curPillarPhaseIndex;

    /// <summary>
    /// Fraction of max HP that becomes the HP floor once every pillar config is used; the next
    /// CurHPPercMinReached after that enters the final phase.
    /// </summary>
    public float _enterFinalPhaseHPPerc;

    /// <summary>
    /// Indexes without a bounds check, so it is only valid while _curPillarPhaseIndex is below the
    /// array length; OnEventAnimOver checks this before reading it for the next floor.
    /// </summary>
    protected PillarPhaseConfig _curPillarPhaseConfig
    {
        get
        {
            return _pillarPhaseConfigs[_curPillarPhaseIndex];
        }
    }

    /// <summary>
    /// Skill map ids passed to ChangeAILevel: on the ground before the final phase, while idling on
    /// a pillar, and in the final phase. Each switch is followed by copying _aiSkillLevel into the
    /// attack counter's AttackLevel.
    /// </summary>
    public int _beforeFinalSkillMap;
    public int _pillarSkillMap;
    public int _finalSkillMap;

    /// <summary>
    /// Skill names forced by this class: the pillar summon, cast once per climb, and the ground
    /// summon, stone boom and life drain that IdleTaskChange picks in the final phase.
    /// </summary>
    public string _summonPillarSkill;
    public string _summonGroundSkill;
    public string _stoneBoomSkill;
    public string _lifeDrainSkill;

    /// <summary>
    /// Pillar chosen in RUNTO and the point 8 units from its centre that the boss runs to and is
    /// snapped onto when CLIMBUP starts.
    /// </summary>
    private GameObject _curPillarObj;
    private Vector3 _curPillarClimbPos;
    /// <summary>
    /// Seconds left on the pillar. It is set from the config's _pillarDuration on a fresh climb and
    /// counted down in Update only during CLIMBIDLE.
    /// </summary>
    private float _climbIdleTimer;
    /// <summary>
    /// Makes the CLIMBUP branch of PillarPhaseUpdate switch to animation-driven movement once per
    /// climb; OnPillarPhaseEnter clears it when the climb starts.
    /// </summary>
    private bool _animChanged;
    /// <summary>
    /// Set once the pillar summon skill has been forced during the current stay, so it is cast only
    /// once; the first update of a fresh CLIMBIDLE casts it.
    /// </summary>
    private bool _summonedAfterIdle;
    /// <summary>
    /// Pending flag and value for WaitAnimLoopCount. Several SetNextAnimLoopEnabled calls in one
    /// frame start a single coroutine, and the last value given wins.
    /// </summary>
    private bool _waitAnimLoopCount;
    private bool _nextAnimLoopCountEnabled;

    /// <summary>
    /// NONE until ActiveAI runs. PILLAR covers the ground fight and the climbs. FINAL is entered
    /// once all pillar configs are used, or straight away when _finalPhaseStart is set.
    /// </summary>
    protected enum BATTLEPHASE
    {
        NONE,
        PILLAR,
        FINAL,
    }
    protected BATTLEPHASE _curBattlePhase;

    /// <summary>
    /// HP bands for the final phase: each entry gives a min and max fraction of max HP plus the
    /// chances IdleTaskChange rolls. CurHPPercMinReached moves to the next band when the floor is
    /// reached.
    /// </summary>
    public FinalPhaseConfig[] _finalPhaseConfigs;
    protected int _curFinalPhaseIndex;
    protected FinalPhaseConfig _curFinalPhaseConfig
    {
        get
        {
            return _finalPhaseConfigs[_curFinalPhaseIndex];
        }
    }
    /// <summary>
    /// Public read access to the active final band; like the protected property, it indexes without
    /// a bounds check.
    /// </summary>
    public FinalPhaseConfig CurFinalPhaseConfig
    {
        get
        {
            return _curFinalPhaseConfig;
        }
    }

    public bool _finalPhaseStart;

    /// <summary>
    /// When set, every jump or fall ends by going straight back to the PILLAR state, and the pillar
    /// config index wraps to 0 instead of running past the end, so the climbs repeat.
    /// </summary>
    public bool _alwaysPillar;

    /// <summary>
    /// Camera components on the same object, sent in the CAM_MEDUSA message: the first when the
    /// boss settles on a pillar, the second when it jumps or falls off.
    /// </summary>
    protected EW2Camera _camPillar;
    protected KCCamera _camGround;
    /// <summary>
    /// Fetched in ActiveAI and used for camera messages and for sorting minions by distance, so
    /// those paths expect ActiveAI to have run first.
    /// </summary>
    protected ActionController _localPlayer;

    protected override void Awake()
    {
        base.Awake();
        
        // Each hash is also registered with AnimHash together with its full layer-qualified name.
        _runLoopAnimHash = Animator.StringToHash("Base." + _runLoopAnim);
        AnimHash.RegisterMapping(_runLoopAnimHash, "Base." + _runLoopAnim);

        _climbUpAnimHash = Animator.StringToHash("Base." + _climbUpAnim);
        AnimHash.RegisterMapping(_climbUpAnimHash, "Base." + _climbUpAnim);

        _climbIdleAnimHash = Animator.StringToHash("Base." + _climbIdleAnim);
        AnimHash.RegisterMapping(_climbIdleAnimHash, "Base." + _climbIdleAnim);

        _climbDownAnimHash = Animator.StringToHash("Base." + _climbDownAnim);
        AnimHash.RegisterMapping(_climbDownAnimHash, "Base." + _climbDownAnim);

        _fallDownAnimHash = Animator.StringToHash("Base." + _fallDownAnim);
        AnimHash.RegisterMapping(_fallDownAnimHash, "Base." + _fallDownAnim);

        // Looked up once, so pillars added or removed later are not seen.
        _pillarList = GameObject.FindGameObjectsWithTag("Pillar");

        _camPillar = GetComponent<EW2Camera>();
        _camGround = GetComponent<KCCamera>();
    }

    /// <summary>
    /// Applies the pending loop-count setting one frame later. The flag stays true during the wait
    /// so that SetNextAnimLoopEnabled does not start a second coroutine.
    /// </summary>
    IEnumerator WaitAnimLoopCount()
    {
        _waitAnimLoopCount = true;
        yield return null;

        _owner.agtAnim.LoopCountEnabled = _nextAnimLoopCountEnabled;

        _waitAnimLoopCount = false;
    }

    void SetNextAnimLoopEnabled(bool enabled)
    {
        _nextAnimLoopCountEnabled = enabled;
        if (!_waitAnimLoopCount)
        {
            StartCoroutine(WaitAnimLoopCount());
        }
    }

    void SetPillarPhase(PILLARPHASE phase)
    {
        _curPillarPhase = phase;
    }

    void SetBattlePhase(BATTLEPHASE phase)
    {
        _curBattlePhase = phase;
    }

    /// <summary>
    /// Returns false only for ARMOR1_BROKEN; every other state is allowed.
    /// </summary>
    public override bool CheckSwitchState(AIAgent.STATE state)
    {
        if (state == AIAgent.STATE.ARMOR1_BROKEN)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Resets both config indices, turns off _lvUpEnabled, then sets up the starting phase. Example
    /// for a pillar start: with max HP 10000 and a first _HPPercToClimb of 0.7, _curHPMin becomes
    /// 7000.
    /// </summary>
    public override void ActiveAI()
    {
        base.ActiveAI();

        _curPillarPhaseIndex = 0;
        _curFinalPhaseIndex = 0;

        _lvUpEnabled = false;

        if (!_finalPhaseStart)
        {
            ChangeAILevel(_beforeFinalSkillMap);
            this._agtAttackCount.AttackLevel = this._aiSkillLevel;
            SetBattlePhase(BATTLEPHASE.PILLAR);
            _curHPMin = Mathf.RoundToInt(_curPillarPhaseConfig._HPPercToClimb * this._owner._attrHP.CurMaxValue);
        }
        else
        {
            // Starting in the final phase also sets HP to the top of the first band: with
            // _HPPercMax 0.5 and max HP 10000, HP becomes 5000 and _curHPMax 5000.
            ChangeAILevel(_finalSkillMap);
            this._agtAttackCount.AttackLevel = this._aiSkillLevel;
            SetBattlePhase(BATTLEPHASE.FINAL);
            _curFinalPhaseIndex = 0;
            _owner.HP = Mathf.RoundToInt(_owner._attrHP.CurMaxValue * _curFinalPhaseConfig._HPPercMax);
            _curHPMin = Mathf.RoundToInt(_curFinalPhaseConfig._HPPercMin * this._owner._attrHP.CurMaxValue);
            _curHPMax = Mathf.RoundToInt(_curFinalPhaseConfig._HPPercMax * this._owner._attrHP.CurMaxValue);
        }

        _localPlayer = ActionControllerManager.Instance.GetSelfPlayer();
    }

    protected override void Update()
    {
        base.Update();

        // The timer only runs while idling on a pillar and stops at or just below zero, which
        // PillarPhaseUpdate reads as the time to jump down.
        if (_curPillarPhase == PILLARPHASE.CLIMBIDLE && _climbIdleTimer > 0)
        {
            _climbIdleTimer -= Time.deltaTime;
        }
    }

    public override void Armor1BrokenTaskChange(EWCommand.CMD cmd)
    {
        switch (cmd)
        {
            case EWCommand.CMD.STATE_ENTER:

                // While broken, the boss is stopped, moved manually and shown with a looping hurt
                // flash.
                _owner.ACStop(false);
                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_MOVE_MANUAL);

                _owner.agtAvatar.HurtFlashLoop(true);

                // In the final phase, a fresh break (not already weakened) starts the counter at
                // _timeForSuperArmor1Break when the universal timer is on. In the pillar phase the
                // counter keeps the value OnEventAnimOver set from _weakDuration.
                if(_curBattlePhase == BATTLEPHASE.FINAL)
                {
                    if (_universalTimerForArmor1Broken && _weakenState == STATE.NONE)
                    {
                        _timeCounterSuperArmor1Break = _timeForSuperArmor1Break;
                    }
                }

                _weakenState = STATE.ARMOR1_BROKEN;

                break;
            case EWCommand.CMD.STATE_UPDATE:
                break;
            case EWCommand.CMD.STATE_QUIT:

                // The first super armor is revived unless the break is being left for HURT.
                if(_state.NextStateID != AIAgent.STATE.HURT)
                {
                    _superArmor.Revive(1);
                }
                _owner.agtAvatar.HurtFlashLoop(false);

                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
                break;
            case EWCommand.CMD.STATE_DONE:
                {
                    // The awake skill is chosen per attack level when _skillsForAwake has an entry
                    // for that level; otherwise the single _skillForAwake is used. An empty name,
                    // a dead owner or a skill outside the current map falls back to IDLE.
                    string skill = _skillForAwake;
                    if (_skillsForAwake != null && _skillsForAwake.Length > this._agtAttackCount.AttackLevel)
                    {
                        skill = _skillsForAwake[this._agtAttackCount.AttackLevel];
                    }
                    if (skill != string.Empty && _owner.IsAlive && _agtAttackCount.SkillIsInMap(skill))
                    {
                        GoToAttackForce(skill);
                    }
                    else
                    {
                        SetNextState(AIAgent.STATE.IDLE);
                    }

                    // Cleared after the next state is chosen, so the following break counts as
                    // fresh in the final-phase check of STATE_ENTER.
                    _weakenState = STATE.NONE;

                    break;
                }
        }
    }

    public override void BornTaskChange(EWCommand.CMD cmd)
    {
        switch (cmd)
        {
            case EWCommand.CMD.STATE_ENTER:
                // Movement and rotation stay locked while the born state runs, with loop counting
                // on. The quit branch clears these flags plus INVINCIBLE and IN_RIGIDBODY2 and
                // turns loop counting off again.
                SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_MOVE);
                SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_ROTATE);

                if (_needHideWeaponWhenRun)
                {
                    _owner.SwitchWeaponTo(EnumEquipSlot.back, this._defaultWeaponType);
                }

                _runOnPath = false;

                if(_owner.IsLocalPlayer || _owner.IsAIFollower)
                {
                    _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_MOVE_MANUAL);
                }
                else
                {
                    _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
                }

                if (!_owner.IsPlayer)
                {
                    _owner.ACBeginToSearch();    //搜寻敌人
                }

                _owner.agtAnim.LoopCountEnabled = true;
                break;
            case EWCommand.CMD.STATE_UPDATE:
                break;
            case EWCommand.CMD.STATE_QUIT:

                if (_owner.IsLocalPlayer)
                {
                    ManagerEventDispatcher.SendCommonMsg("ON_PLAYER_BORN", _owner);
                }
                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);

                ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_MOVE);
                ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
                ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.INVINCIBLE);
                ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_RIGIDBODY2);

                _owner.agtAnim.LoopCountEnabled = false;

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
                this._wanderTimeThisTime = -1;
                // Draws this idle's length between _timeForIdleMin and _timeForIdleMax; the
                // previous state then decides whether to attack at once.
                _timeForIdleThisTime = UnityEngine.Random.Range(_timeForIdleMin, this._timeForIdleMax);
                this._haverWanderActionThisTime = _haveWanderAction;

                AIAgent.STATE statePre = STATE.IDLE;
                if (_state._preState != null)
                {
                    statePre = _state._preState.CurrentStateID;
                }

                AIAgent.STATE stateToGo = STATE.NONE;
                // Right after BORN the boss attacks without idling. After an attack, the first
                // _afterSkill condition that returns true for the current skill count sets the
                // next state and may override the idle and wander times.
                if (statePre == STATE.BORN)
                {
                    stateToGo = AIAgent.STATE.ATTACK;
                    //如果是攻击结束后切换过来的
                }
                else if (_skillCount > 0 && statePre == AIAgent.STATE.ATTACK && _afterSkill != null && _afterSkill.Count > 0)
                {
                    foreach (StateToGoCondition condition in _afterSkill)
                    {
                        if (condition.GetStateToGo(_skillCount, ref stateToGo, ref this._timeForIdleThisTime, ref this._wanderTimeThisTime))
                        {
                            break;
                        }
                    }
                }

                if (stateToGo == AIAgent.STATE.ATTACK)
                {
                    GoToAttack();
                }
                else if (stateToGo == STATE.NONE)
                {
                    _haverWanderActionThisTime = false;
                }

                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
                HandleInnerCmd(EWCommand.CMD.DIRECTION_FOLLOW_FORWARD);

                if (!_owner.IsPlayer)
                {
                    _owner.ACStop(false);
                }

                break;
            case EWCommand.CMD.STATE_UPDATE:
                break;
            case EWCommand.CMD.STATE_QUIT:
                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
                break;
            case EWCommand.CMD.STATE_FINISH:
                break;
            case EWCommand.CMD.STATE_DONE:
                // Final phase only. One roll against _chanceUseSkill comes first. Then summon if
                // the alive share of _minionCountMax is at or below _minionPercToSummon: 3 of 10
                // alive gives 0.3, which summons when the threshold is 0.5. Otherwise, with
                // minions alive, a second roll picks life drain, else stone boom. Each pick also
                // needs SkillIsCD to be true for that skill, and life drain needs HP below
                // _curHPMax.
                if (_curBattlePhase == BATTLEPHASE.FINAL && _curFinalPhaseIndex < _finalPhaseConfigs.Length)
                {
                    float rndNum = UnityEngine.Random.Range(0f, 1f);
                    if(rndNum < _curFinalPhaseConfig._chanceUseSkill)
                    {
                        float minionCount = _minionList.Count;
                        float percMinion = minionCount / _minionCountMax;
                        if (percMinion <= _curFinalPhaseConfig._minionPercToSummon && _agtAttackCount.SkillIsCD(_summonGroundSkill))
                        {
                            GoToAttackForce(_summonGroundSkill, 0);
                            break;
                        }
                        else if(_minionList.Count > 0)
                        {
                            rndNum = UnityEngine.Random.Range(0f, 1f);
                            if(rndNum < _curFinalPhaseConfig._chanceLifeDrain && _agtAttackCount.SkillIsCD(_lifeDrainSkill) && _curHPMax != -1 && _owner.HP < _curHPMax)
                            {
                                GoToAttackForce(_lifeDrainSkill, 0);
                                break;
                            }
                            else if (_agtAttackCount.SkillIsCD(_stoneBoomSkill))
                            {
                                GoToAttackForce(_stoneBoomSkill, 0);
                                break;
                            }
                        }
                    }
                }
                
                // Reached when no final-phase skill was forced: HESITATE if wandering is allowed
                // this time, otherwise a normal attack.
                if (_haverWanderActionThisTime)
                {
                    SetNextState(AIAgent.STATE.HESITATE);
                }
                else
                {
                    GoToAttack();
                }

                break;
        }
    }

    public override void AttackTaskChange(EWCommand.CMD cmd)
    {
        switch (cmd)
        {
            case EWCommand.CMD.STATE_FINISH:
                {
                    // An attack with an end delay that can chain waits _attackEndDelayTime in a
                    // coroutine before going on, and _isInAttackEndDelay stops a second counter
                    // from starting. Every other attack ends at once through EndCurrentAttack.
                    AttackBase attackPreviouce = _curAttack;

                    if (attackPreviouce._attackEndDelay && attackPreviouce.AttackCanSwitch && attackPreviouce.ShouldGotoNextHit)
                    {
                        if (!this._isInAttackEndDelay)
                        {
                            StartCoroutine(AttackDelayCounter(attackPreviouce._attackEndDelayTime, attackPreviouce));
                        }
                    }
                    else
                    {
                        EndCurrentAttack();
                    }

                    break;
                }
            case EWCommand.CMD.STATE_ENTER:
                if (_owner.IsPlayer)
                {
                    _owner.SwitchWeaponTo(EnumEquipSlot.MAX, this._defaultWeaponType, 1f);
                }
                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);

                AttackBase attackToGo = null;
                this._isInAttackEndDelay = false;

                // An AI with neither a current nor a queued skill falls back to skill 0.
                if (!_owner.IsPlayer && this._agtAttackCount.CurSkillID == -1 && this._agtAttackCount.NextSkillID == -1)
                {
                    this._agtAttackCount.NextSkillID = 0;
                }

                if(_owner._onAttackEnter != null)
                {
                    int skillID = this._agtAttackCount.NextSkillID;
                    if(skillID < 0)
                    {
                        skillID = this._agtAttackCount.CurSkillID;
                    }
                    
                    _owner._onAttackEnter(skillID);
                }


                if (_owner.IsLocalPlayer && this._state._preState.CurrentStateID == STATE.HURT)
                {
                    _agtKey._directionWanted = this._owner.ThisTransform.forward;
                }

                // Remote players replay the skill, level and combo held in _netSkillInfo.
                // Otherwise a new skill starts when the queued id differs from the current one; if
                // it does not, the current skill continues at its combo count, with negative
                // counts clamped to 0.
                if (_owner.IsRemotePlayer)
                {
                    this._agtAttackCount.NextSkillID = this._agtAttackCount.CurSkillID = _netSkillInfo._skillID;
                    attackToGo = this._owner.ACGetAttack(_agtAttackCount.CurSkillID, _netSkillInfo._ailevel, _netSkillInfo._comboID);
                }
                else
                {
                    if ((this._agtAttackCount.NextSkillID != _agtAttackCount.CurSkillID && this._agtAttackCount.NextSkillID != -1) ||
                        (this._agtAttackCount.CurSkillID == -1 && this._agtAttackCount.NextSkillID != -1))
                    {
                        this._agtAttackCount.CurSkillID = this._agtAttackCount.NextSkillID;

                        attackToGo = this._owner.ACGetAttack(_agtAttackCount.CurSkillID, this._aiSkillLevel);
                    }
                    else
                    {
                        int comboID = this._owner.ACGetAttackComboCount(this._agtAttackCount.CurSkillID, this._aiSkillLevel);
                        if (comboID <= 0)
                        {
                            comboID = 0;
                        }
                        attackToGo = this._owner.ACGetAttack(_agtAttackCount.CurSkillID, this._aiSkillLevel, comboID);
                    }
                }

                // Skill id and combo count are read after the choice, so SendAttackCommandToOthers
                // gets the values this attack starts with.
                int curSkill = this._agtAttackCount.CurSkillID;

                int comboID1 = this._owner.ACGetAttackComboCount(curSkill, this._aiSkillLevel);

                // When no attack is found for the skill, both ids are reset to -1 and the boss
                // idles.
                if(attackToGo == null)
                {
                    this._agtAttackCount.NextSkillID = -1;
                    this._agtAttackCount.CurSkillID = this._agtAttackCount.NextSkillID;
                    SetNextState(AIAgent.STATE.IDLE);
                    break;
                }

                attackToGo.InitAgent(this);

                // The skill count used by the _afterSkill conditions in IdleTaskChange rises only
                // on the first hit of a skill with no combo hit value.
                if (attackToGo.IsFirstAttack && this.CurSkill.ComboHitValue <= 0)
                {
                    ++this._skillCount;
                }

                this._state._curState.SetSubAgent(attackToGo);

                this._curAttack = attackToGo;
                // Animation, key, bullet and movement events are routed to the chosen attack for
                // the length of this state; STATE_QUIT unbinds them.
                this.AniEventAniIsOver = new AniEventWithNoParam(this._curAttack.AniIsOver);
                this.EventIsAttackKeyEvent = new ACEventIsAttackKeyEvent(this._curAttack.AttackKeyEvent);
                this.EventDirectionKeyEvent = new ACEventDirectionKeyEvent(this._curAttack.DirectionKeyEvent);
                this.EventIsStopAtPoint = new ACEventIsStopAtPoint(this._curAttack.IsStopAtPoint);
                this.EventOnBulletDead = new ACEventOnBulletDead(this._curAttack.OnBulletDead);
                this.EventOnBulletHit = new ACEventOnBulletHit(this._curAttack.OnBulletHit);

                // The handler is added as a new delegate over the attack's method. STATE_QUIT
                // removes an equal delegate built the same way, which C# delegate equality matches
                // by target and method.
                _owner.agtMove._onMoveUpdate += new MoveAgent.funtion_Vector3(this._curAttack.OnMoveUpdate);
                this._owner.CurWeaponHitType = attackToGo._hitType;
                this._owner.CurWeaponEffectTime = attackToGo._hurtEffectTime;

                this._parryResult = EW_PARRY_EFFECT.NONE;

                if (_owner.IsLocalPlayer && attackToGo._showSkillTipWhenStart && this.CurSkill != null && attackToGo.IsFirstAttack)
                {
                }

                attackToGo.AttackEnter();

                if(attackToGo.IsFirstAttack && _owner._onSkillEnter != null)
                {
                    _owner._onSkillEnter(this.CurSkillID);
                }

                this.SendAttackCommandToOthers(attackToGo, curSkill, comboID1);

                break;
            case EWCommand.CMD.STATE_QUIT:

                // There is nothing to clean up when the state is quit without an attack, for
                // example after entry found none.
                if (this._curAttack == null)
                    return;

                Singleton<AdvanceEffectMgr>.Instance.SetMotionBlurEnabled(false);

                this._isInAttackEndDelay = false;
                bool shouldMakeDebuffHit = true;

                if (_curAttack.IsInDefy)
                {
                    shouldMakeDebuffHit = false;
                }

                if (_owner.agtAnimSpeed != null)
                {
                    _owner.agtAnimSpeed.StopEffect(true);
                }

                int prevSkillID = this.CurSkillID;

                this._owner.ACActiveWeapon(EW_EQUIPMENTS_TYPE.MAX, false);

                if (this._curAttack._pauseCamera)
                {
                    CameraController.Instance.PauseForcus = false;
                }

                // Read before the attack is cleared; it is used near the end to decide whether the
                // skill is over.
                int nextAttackIdx = this._curAttack.NextAttackIdx;

                this.AniEventAniIsOver = new AniEventWithNoParam(AniIsOver);

                // The skill goes into cooldown here only when the attack asks for it.
                if (_curAttack.MakeSkillCD)
                {
                    this.SetSkillINCoolDown(this._agtAttackCount.CurSkillID, false);
                }

                if (_owner.IsLocalPlayer)
                {
                    if (_state._nextState.CurrentStateID != AIAgent.STATE.ATTACK)
                    {
                        this._agtKey.UpdateKeyState(true);
                    }
                    else
                    {
                        if (_agtAttackCount.NextSkillID != _agtAttackCount.CurSkillID && _agtAttackCount.NextSkillID != -1 && _agtAttackCount.CurSkillID != -1)
                        {
                            this._agtKey.UpdateKeyState(true);
                        }
                    }
                }

                this._ignoreTicketOnce = false;
                this.EventIsAttackKeyEvent = null;
                this.EventDirectionKeyEvent = null;
                this.EventIsStopAtPoint = null;
                this.EventOnBulletDead = null;
                this.EventOnBulletHit = null;
                
                _owner.agtMove._onMoveUpdate -= new MoveAgent.funtion_Vector3(this._curAttack.OnMoveUpdate);
                ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_MOVE);

                this._curAttack.AttackQuit();

                // When AttackLevel no longer equals _aiSkillLevel, the current and queued skill
                // are dropped. The boss goes to LEVEL_UP if it has a level-up action that is not
                // allowed at any time, or to IDLE if it has no level-up action.
                if (this._agtAttackCount.AttackLevel != this._aiSkillLevel)
                {
                    this._agtAttackCount.CurSkillID = -1;
                    this._agtAttackCount.NextSkillID = -1;

                    if (this._haveLevelUpAction && !_levelUpAtAnyTime)
                    {
                        SetNextState(AIAgent.STATE.LEVEL_UP);
                    }
                    else if (!this._haveLevelUpAction)
                    {
                        SetNextState(AIAgent.STATE.IDLE);
                    }
                }

                if (_state._nextState.CurrentStateID != AIAgent.STATE.RUN)
                {
                    _owner.ACStop(false);
                    _owner.ACRevertToDefalutMoveParams();
                }

                // When the next state is NONE, RUN, DEFY or PILLAR, a combo-cacheable skill with
                // combo time left keeps its id and advances its combo count; otherwise both ids
                // are cleared.
                if (_state._nextState.CurrentStateID == AIAgent.STATE.NONE ||
                    _state._nextState.CurrentStateID == AIAgent.STATE.RUN ||
                    _state._nextState.CurrentStateID == AIAgent.STATE.DEFY ||
                    _state._nextState.CurrentStateID == AIAgent.STATE.PILLAR)
                {
                    //不同技能或者不同连击数，则clear
                    //如果其他AI，则不要执行这里的逻辑，其他AI是根据CurSkillID和NextSkillID是否相等作为连击判断条件的
                    if (this.CurSkill != null && this.CurSkill.SkillModule._canCacheCombo && this._attackComboLastTime > 0 && (_owner.IsLocalPlayer || !_owner.IsPlayer))
                    {
                        this._agtAttackCount.NextSkillID = -1;
                        this._owner.ACIncreaseAttackCount(_agtAttackCount.CurSkillID, this._aiSkillLevel, this._curAttack);
                    }
                    else
                    {
                        this._agtAttackCount.CurSkillID = -1;
                        this._agtAttackCount.NextSkillID = -1;
                    }
                }

                this._curAttack.NextAttackIdx = -1;
                this._curAttack = null;

                // Being hurt or having armor broken always drops the current and queued skill.
                if (_state._nextState.CurrentStateID == STATE.HURT || _state._nextState.CurrentStateID == STATE.ARMOR1_BROKEN || _state._nextState.CurrentStateID == STATE.ARMOR2_BROKEN)
                {
                    this._agtAttackCount.CurSkillID = -1;
                    this._agtAttackCount.NextSkillID = -1;
                }

                _owner.SetShipForSpeedAndForward(MoveAgent.ROTATE_FLAG.FOLLOW_SPEED);
                this._withinAttackRange = false;

                this._owner.ACClearPositionSync();

                this._owner.CurWeaponHitType = EW_HIT_TYPE.NONE;
                this._owner.CurWeaponEffectTime = 0f;
                this._parryResult = EW_PARRY_EFFECT.NONE;

                if (_state._nextState.CurrentStateID == STATE.ATTACK)
                {
                    _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
                }
                else
                {
                    _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_MOVE_MANUAL);
                }

                // The skill counts as finished when the next state is not ATTACK, when a different
                // skill is queued, or when NextCurSkillComboID is 0 and nextAttackIdx is above
                // 255. Only then are the rage event, the skill-quit callback and the weapon reset
                // run.
                bool endAttackButNotToAttack = false;

                if (_state._nextState.CurrentStateID != STATE.ATTACK)
                {
                    endAttackButNotToAttack = true;
                }
                else if (this._agtAttackCount.CurSkillID != this._agtAttackCount.NextSkillID && this._agtAttackCount.NextSkillID != -1)
                {
                    endAttackButNotToAttack = true;
                }
                else if (_agtAttackCount.CurSkillID != -1 && this._agtAttackCount.NextCurSkillComboID == 0 && nextAttackIdx > 255)
                {
                    endAttackButNotToAttack = true;
                }

                if (endAttackButNotToAttack)
                {
                    _owner.ACStopRotateWeapon();

                    if (this._rageEnabled && shouldMakeDebuffHit)
                    {
                        _agtRage.TryEvent(RageAgent.RageEvent.ATTACK_OVER_WITH_NOHIT, EWWeapon.WEAPON_HIT_TYPE.ALL);
                    }

                    if (_owner._onSkillQuit != null)
                    {
                        _owner._onSkillQuit(prevSkillID);
                        CameraController.Instance.StopCameraZoom(string.Empty);
                    }

                    if (!_owner.IsPlayer)
                    {
                        _owner.ACReturnAllWeaponToDefaultSlot();
                    }
                }

                break;
            case EWCommand.CMD.STATE_UPDATE:
                // While idling on a pillar after the summon, clearing the wave also interrupts an
                // attack in progress. Actions are ceased and the PILLAR state is entered with
                // FALLDOWN already set, which the PILLAR entry then applies.
                if (_curBattlePhase == BATTLEPHASE.PILLAR && _curPillarPhase == PILLARPHASE.CLIMBIDLE && _summonedAfterIdle && _minionSpawnTotalCount != 0 && _minionSpawnedFinishCount == _minionSpawnTotalCount && _minionList.Count <= 0)
                {
                    _owner.ACCeaseAll();
                    SetPillarPhase(PILLARPHASE.FALLDOWN);
                    SetNextState(AIAgent.STATE.PILLAR);
                }
                break;
        }
    }

    public override void PillarTaskChange(EWCommand.CMD cmd)
    {
        switch (cmd)
        {
            case EWCommand.CMD.STATE_ENTER:

                _owner.ACDisplayWarning(false);

                // A phase other than NONE here is replayed, for example CLIMBIDLE after an attack
                // made from the pillar, or FALLDOWN set by AttackTaskChange. From NONE, the first
                // update starts the run.
                if (_curPillarPhase != PILLARPHASE.NONE)
                {
                    OnPillarPhaseEnter(_curPillarPhase);
                }

                break;
            case EWCommand.CMD.STATE_QUIT:
                {
                    // Leaving with the phase at NONE means the climb is over, so the ground skill
                    // map is restored; leaving mid-climb for an attack keeps the pillar map.
                    if(_curPillarPhase == PILLARPHASE.NONE)
                    {
                        ChangeAILevel(_beforeFinalSkillMap);
                        this._agtAttackCount.AttackLevel = this._aiSkillLevel;
                    }
                }
                break;
            case EWCommand.CMD.STATE_UPDATE:
                PillarPhaseUpdate();
                break;
        }
    }

    /// <summary>
    /// Runs on every update of the PILLAR state and moves the phase on by polling.
    /// </summary>
    void PillarPhaseUpdate()
    {
        if(_curPillarPhase == PILLARPHASE.NONE)
        {
            OnPillarPhaseEnter(PILLARPHASE.RUNTO);
            SetPillarPhase(PILLARPHASE.RUNTO);
        }
        else if(_curPillarPhase == PILLARPHASE.RUNTO)
        {
            // Arrival is judged by a remaining nav path distance under 0.1 units.
            if(_owner.agtMove.NavRemainingDistance < 0.1f)
            {
                OnPillarPhaseEnter(PILLARPHASE.CLIMBUP);
                SetPillarPhase(PILLARPHASE.CLIMBUP);
            }
        }
        else if(_curPillarPhase == PILLARPHASE.CLIMBUP)
        {
            // The move-mode switch happens on the first update after CLIMBUP starts, not in
            // OnPillarPhaseEnter; the climb itself ends from OnEventAnimOver.
            if (!_animChanged)
            {
                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
                _animChanged = true;
            }
        }
        else if(_curPillarPhase == PILLARPHASE.CLIMBIDLE)
        {
            // Checked in order, so a timer reaching zero wins over a cleared wave in the same
            // frame. The wave counts as cleared only when a summon asked for at least one minion,
            // all of them spawned, and none are alive.
            if (_climbIdleTimer <= 0)
            {
                OnPillarPhaseEnter(PILLARPHASE.JUMPDOWN);
                SetPillarPhase(PILLARPHASE.JUMPDOWN);
            }
            else if (_minionSpawnTotalCount != 0 && _minionSpawnedFinishCount == _minionSpawnTotalCount && _minionList.Count <= 0)
            {
                OnPillarPhaseEnter(PILLARPHASE.FALLDOWN);
                SetPillarPhase(PILLARPHASE.FALLDOWN);
            }
            else if (!_summonedAfterIdle)
            {
                GoToAttackForce(_summonPillarSkill, 0);
                _summonedAfterIdle = true;
            }
            else if (_withinAttackRange)
            {
                STATE stateToGo = STATE.MAX;
                stateToGo = _agtBrain.GetNextStateByRun(_withinAttackRange);
                if(stateToGo != STATE.NONE)
                {
                    SetNextState(stateToGo);
                }
            }
        }
        else if(_curPillarPhase == PILLARPHASE.JUMPDOWN)
        {

        }
        else if(_curPillarPhase == PILLARPHASE.FALLDOWN)
        {

        }
    }

    /// <summary>
    /// Applies the entry effects of a phase. Transitions call this before SetPillarPhase, so
    /// _curPillarPhase still holds the phase being left, except when PillarTaskChange replays the
    /// current phase.
    /// </summary>
    void OnPillarPhaseEnter(PILLARPHASE phase)
    {
        // On the pillar the boss loses invincibility but has its collider off, and it switches to
        // the pillar skill map.
        if(phase == PILLARPHASE.CLIMBIDLE)
        {
            ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.INVINCIBLE);
            ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_RIGIDBODY2);
            _owner.ACEnableCollider(false);

            _owner.ACPlayAnimation(_climbIdleAnimHash);

            // A fresh arrival from CLIMBUP resets the timer and summon flag and moves the camera.
            // A replay after an attack only calls Run on the attack counter.
            if(_curPillarPhase != PILLARPHASE.CLIMBIDLE)
            {
                _climbIdleTimer = _curPillarPhaseConfig._pillarDuration;
                _summonedAfterIdle = false;
                // Keeps the length of the camera's x/z translation but points it along the
                // direction from the boss to its spawn location. A translation of (3, 4) has
                // length 5, and a direction of (1, 0) gives (5, 0).
                float curCamDist = Vector2.Distance(Vector2.zero, new Vector2(_camPillar._translation.x, _camPillar._translation.z));
                Vector3 centerToLeftDir = _owner.spawnLocation - _owner.ThisTransform.position;
                centerToLeftDir.y = 0;
                centerToLeftDir.Normalize();
                Vector2 curCamPos = new Vector2(centerToLeftDir.x, centerToLeftDir.z) * curCamDist;
                _camPillar._translation.x = curCamPos.x;
                _camPillar._translation.z = curCamPos.y;
                ManagerEventDispatcher.SendCommonMsg("CAM_MEDUSA", _camPillar, _owner.ThisTransform, _localPlayer.ThisTransform);
            }
            else
            {
                _agtAttackCount.Run();
            }

            // With AniEventAniIsOver cleared, the end of the idle animation does not call
            // OnEventAnimOver.
            this.AniEventAniIsOver = null;

            _owner.agtAnim.LoopCountEnabled = false;

            ChangeAILevel(_pillarSkillMap);
            this._agtAttackCount.AttackLevel = this._aiSkillLevel;
        }
        else if(phase == PILLARPHASE.CLIMBUP)
        {
            // Undoes the double speed set for RUNTO.
            _owner.MoveSpeedFactor0 = 1f;

            _owner.ThisTransform.position = _curPillarClimbPos;

            // The boss is placed exactly at the climb point and turned to face along the line from
            // the pillar centre out to that point.
            Vector3 toPillardir = _curPillarClimbPos - _curPillarObj.transform.position;
            toPillardir = toPillardir.normalized;
            _owner.ThisTransform.forward = toPillardir;
            _owner.ACSTopRotate();

            _animChanged = false;

            _owner.ACPlayAnimation(_climbUpAnimHash);
            _owner.agtMove.NavEnabled = false;

            // The end of the climb animation calls OnEventAnimOver, which enters CLIMBIDLE; loop
            // counting is switched on a frame later.
            AniEventAniIsOver = OnEventAnimOver;
            SetNextAnimLoopEnabled(true);
        }
        else if(phase == PILLARPHASE.RUNTO)
        {
            // During the run the boss is invincible and moved manually at double speed.
            _owner.ACSetWalkLayer(-1);

            SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.INVINCIBLE);
            SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_RIGIDBODY2);

            _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_MOVE_MANUAL);

            _owner.ACPlayAnimation(_runLoopAnimHash);

            // Picks the pillar farthest from the boss; on equal distance the first one found is
            // kept.
            float maxDistToCenter = 0;
            for(int i = 0; i < _pillarList.Length; ++i)
            {
                GameObject pillar = _pillarList[i];
                float curDistToCenter = Vector3.Distance(_owner.ThisTransform.position, pillar.transform.position);
                if(curDistToCenter > maxDistToCenter)
                {
                    _curPillarObj = pillar;
                    maxDistToCenter = curDistToCenter;
                }
            }

            // The climb point lies 8 units from the pillar centre on the boss's side. With the
            // boss at (0,0,0) and the pillar at (20,0,0), the direction is (-1,0,0) and the point
            // is (12,0,0).
            Vector3 toPillardir = _owner.ThisTransform.position - _curPillarObj.transform.position;
            toPillardir = toPillardir.normalized;
            _curPillarClimbPos = _curPillarObj.transform.position + toPillardir * 8;
            _owner.MoveSpeedFactor0 = 2f;
            MoveTo(ref _curPillarClimbPos);
        }
        else if(phase == PILLARPHASE.JUMPDOWN)
        {
            // Zeroing the spawn counts stops the cleared-wave checks in PillarPhaseUpdate and
            // AttackTaskChange from firing again until the next summon.
            _minionSpawnTotalCount = 0;
            _minionSpawnedFinishCount = 0;

            SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.INVINCIBLE);
            SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_RIGIDBODY2);
            _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
            _owner.ACPlayAnimation(_climbDownAnimHash);

            AniEventAniIsOver = OnEventAnimOver;
            SetNextAnimLoopEnabled(true);
            ManagerEventDispatcher.SendCommonMsg("CAM_MEDUSA", _camGround, _owner.ThisTransform, _localPlayer.ThisTransform);
        }
        else if(phase == PILLARPHASE.FALLDOWN)
        {
            // Same reset as JUMPDOWN, but with the fall animation; its end leads to ARMOR1_BROKEN
            // instead of IDLE.
            _minionSpawnTotalCount = 0;
            _minionSpawnedFinishCount = 0;

            SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.INVINCIBLE);
            SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_RIGIDBODY2);
            _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
            _owner.ACPlayAnimation(_fallDownAnimHash);

            AniEventAniIsOver = OnEventAnimOver;
            SetNextAnimLoopEnabled(true);
            ManagerEventDispatcher.SendCommonMsg("CAM_MEDUSA", _camGround, _owner.ThisTransform, _localPlayer.ThisTransform);
        }
    }

    void OnEventAnimOver()
    {
        // The end of the climb animation enters CLIMBIDLE; the end of a jump or fall leaves the
        // pillar.
        if(_curPillarPhase == PILLARPHASE.CLIMBUP)
        {
            OnPillarPhaseEnter(PILLARPHASE.CLIMBIDLE);
            SetPillarPhase(PILLARPHASE.CLIMBIDLE);
        }
        else if(_curPillarPhase == PILLARPHASE.JUMPDOWN || _curPillarPhase == PILLARPHASE.FALLDOWN)
        {
            // Restores the walk layer, collision, navigation and vulnerability that RUNTO and
            // CLIMBIDLE changed.
            _owner.ACSetWalkLayer(1);
            ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.INVINCIBLE);
            ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_RIGIDBODY2);
            _owner.ACEnableCollider(true);

            AniEventAniIsOver = null;

            _owner.agtAnim.LoopCountEnabled = false;

            _owner.agtMove.NavEnabled = true;

            // Drops any queued skill so the next attack starts fresh.
            _agtAttackCount.NextSkillID = -1;

            // Next state: PILLAR again when _alwaysPillar is set, armor break for the config's
            // _weakDuration after a fall, or IDLE after a jump. The config read here is still the
            // one for the climb just finished, because the index only advances below.
            if (_alwaysPillar)
            {
                SetNextState(AIAgent.STATE.PILLAR);
            }
            else if (_curPillarPhase == PILLARPHASE.FALLDOWN)
            {
                _timeCounterSuperArmor1Break = _curPillarPhaseConfig._weakDuration;
                SetNextState(AIAgent.STATE.ARMOR1_BROKEN);
            }
            else if (_curPillarPhase == PILLARPHASE.JUMPDOWN)
            {
                SetNextState(AIAgent.STATE.IDLE);
            }

            SetPillarPhase(PILLARPHASE.NONE);

            // Sets the next HP floor. With 3 configs and max HP 10000, leaving index 2 makes it 3,
            // so the floor becomes _enterFinalPhaseHPPerc times 10000 (3000 for 0.3), and the next
            // CurHPPercMinReached enters the final phase.
            _curPillarPhaseIndex++;
            if (_alwaysPillar && _curPillarPhaseIndex >= _pillarPhaseConfigs.Length)
            {
                _curPillarPhaseIndex = 0;
            }
            if (_curPillarPhaseIndex < _pillarPhaseConfigs.Length)
            {
                _curHPMin = Mathf.RoundToInt(_curPillarPhaseConfig._HPPercToClimb * this._owner._attrHP.CurMaxValue);
            }
            else
            {
                _curHPMin = Mathf.RoundToInt(_enterFinalPhaseHPPerc * this._owner._attrHP.CurMaxValue);
            }
        }
    }

    public override void CurHPPercMinReached()
    {
        // Advances the fight after the base handling, using the battle phase and the config
        // indices.
        base.CurHPPercMinReached();

        if (_curBattlePhase == BATTLEPHASE.PILLAR)
        {
            // While climbs remain, the boss goes to PILLAR (only if pillars exist), becomes
            // invincible straight away and cancels any running armor-break counter.
            if (_curPillarPhaseIndex < _pillarPhaseConfigs.Length)
            {
                if (_pillarList != null && _pillarList.Length > 0)
                {
                    SetNextState(AIAgent.STATE.PILLAR);
                }
                SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.INVINCIBLE);
                SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_RIGIDBODY2);
                if(_timeCounterSuperArmor1Break > 0)
                {
                    _timeCounterSuperArmor1Break = 0;
                }
            }
            else
            {
                // Once every climb is used, the boss switches to the final skill map and the first
                // band. With _HPPercMin 0.4 and _HPPercMax 0.6 of 10000, the floor is 4000 and the
                // ceiling 6000.
                SetBattlePhase(BATTLEPHASE.FINAL);
                ChangeAILevel(_finalSkillMap);
                this._agtAttackCount.AttackLevel = this._aiSkillLevel;
                if (_timeCounterSuperArmor1Break > 0)
                {
                    _timeCounterSuperArmor1Break = 0;
                }

                _curFinalPhaseIndex = 0;
                _curHPMin = Mathf.RoundToInt(_curFinalPhaseConfig._HPPercMin * _owner._attrHP.CurMaxValue);
                _curHPMax = Mathf.RoundToInt(_curFinalPhaseConfig._HPPercMax * _owner._attrHP.CurMaxValue);
            }
        }
        else
        {
            // In the final phase the boss moves to the next band; after the last band, the floor
            // and ceiling stay as they were.
            _curFinalPhaseIndex++;
            if(_curFinalPhaseIndex < _finalPhaseConfigs.Length)
            {
                _curHPMin = Mathf.RoundToInt(_curFinalPhaseConfig._HPPercMin * _owner._attrHP.CurMaxValue);
                _curHPMax = Mathf.RoundToInt(_curFinalPhaseConfig._HPPercMax * this._owner._attrHP.CurMaxValue);
            }
        }
    }

    public override void HpIsChanged(int prevHP, int curHP)
    {
        base.HpIsChanged(prevHP, curHP);

        // During the pillar phase the absorbed-damage value is zeroed on every HP change.
        if(_curBattlePhase == BATTLEPHASE.PILLAR)
        {
            _damageAbsorbCurrent = 0;
        }
    }

    protected override void EndCurrentAttack()
    {
        // Picks the state after an attack, with PILLAR in place of IDLE while a pillar phase is
        // active.
        this._isInAttackEndDelay = false;

        AttackBase attackPreviouce = _curAttack;

        // After a skill's final hit, an AI goes to DEFY when the skill has it, else back to the
        // pillar or to idle; the pillar phase is left unchanged.
        if (!_owner.IsPlayer && attackPreviouce.IsFinalAttack)
        {
            if (this.CurSkill != null && this.CurSkill.WithDefy)
            {
                SetNextState(AIAgent.STATE.DEFY);
            }
            else if (_curPillarPhase != PILLARPHASE.NONE)
            {
                SetNextState(AIAgent.STATE.PILLAR);
            }
            else
            {
                SetNextState(AIAgent.STATE.IDLE);
            }

            return;
        }
        else if (!_owner.IsRemotePlayer && attackPreviouce._ignoreInputWhenEnd == false &&
            ((attackPreviouce != null && attackPreviouce.ShouldGotoNextHit && attackPreviouce.AttackCanSwitch && _owner.ACIncreaseAttackCount(_agtAttackCount.CurSkillID, this._aiSkillLevel, attackPreviouce) >= 0) ||
            (_agtAttackCount.CurSkillID != _agtAttackCount.NextSkillID && _agtAttackCount.NextSkillID != -1)))
        {
            // Continues with ATTACK when the attack can chain and the combo count advances, or
            // when a different skill is queued.
            SetNextState(AIAgent.STATE.ATTACK);
        }
        else if (_owner.IsLocalPlayer && attackPreviouce._ignoreInputWhenEnd == false && _agtKey.GetNextAttackID() != -1 && _agtKey.GetNextAttackID() != this._agtAttackCount.CurSkillID)
        {
            this._agtAttackCount.NextSkillID = _agtKey.GetNextAttackID();
            SetNextState(AIAgent.STATE.ATTACK);
        }
        else if (_agtKey.keyIsPress(EW_KEY_BIND.DIRECTION))
        {
            _owner.ACRevertToDefalutMoveParams();
            SetNextState(STATE.RUN);
            MoveByDirection(_agtKey._directionWanted, this._owner._attrMoveSpeed.DefaultCurValue, 9999);
        }
        else
        {
            // In the default ending, the phase is forced to CLIMBIDLE before returning, so the
            // PILLAR entry replays the idle without resetting the timer or the summon.
            if(_curPillarPhase != PILLARPHASE.NONE)
            {
                SetPillarPhase(PILLARPHASE.CLIMBIDLE);
                SetNextState(AIAgent.STATE.PILLAR);
            }
            else
            {
                SetNextState(AIAgent.STATE.IDLE);
            }
        }
    }

    public override void SummonAC(string summonGroupID)
    {
        // Summons minions for the current battle phase; an empty group id falls back to the phase
        // config's _summonGroupID.
        if (_owner.ACSummonConfig != null)
        {
            SummonInfoGroup infoGroup = null;
            if (_curBattlePhase == BATTLEPHASE.PILLAR)
            {
                if(string.IsNullOrEmpty(summonGroupID))
                {
                    summonGroupID = _curPillarPhaseConfig._summonGroupID;
                }
                
                infoGroup = _owner.ACSummonConfig.GetInfoGroup(summonGroupID);
            }
            else if (_curBattlePhase == BATTLEPHASE.FINAL)
            {
                if (string.IsNullOrEmpty(summonGroupID))
                {
                    summonGroupID = _curFinalPhaseConfig._summonGroupID;
                }

                infoGroup = _owner.ACSummonConfig.GetInfoGroup(summonGroupID);
            }

            if (infoGroup != null)
            {
                // Only free slots up to _minionCountMax are filled. With a max of 6 and 2 alive,
                // entries of 3 and 3 spawn 3, then min(3, 4-3) = 1, for a total of 4, and the loop
                // stops. With no free slots the total stays 0, so the cleared-wave checks cannot
                // fire for this summon.
                int deltaCount = _minionCountMax - _minionList.Count;

                // Both counts restart with each summon, so the cleared-wave checks compare against
                // this summon only.
                _minionSpawnTotalCount = 0;
                _minionSpawnedFinishCount = 0;

                for (int i = 0; i < infoGroup._infoList.Length; ++i)
                {
                    SummonInfo info = infoGroup._infoList[i];
                    SummonACInfo acInfo = _owner.ACSummonConfig.GetACInfo(info._acInfoID);
                    int spawnCount = Mathf.Min(info._count, deltaCount - _minionSpawnTotalCount);
                    if (spawnCount > 0)
                    {
                        ManagerEventDispatcher.SendCommonMsg("AC_SUMMON", _owner, acInfo, info, spawnCount);
                        _minionSpawnTotalCount += spawnCount;
                    }

                    if (_minionSpawnTotalCount >= deltaCount)
                    {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Orders minions by distance to the local player, nearest first.
    /// </summary>
    int SortMinionByDistToPlayer(ActionController a, ActionController b)
    {
        float distA = Vector3.Distance(a.ThisTransform.position, _localPlayer.ThisTransform.position);
        float distB = Vector3.Distance(b.ThisTransform.position, _localPlayer.ThisTransform.position);

        return distA.CompareTo(distB);
    }

    public override void AnimEventStoneBoom()
    {
        // Sorting reorders _minionList itself, so the first entries are the minions nearest the
        // local player.
        _minionList.Sort(SortMinionByDistToPlayer);

        // The count comes from the final-phase config and is capped by how many minions are alive.
        // With 5 alive and a roll of 3, the 3 nearest are set off, and any already marked
        // DieStoneBoom are skipped.
        int minionToBoom = _curFinalPhaseConfig.GetRandomSkillMinionCount();

        minionToBoom = Mathf.Min(minionToBoom, _minionList.Count);

        if (minionToBoom > 0)
        {
            for (int i = 0; i < minionToBoom; ++i)
            {
                ActionController minion = _minionList[i];
                if(!minion.agtAI.DieStoneBoom)
                {
                    minion.agtAI.DeadStoneBoom();
                }
            }
        }
    }
}

/*
 * Makes its owner self-destruct. Once HP falls to _damageValueToBoom, it either forces a
 * configured boom skill and sends the owner to death when that skill quits, or, without the skill,
 * kills the owner after _minTimeBeforeBoom via the STATE coroutine. OnInit wires the HP event, the
 * skill-quit callback and the coroutine, and OnDestroy removes the event and the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 被动自爆技能类
/// </summary>
public class PassiveBoom : PassiveSkillBase
{
    /// <summary>
    /// 血量低于多少后触发自杀技能进程
    /// </summary>
    public float _damageValueToBoom = 0.5f;

    /// <summary>
    /// 自杀技能进程最低计时
    /// </summary>
    public float _minTimeBeforeBoom = 2f;

    /// <summary>
    /// 自杀技能进程最大计时
    /// </summary>
    public float _maxTimeBeforeBoom = 5f;

    /// <summary>
    /// 如果当前实体HP为零则可以触发死亡自爆
    /// </summary>
    public bool _enableDeadBoom;

    /// <summary>
    /// 是否开启自杀技能模式
    /// </summary>
    public bool _enableBoomSkill;

    /// <summary>
    /// boom所使用的技能
    /// </summary>
    public string _skillForBoom;

    #region 内部变量

    /// <summary>
    /// 是否处于自爆进程中
    /// </summary>
    protected bool _boomInProcess;

    /// <summary>
    /// 自杀技能计时
    /// </summary>
    protected float _boomTimeCount;

    /// <summary>
    /// 是否在State中
    /// </summary>
    protected bool _inState;

    /// <summary>
    /// 是否允许自爆
    /// </summary>
    protected bool _canBoom;

    #endregion

    protected bool Canboom
    {
        get { return _canBoom; }
    }

    protected override void OnInit()
    {
        // The HP event is global, so OnACHPChanged filters it down to this owner.
        ManagerEventDispatcher.RegUI(MSGTYPE_UI.AC_HP_CHANGE, OnACHPChanged);

        _inState = false;

        // 如果开启自杀技能模式，将技能设置为自杀技能
        if (_enableBoomSkill)
        {
            // Marks the configured skill so that OnSkillQuit can recognise it when it ends.
            _ownerConfig.ACOwner.agtAttack.GetSkillConfig(_skillForBoom).IsBoomSkill = true;
        }

        // 注册技能结束事件
        _ownerConfig.ACOwner._onSkillQuit += OnSkillQuit;

        // 允许死亡自爆
        if (_enableDeadBoom)
        {
            _ownerConfig.ACOwner.agtAI.DeadBoomEnabled = true;
        }

        // 如果检测比率接近1，则直接进入自爆流程
        if (_damageValueToBoom >= 0.99f)
        {
            // A threshold of 0.99 or above starts the countdown immediately, without waiting for
            // damage.
            _boomInProcess = true;
        }

        // The coroutine advances the boom countdown each frame and ends once the minimum time has
        // passed.
        StartCoroutine(STATE());
    }

    /// <summary>
    /// 注销OnInit注册的事件
    /// </summary>
    void OnDestroy()
    {
        ManagerEventDispatcher.UnRegUI(MSGTYPE_UI.AC_HP_CHANGE, OnACHPChanged);
        if (_ownerConfig != null)
        {
            _ownerConfig.ACOwner._onSkillQuit -= OnSkillQuit;
        }
    }

    /// <summary>
    /// ac hp改变的事件
    /// </summary>
    void OnACHPChanged(ActionController ac, params float[] args)
    {
        float ownerHPOld = args[0];
        float ownerHPCur = args[1];

        if (ac == _ownerConfig.ACOwner)
        {
            // The trigger check in HpIsChanged uses the owner's current HPPerc, not this change
            // ratio.
            float ownerChangePerc = Mathf.Abs(ownerHPCur - ownerHPOld) / ac._attrHP.CurMaxValue;
            HpIsChanged(ownerChangePerc);
        }
    }

    /// <summary>
    /// 检查HP状态,并进行自杀技能
    /// </summary>
    public void HpIsChanged(float hpPercents)
    {
        // 开启自杀技能模式
        if (_enableBoomSkill)
        {
            float curPerc = _ownerConfig.ACOwner.HPPerc;

            // Starts the process once, when the owner is enabled and alive and its HP percentage
            // is at or below the threshold. For example, with a threshold of 0.5, 40 of 100 HP
            // (0.4) triggers it.
            if (_ownerConfig._enabled && !_boomInProcess && _ownerConfig.ACOwner.IsAlive && curPerc <= _damageValueToBoom)
            {
                _boomInProcess = true;

                // 直接进入
                if (_enableBoomSkill && _ownerConfig.ACOwner.agtAI.GoToAttackForce(_skillForBoom))
                {
                    // Locks the AI state only when the forced attack started, so the boom skill is
                    // not interrupted.
                    _ownerConfig.ACOwner.agtAI.AIStateAgent.IsLocked = true;
                }
            }
        }
    }

    /// <summary>
    /// 技能结束时触发
    /// </summary>
    public void OnSkillQuit(int skillID)
    {
        // Ending the boom skill, however it ends, forces the owner into the dead state.
        if (_ownerConfig.ACOwner.agtAI.agtAttackCount.GetSkill(skillID).IsBoomSkill)
        {
            _ownerConfig.ACOwner.agtAI.SetNextState(AIAgent.STATE.DEAD, true);
        }
    }

    #region *** 怪物状态 ***

    IEnumerator STATE()
    {

        _inState = true;


        while (_inState)
        {
            if (_boomInProcess)
            {
                // For example, with _minTimeBeforeBoom at 2, the branch below fires on the first
                // frame after 2 seconds of countdown.
                _boomTimeCount += Time.deltaTime;

                // 超时直接boom
                if (_boomTimeCount > _minTimeBeforeBoom && !_canBoom)
                {
                    _canBoom = true;

                    // 如果不打算执行自杀技能，超时直接boom
                    if (!_enableBoomSkill)
                    {
                        // Without a boom skill the timeout itself kills the owner, with the death
                        // explosion enabled. With a skill, only _canBoom is set and death waits
                        // for OnSkillQuit.
                        _ownerConfig.ACOwner.agtAI.DeadBoomEnabled = true;
                        _ownerConfig.ACOwner.agtAI.SetNextState(AIAgent.STATE.DEAD, true);
                    }

                    // The loop runs only until the timeout and does not restart afterwards.
                    _inState = false;
                }
            }

            yield return null;
        }
    }

    #endregion
}

/*
 * Resolves how an ordinary enemy reacts to each incoming hit. HandleHitSpec first requires the
 * base check to pass, then runs a fixed pipeline over the shared AttackResultInfo: rage, parry
 * reduction, attacker passive bonuses, super armor, damage over time and petrification. Super
 * armor decides whether HandleHitType runs, and that method reduces the raw hit type to the
 * reaction that is actually queued in NextHitType. HandleHitState turns the result into an AI
 * state change, and HandleHitFX places a hit effect. Petrification keeps state across hits: hits
 * lower the owner's speed factors, and UpdatePetrify restores them afterwards.
 */
using UnityEngine;

/// <summary>
/// 普通蠢怪受击Agent
/// </summary>
public class HurtAgentNormal : EWHurtAgent
{
    /// <summary>
    /// 石化状态设置
    /// </summary>
    public PetrifyStatConfig _petrifyConfig;

    /// <summary>
    /// 本体是否正在被石化
    /// </summary>
    protected bool _beingPetrified = false;

    /// <summary>
    /// 石化前的速度参数
    /// </summary>
    protected float _orgMoveSpeedFactor = 0;

    /// <summary>
    /// 石化前的动画速度参数
    /// </summary>
    protected float _orgAnimPlaySpeedFactor = 0;

    /// <summary>
    /// 石化前的动画移动速度参数
    /// </summary>
    protected float _orgAnimMoveSpeedFactor = 0;

    /// <summary>
    /// 挨石化攻击后暂时停顿恢复的时间
    /// </summary>
    protected float _petrifyRecoverPauseTimer = 0;

    /// <summary>
    /// Typed view of the shared _ownerAI; the getter yields null when the owner AI is not an
    /// AINormalWarrior, and HandleHitType dereferences it without a check.
    /// </summary>
    protected AINormalWarrior _ownerAINormal
    {
        get { return _ownerAI as AINormalWarrior; }
        set { _ownerAI = value; }
    }

    /// <summary>
    /// Clears the petrify bookkeeping along with the base state, so a reused agent starts with no
    /// pending recovery.
    /// </summary>
    public override void ResetAgent()
    {
        base.ResetAgent();

        _beingPetrified = false;
        _orgMoveSpeedFactor = 0;
        _orgAnimPlaySpeedFactor = 0;
        _orgAnimMoveSpeedFactor = 0;
        _petrifyRecoverPauseTimer = 0;
    }

    /// <summary>
    /// Advances by Time.deltaTime on each call, so it belongs in a per-frame update. While the
    /// owner is still fully petrified (current hit type PETRIFY), nothing recovers.
    /// </summary>
    public void UpdatePetrify()
    {
        if (_beingPetrified && _curHitType != EW_HIT_TYPE.PETRIFY)
        {
            // Each new petrify hit resets this pause to _recoverPause, so a steady stream of hits
            // keeps recovery from starting.
            if (_petrifyRecoverPauseTimer > 0)
            {
                _petrifyRecoverPauseTimer -= Time.deltaTime;
            }
            else
            {
                // Raises the factors linearly toward the values saved before the first petrify
                // hit. For example, with a factor of 0.2 and a recover speed of 0.5 per second,
                // recovery to 1.0 takes 1.6 seconds. The last step may overshoot the saved value,
                // because it is not clamped.
                if (_ownerAC.MoveSpeedFactor1 < _orgMoveSpeedFactor)
                {
                    _ownerAC.MoveSpeedFactor1 += _petrifyConfig._moveSpeedFactorRecoverSpeed * Time.deltaTime;
                    // Visual progress is the inverse of the move factor, so a factor of 0.2 shows
                    // 0.8 petrified.
                    _ownerAC.agtAvatar.PetrifyProgress(1 - _ownerAC.MoveSpeedFactor1);
                }
                if (_ownerAC.AnimPlaySpeedFactor1 < _orgAnimPlaySpeedFactor)
                {
                    _ownerAC.AnimPlaySpeedFactor1 += _petrifyConfig._animPlaySpeedFactorRecoverSpeed * Time.deltaTime;
                }
                // Recovery ends only when both factors have reached their saved values, and only
                // then is the normal material restored.
                if (_ownerAC.MoveSpeedFactor1 >= _orgMoveSpeedFactor && _ownerAC.AnimPlaySpeedFactor1 >= _orgAnimPlaySpeedFactor)
                {
                    _beingPetrified = false;
                    _ownerAC.agtAvatar.ResetDefaultMaterial();
                }
            }
        }
    }

    /// <summary>
    /// Maps an attack's hit type to the reaction this body will actually play, given its current
    /// reaction (_curHitType, or _nextHitType if one is queued). Returns NONE to mean no new
    /// reaction. A non-NONE result is stored in NextHitType together with effect time and attacker
    /// data. The damage argument is the value after parry, passive and armor adjustments, but
    /// before damage over time is added.
    /// </summary>
    protected override EW_HIT_TYPE HandleHitType(AttackUnit attackUnit, AttackInfo attackInfo, ActionController attackAC, int damage)
    {
        EW_HIT_TYPE hitType = attackInfo._hitType;

        // Folds numbered ranges back onto the base values. Anything above 1999 is lowered by 1998
        // and anything above 999 by 998, so 1003 becomes 5 and 2003 becomes 6.
        if ((int)hitType > 1999) hitType = hitType - 1999 + 1;
        else if ((int)hitType > 999) hitType = hitType - 999 + 1;

        // Bodies that cannot be knocked down take a knock instead.
        if (hitType == EW_HIT_TYPE.DOWN && !_canBeHitDown)
        {
            hitType = EW_HIT_TYPE.KNOCK;
        }

        // A failed parry overrides whatever the attack asked for, and the flag is consumed here so
        // it affects only one hit.
        if (_ownerAINormal.ParryResult == EW_PARRY_EFFECT.FAIL)
        {
            hitType = EW_HIT_TYPE.PARRY_FAIL;
            _ownerAINormal.ParryResult = EW_PARRY_EFFECT.NONE;
        }

        if (hitType == EW_HIT_TYPE.NORMAL)
        {
            hitType = EW_HIT_TYPE.HURT_NORMAL;
        }

        // Starting a juggle needs a hit config, taken either from the bullet or from the
        // attacker's current AttackLevitate. Without one, or when this body cannot be levitated,
        // the hit falls back to a knock.
        if (hitType == EW_HIT_TYPE.LEVITATE)
        {
            ResetHitConfig();

            bool temp = false;

            if (attackUnit.GetObjType() == EW_OBJECT_TYPE.OBJ_BULLET)
            {
                EWBullet bullet = attackUnit as EWBullet;
                if (bullet._hitConfig != null)
                {
                    _curHitConfig = bullet._hitConfig;
                    _curLevitateComboCount = 1;
                    _inflictorAC = attackUnit.GetOwner();
                    temp = true;
                }
            }
            else
            {
                if (attackAC.ACGetCurrentAttack() != null)
                {
                    AttackBase attack = attackAC.ACGetCurrentAttack();
                    if (attack is AttackLevitate)
                    {
                        AttackLevitate attackLevi = attack as AttackLevitate;
                        if (attackLevi._hitConfig != null)
                        {
                            _curHitConfig = attackLevi._hitConfig;
                            _curLevitateComboCount = 1;
                            _inflictorAC = attackAC;
                            temp = true;
                        }
                    }
                }
            }

            if (!_canBeHitLevitate || !temp)
            {
                hitType = EW_HIT_TYPE.KNOCK;
            }
        }
        else if ((int)hitType >= 1 && _curHitType == EW_HIT_TYPE.LEVITATE)
        {
            // Any further hit on an airborne body counts toward the combo. While the juggle has
            // not ended or landed and the count stays within _levitateComboCountMax, the hit keeps
            // the body levitating. Otherwise it produces no new reaction.
            _curLevitateComboCount++;

            if (!_curLevitateEnd && _curLevitateComboCount <= _levitateComboCountMax && !_animLanded)
            {
                hitType = EW_HIT_TYPE.LEVITATE;

                if (attackUnit.GetObjType() == EW_OBJECT_TYPE.OBJ_BULLET)
                {
                    EWBullet bullet = attackUnit as EWBullet;
                    if (bullet._hitConfig != null)
                    {
                        // Only the attenuation correction is updated here; the hit config chosen
                        // when the juggle began stays in use.
                        _curLevitateAttenCorrect = bullet._hitConfig._hitUpAttenCorrect;
                    }
                }
                else
                {
                    if (attackAC.ACGetCurrentAttack() != null)
                    {
                        AttackBase attack = attackAC.ACGetCurrentAttack();
                        _curLevitateAttenCorrect = attack._levitateAttenChange;
                    }
                }

                ManagerEventDispatcher.SendCommonMsg("UIBATTLELEVITATECOMBOCHANGE");

                // Aims the push at a point 3 units in front of the attacker, relative to this
                // body, so that juggled targets gather ahead of the attacker.
                _hitDirection = attackAC.ThisTransform.position + attackAC.ThisTransform.forward * 3 - _ownerAC.ThisTransform.position;
            }
            else
            {
                hitType = EW_HIT_TYPE.NONE;
            }
        }

        // Compares against the queued reaction when there is one, so that several hits within a
        // frame are judged against the strongest one pending.
        EW_HIT_TYPE curHitType = _curHitType;

        if (_nextHitType != EW_HIT_TYPE.NONE)
        {
            curHitType = _nextHitType;
        }

        // A lethal hit on a body that cannot be hit after death becomes a knock (or stays an up
        // hit) only while the body is alive, not dizzy or down, and not a player. Otherwise the
        // lethal hit plays no reaction. A current up reaction skips all later filtering, so every
        // hit type passes through.
        if ((int)hitType > 1 && damage >= _ownerAC.HP && !_canBeHitAfterDeath)
        {
            if (_ownerAC.IsAlive && curHitType != EW_HIT_TYPE.DIZZY && curHitType != EW_HIT_TYPE.DOWN && !_ownerAC.IsPlayer)
            {
                if (hitType != EW_HIT_TYPE.UP)
                {
                    hitType = EW_HIT_TYPE.KNOCK;
                }
            }
            else
            {
                hitType = EW_HIT_TYPE.NONE;
            }
        }
        else if (curHitType == EW_HIT_TYPE.UP)
        {
        }
        else if (hitType == EW_HIT_TYPE.FORCE_FREEZE)
        {
            // A forced freeze never stacks on one that is already running or queued.
            if (curHitType == EW_HIT_TYPE.FORCE_FREEZE || _nextHitType == EW_HIT_TYPE.FORCE_FREEZE)
            {
                hitType = EW_HIT_TYPE.NONE;
            }
        }
        else
        {
            // Discards the new reaction when armour flags forbid it, when it ranks lower in the
            // enum than the current one (except parry attacks, or while being forced back), when
            // it repeats an ongoing dizzy or down, when a knock is interrupted by anything but a
            // knock or up hit, during deep freeze, or when an up hit lands while the AI stands.
            if (hitType == EW_HIT_TYPE.NONE
                || (_ownerAI.HasActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_RIGIDBODY) && hitType == EW_HIT_TYPE.HURT_NORMAL)
                || _ownerAI.HasActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_RIGIDBODY2)
                || (hitType < curHitType && hitType != EW_HIT_TYPE.PARRYATT && curHitType != EW_HIT_TYPE.FORCE_BACK)
                || (hitType == EW_HIT_TYPE.DIZZY && curHitType == EW_HIT_TYPE.DIZZY)
                || (hitType == EW_HIT_TYPE.DOWN && curHitType == EW_HIT_TYPE.DOWN)
                || (hitType != EW_HIT_TYPE.KNOCK && hitType != EW_HIT_TYPE.UP && curHitType == EW_HIT_TYPE.KNOCK)
                || _ownerAI.HasActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_DEEP_FREEZE)
                || (_ownerAI.AIStateAgent.CurrentStateID == AIAgent.STATE.STAND && hitType == EW_HIT_TYPE.UP))
            {
                hitType = EW_HIT_TYPE.NONE;
            }

            // Parry attacks cannot interrupt up, knock or dizzy reactions.
            if (hitType == EW_HIT_TYPE.PARRYATT)
            {
                if (curHitType == EW_HIT_TYPE.UP || curHitType == EW_HIT_TYPE.KNOCK || curHitType == EW_HIT_TYPE.DIZZY)
                {
                    hitType = EW_HIT_TYPE.NONE;
                }
            }
        }

        if (hitType != EW_HIT_TYPE.NONE)
        {
            NextHitType = hitType;

            _attackerType = attackUnit.GetAttackerType();

            _effectTime = attackInfo._effectTime;
            _hitStrength = attackAC.CharacterStrength;
            // A missing or non-positive effect time defaults to 3 seconds.
            if (_effectTime <= 0)
            {
                _effectTime = 3.0f;
            }
        }

        return hitType;
    }

    /// <summary>
    /// Chooses the AI state from the resolved result, in priority order: death, then petrify, then
    /// super armor outcomes, then ordinary hurt. Because the armor-broken branches call
    /// SetNextState inside their conditions, a refused state change falls through to the later
    /// branches.
    /// </summary>
    protected override void HandleHitState(AttackInfo attackInfo, AttackResultInfo resultInfo, EWCommand.CMD cmd)
    {
        if (_ownerAC.ShouldDie)
        {
            _ownerAINormal.GotoDead();
        }
        else if (resultInfo._hitType == EW_HIT_TYPE.PETRIFY)
        {
            _ownerAINormal.SetNextState(AIAgent.STATE.HURT);
        }
        // 如果打到的是金刚实体身上，并且对方道具的最高穿透等级大于等于2
        else if (resultInfo._brokenSALv == -1 && _ownerAI.SuperArmor.ActiveArmor() == 2)
        {
            // 受击开始免疫
            HurtBlend(attackInfo._hitType);
        }
        else if (resultInfo._brokenSALv == 2 && _ownerAI.SetNextState(AIAgent.STATE.ARMOR2_BROKEN))
        {
        }
        else if (resultInfo._brokenSALv == 1 && _ownerAI.CheckSwitchState(AIAgent.STATE.ARMOR1_BROKEN) && _ownerAI.SetNextState(AIAgent.STATE.ARMOR1_BROKEN))
        {
        }
        else if (resultInfo._hitType != EW_HIT_TYPE.NONE)
        {
            _ownerAI.SetNextState(AIAgent.STATE.HURT);
        }
        // 没有受到伤害也要播受伤动画：主要是一些范围性攻击，其实只是给角色一些视觉反馈
        else
        {
            HurtBlend(attackInfo._hitType);
        }
    }

    protected virtual void HandleHitRage(AttackUnit attackUnit)
    {
        if (_ownerAI.RageEnabled)
        {
            if (_ownerAI.CurAttack != null && _ownerAI.CurAttack.IsInDefy)
            {
                _ownerAI.agtRage.TryEvent(RageAgent.RageEvent.BE_HIT, attackUnit.GetAttackerType(), true);
            }
            else
            {
                _ownerAI.agtRage.TryEvent(RageAgent.RageEvent.BE_HIT, attackUnit.GetAttackerType());
            }
        }
    }

    /// <summary>
    /// Each petrifying hit adds _moveSpeedDelta to the move and animation speed factors. A negative
    /// delta slows the body, and the pre-petrify values are captured only on the first hit of a
    /// sequence. Once either factor reaches zero, the hit becomes PETRIFY, overriding any earlier
    /// result. Because this step runs last in HandleHitSpec, nothing after it replaces that result.
    /// </summary>
    protected void HandleHitPetrify(AttackInfo attackInfo, AttackResultInfo resultInfo)
    {
        if (attackInfo._petrify && CurHitType != EW_HIT_TYPE.PETRIFY)
        {
            if (!_beingPetrified)
            {
                _beingPetrified = true;
                _orgMoveSpeedFactor = _ownerAC.MoveSpeedFactor1;
                _orgAnimPlaySpeedFactor = _ownerAC.AnimPlaySpeedFactor1;
                _orgAnimMoveSpeedFactor = _ownerAC.AnimMoveSpeedFactor1;
                _ownerAC.agtAvatar.MatFXPetrify();
            }

            _petrifyRecoverPauseTimer = _petrifyConfig._recoverPause;

            // For example, a factor of 1.0 with a delta of -0.4 becomes 0.6 and then 0.2. A third
            // such hit drops it to -0.2, which triggers full petrification.
            _ownerAC.MoveSpeedFactor1 += attackInfo._moveSpeedDelta;
            _ownerAC.agtAvatar.PetrifyProgress(1 - _ownerAC.MoveSpeedFactor1);
            _ownerAC.AnimPlaySpeedFactor1 += attackInfo._moveSpeedDelta;

            if (_ownerAC.MoveSpeedFactor1 <= 0 || _ownerAC.AnimPlaySpeedFactor1 <= 0)
            {
                resultInfo._hitType = EW_HIT_TYPE.PETRIFY;
                NextHitType = resultInfo._hitType;
                EffectTime = attackInfo._effectTime;
                _beingPetrified = false;
            }
        }
    }

    /// <summary>
    /// Reduces damage only while the owner is in a successful parry, and a positive hit never drops
    /// below 1. For example, 10 damage with a 0.95 reduction truncates to 0, and Mathf.Max raises
    /// it to 1.
    /// </summary>
    protected virtual void HandleHitParry(AttackResultInfo resultInfo)
    {
        if (_ownerAINormal.ParryResult == EW_PARRY_EFFECT.PARRY)
        {
            if (resultInfo._finalDamage > 0)
            {
                resultInfo._finalDamage = Mathf.Max(1, (int)(resultInfo._finalDamage * (1 - _ownerAI._parryDmgReducePerc)));
            }
        }
    }

    /// <summary>
    /// Applies the attacker's two passive damage bonuses in sequence, so both can multiply the same
    /// hit.
    /// </summary>
    protected void HandleHitPassiveSkill(ActionController attackAC, AttackResultInfo resultInfo)
    {
        // 攻击者是否装备特殊被动技（目标血量低时增伤）
        EWPassiveSkillConfig skillConfig = attackAC.ACGetPsvSkillConfig(PASSIVE_SKILL_TYPE.ATTACKUP_WHENTARGETHPLESS);
        if (skillConfig != null && skillConfig.CurSkillLevelData != null && skillConfig.Valid && _ownerAC.HPPerc < skillConfig.CurSkillLevelData._para1Value)
        {
            skillConfig.Activate();
            // Fires when the target's HP percentage is below para1. For example, 100 damage with
            // para2 at 0.3 rounds to 130.
            resultInfo._finalDamage = Mathf.RoundToInt(resultInfo._finalDamage * (1 + skillConfig.CurSkillLevelData._para2Value));
        }

        /// 攻击者是否装备特殊被动技
        skillConfig = attackAC.ACGetPsvSkillConfig(PASSIVE_SKILL_TYPE.ATTACKUP_COMBO_RAGE);
        if (skillConfig != null && skillConfig.CurSkillLevelData != null && skillConfig.Valid && attackAC.agtAI.CurTotalDamageBuff > 0)
        {
            skillConfig.Activate();
            // Scales by the attacker AI's accumulated damage buff. For example, a buff of 0.5
            // turns 130 into 195.
            resultInfo._finalDamage = Mathf.RoundToInt(resultInfo._finalDamage * (1 + attackAC.agtAI.CurTotalDamageBuff));
        }
    }

    /// <summary>
    /// Lets super armor absorb or adjust damage through the ref parameter and report a level.
    /// Hit-type resolution runs only for level 0 with a real hit type, or for level 1 or 2 when the
    /// owner has no matching broken state; otherwise the hit plays no reaction.
    /// </summary>
    protected virtual void HandleHitSuperArmor(AttackUnit attackUnit, AttackInfo attackInfo, ActionController attackAC, AttackResultInfo resultInfo, EWCommand.CMD cmd)
    {
        resultInfo._hitType = attackInfo._hitType;

        // 如果属于完全免疫,则强制免疫所有伤害
        resultInfo._brokenSALv = _ownerAI.SuperArmor.TryToHit(resultInfo._hitType, ref resultInfo._finalDamage, attackInfo._superArmorDestroyScale);
        if ((resultInfo._brokenSALv == 0 && resultInfo._hitType != EW_HIT_TYPE.NONE)
            || (resultInfo._brokenSALv == 1 && !_ownerAI.HasState(AIAgent.STATE.ARMOR1_BROKEN))
            || (resultInfo._brokenSALv == 2 && !_ownerAI.HasState(AIAgent.STATE.ARMOR2_BROKEN)))
        {
            resultInfo._hitType = HandleHitType(attackUnit, attackInfo, attackAC, resultInfo._finalDamage);
        }
        else
        {
            resultInfo._hitType = EW_HIT_TYPE.NONE;
        }
    }

    /// <summary>
    /// Damage-over-time effects from the attack add their immediate damage after the hit type has
    /// been resolved, so this extra damage is not part of the lethal-hit check in HandleHitType.
    /// </summary>
    protected virtual void HandleHitDOT(AttackUnit attackUnit, AttackResultInfo resultInfo)
    {
        int eotDamage = _ownerAI.agtEOT.AddEot(attackUnit.GetEots());
        resultInfo._finalDamage += eotDamage;
    }

    /// <summary>
    /// The order matters: parry and passive skills adjust damage before super armor reads it, and
    /// petrify may override the hit type chosen by super armor.
    /// </summary>
    protected override bool HandleHitSpec(AttackUnit attackUnit, AttackInfo attackInfo, ActionController attackAC, AttackBase attack, AttackResultInfo resultInfo, EWCommand.CMD cmd)
    {
        if (!base.HandleHitSpec(attackUnit, attackInfo, attackAC, attack, resultInfo, cmd))
        {
            return false;
        }

        HandleHitRage(attackUnit);
        HandleHitParry(resultInfo);
        HandleHitPassiveSkill(attackAC, resultInfo);
        HandleHitSuperArmor(attackUnit, attackInfo, attackAC, resultInfo, cmd);
        HandleHitDOT(attackUnit, resultInfo);
        HandleHitPetrify(attackInfo, resultInfo);

        return true;
    }

    /// <summary>
    /// Skips the effect when level 2 armor is active and absorbs more than 99 percent.
    /// </summary>
    protected override void HandleHitFX(AttackInfo attackInfo, EW_BODY_PART hitBodyPart, Vector3 hitPos)
    {
        ELEMENT_TYPE elemType = attackInfo._elemType;

        if (_ownerAC.SuperArmor.ActiveArmor() != 2 || _ownerAC.SuperArmor.DamageAbsorb(2) <= 0.99f)
        {
            Transform bloodFXTran = _ownerAC.ACGetTransformByName(EnumEquipSlot.belt);
            Vector3 bloodPos = Vector3.zero;
            if (bloodFXTran != null)
            {
                bloodPos = bloodFXTran.position;
            }

            // The position falls back from belt to hand and then to the explicit hit point, so a
            // non-zero hitPos always wins.
            if (hitBodyPart == EW_BODY_PART.leftHand)
            {
                bloodPos = _ownerAC.ACGetTransformByName(EnumEquipSlot.hand_left).position;
            }
            else if (hitBodyPart == EW_BODY_PART.rightHand)
            {
                bloodPos = _ownerAC.ACGetTransformByName(EnumEquipSlot.hand_right).position;
            }
            if (hitPos != Vector3.zero)
            {
                bloodPos = hitPos;
            }

            // The element type is reused directly as the effect ID. ID zero plays only when this
            // body has blood effects enabled.
            EW_EFFECT_QUICK_ID quickID = (EW_EFFECT_QUICK_ID)elemType;

            if ((int)quickID != 0 || _ownerAC.bloodFXEnabled)
            {
                GlobalEffectManager.Instance.PlayEffect(quickID, bloodPos, -1);
            }
        }
    }
}

/*
 * Stationary interactive AI that turns in place toward a live target. The turn is limited to a
 * cone around its facing at activation. It attacks through the brain once it faces the target
 * closely enough, then waits a cooldown before the next attack. Its death handling also
 * deactivates its interactive element and picks a death animation from the hit type.
 */
#define LOGGING_LEVEL_ERROR

using UnityEngine;

public class AiNormalInteractive : AINormalWarrior {
    public bool _stopAutoAttack = false;
    public bool _isInvincible = false;
    public float _idleTime = 1.0f;
    public int _visualRange = 120;
    public int _attackRange = 10;
    /// <summary>
    /// Centre of the turning cone, captured in ActiveAI.
    /// </summary>
    Vector3 _originalForward = Vector3.forward;
    /// <summary>
    /// Seconds left before another attack may start; counts down only while a live target exists.
    /// </summary>
    float _cdTimeCounter = 0.0f;
    ActionController _lastTargetAC;
    InteractiveElementController _ieController = null;
    public InteractiveElementController IEController {
        get { return _ieController; }
        set { _ieController = value; }
    }

    public override void ActiveAI() {
        base.ActiveAI();
        // Activation must happen after placement, since the facing at this moment fixes the cone
        // for the rest of its life.
        _originalForward = _owner.ThisTransform.forward;
    }

    public override void IdleTaskChange(EWCommand.CMD cmd) {
        if (cmd == EWCommand.CMD.STATE_QUIT) {
            _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
            _owner.ACSTopRotate();
        } else if (cmd == EWCommand.CMD.STATE_ENTER) {
            // Applied on every idle entry, so the flags are restored after each attack returns to
            // idle.
            if (_isInvincible) {
                SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_SUPER_NAMEKIAN);
                SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_RIGIDBODY2);
            }
            _owner.ACStop(true);
            if (_target == null || !_target.IsAlive) {
                _timeForIdleThisTime = 1.0f;
                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_MOVE_MANUAL);
                _owner.ACBeginToSearch(false); // begin to search target
            }
        } else if (cmd == EWCommand.CMD.STATE_UPDATE) {
            if (_target != null && _target.IsAlive) {
                if (_cdTimeCounter > 0) {
                    _cdTimeCounter -= Time.deltaTime;
                }
                if (_cdTimeCounter <= 0) {
                    // Half the cone on each side: a _visualRange of 120 allows 60 degrees left or
                    // right.
                    int LeftAndRightHalfAngleRange = _visualRange / 2;
                    Vector3 targetForward = _target.ThisTransform.localPosition - _owner.ThisTransform.localPosition; targetForward.y = 0; targetForward.Normalize();
                    float angle = Vector3.Angle(_originalForward, targetForward);
                    Vector3 faceTo = targetForward;
                    // Vector3.Angle lies in 0..180, so the clamp only caps it at the half range.
                    // The cross product's y sign picks the side, and Mathf.Sign(0) is 1 for a
                    // target straight behind. With a target 90 degrees off and a 60-degree half
                    // range, the owner turns 60 degrees toward it.
                    if (angle > LeftAndRightHalfAngleRange) {
                        float deltaAngle = Mathf.Clamp(angle, -LeftAndRightHalfAngleRange, LeftAndRightHalfAngleRange);
                        deltaAngle *= Mathf.Sign(Vector3.Cross(_originalForward, targetForward).y);
                        Quaternion q = Quaternion.Euler(0, deltaAngle, 0);
                        faceTo = q * _originalForward;
                    }
                    _owner.ACRotateTo(faceTo, 1);
                    // Measured against the owner's actual forward, so the attack starts only after
                    // the turn has brought it within the cone.
                    angle = Mathf.Abs(Vector3.Angle(_owner.ThisTransform.forward, targetForward));
                    // Integer division: an _attackRange of 10 or 11 gives 5 degrees.
                    if (angle <= _attackRange / 2) {
                        AIAgent.STATE nextState = AIAgent.STATE.MAX;
                        if (_agtBrain != null) {
                            nextState = _agtBrain.GetNextStateByRun(true, false);
                            // The cooldown is not reset here, so the brain is asked again next
                            // frame.
                            if (nextState == AIAgent.STATE.INVAILD) {
                                return;
                            }
                            // With _stopAutoAttack set, the owner keeps tracking the target but
                            // never attacks.
                            if (! _stopAutoAttack) {
                                _cdTimeCounter = _idleTime;
                                SetNextState(nextState);
                            }
                        }
                    }
                }
            }
        }
    }

    public override void DeadTaskChange(EWCommand.CMD cmd) {
        if (cmd == EWCommand.CMD.STATE_ENTER) {
            // IEController must be assigned before death.
            IEController.DeactiveMySelf();
             // clear physics-velocity
            _owner.ACEffectByGravity(0);
            _owner.ACStop();

            // remove collider
            ClearCollider();

            // stop avoid
            if (! _owner.IsPlayer) {
                _owner.agtMove.NavObstacleAvoidType = UnityEngine.ObstacleAvoidanceType.NoObstacleAvoidance;
            }

            if (_owner.IsPlayer) {
                ActionControllerManager.Instance.PlayerIsDead(_owner);
            } else {
            }
            _playDieAnim = true;


            // A knock in progress skips the death animation, and a knock coming next dies with
            // knockback. A levitation dies with a fall and skips the animation only if the hurt
            // step already killed it.
            if (_agtHurt._canBeHitFly) {
                if (_agtHurt.CurHitType == EW_HIT_TYPE.KNOCK) {
                    _playDieAnim = false;
                } else if (_agtHurt.NextHitType == EW_HIT_TYPE.KNOCK) {
                    _dieWithKnockback = true;
                } else if (_agtHurt.CurHitType == EW_HIT_TYPE.LEVITATE || _agtHurt.NextHitType == EW_HIT_TYPE.LEVITATE) {
                    if (_agtHurt.AlreadyDeadWhenHurt) {
                        _playDieAnim = false;
                        _agtHurt.AlreadyDeadWhenHurt = false;
                    }
                    _dieWithFall = true;

                }
            } else {
                _dieWithKnockback = false;
                _dieWithFall = false;
                _playDieAnim = true;
            }
            if (_playDieAnim) {
                if (_state.PreStateID != AIAgent.STATE.HURT) {                   
                }
            }
            _agtEOT.PauseEffect(Eot.EOT_TYPE.DEBUFF_OF_TIME, true);
            _agtEOT.ClearEot();

            // Manual movement facing forward only for a plain death animation; knockback and
            // skipped animations are driven by animation.
            if (! _dieWithKnockback && _playDieAnim) {
                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_MOVE_MANUAL);
                HandleInnerCmd(EWCommand.CMD.DIRECTION_FOLLOW_FORWARD, null);
            } else {
                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
            }
            if (! _owner.IsPlayer) {
            } else {
                _owner.ACSetAvoidPriority(99999);
                
            }
            if (_delayDeadConfig._explodeFX) {
            }
        } else if (cmd == EWCommand.CMD.STATE_DONE) {
        } else if (cmd == EWCommand.CMD.STATE_QUIT) {
            _owner.ACStop(false);
            if (_deadBoomEnabled) {
                // -1 means no "dead" fire port exists, so nothing fires.
                int firePortIndex = _owner.ACGetFirePortIndex("dead");
                if (firePortIndex != -1) {
                    _owner.ACFire(firePortIndex, -1);
                }
            }
            if (! _owner.IsPlayer) {
                _owner.ACDeadNotDestroy();
            }
        }
    }
}

/*
 * Makes a warrior AI follow a master, which it can look up lazily as the local player. Idle and
 * run share one distance test against a point kept _followDistance from the master. The bands
 * differ: idle starts running once outside _followDistance + 1, and running returns to idle only
 * inside _followDistance. When a live target exists, idle hands control to the base attack logic,
 * and leaving run asks the brain for the next state.
 */
#define LOGGING_LEVEL_ERROR

using UnityEngine;

public class AiNormalFollower : AINormalWarrior {
    /// <summary>
    /// Null means no master; every helper below then returns false or the zero vector.
    /// </summary>
    protected ActionController _masterAC;
    public float _followDistance = 1;
    public bool _autoFindMaster = true;

    #region public function
    public ActionController MasterAC {
        get { return _masterAC; }
        set { _masterAC = value; }
    }

    /// <summary>
    /// Compares the squared distance to the follow point directly against the argument, without
    /// squaring it. With _followDistance 1 the idle check passes 2, so the follower counts as near
    /// within about 1.41 units.
    /// </summary>
    public bool IsNearMaster(float defaultDistance) {
        if (_masterAC == null) { return false; }
        return (GetPostionOfNearMaster() - _owner.ThisTransform.localPosition).sqrMagnitude < defaultDistance;
    }

    /// <summary>
    /// Looks only at the remaining navigation path length against the front sight radius; the
    /// master's position is not used once it is known to exist.
    /// </summary>
    public bool IsFarAwaryMaster() {
        if (_masterAC == null) { return false; }
        float sightRadius = _owner.agtDiscover._sightRaduisFront;
        return _owner.agtMove.NavRemainingDistance > sightRadius;
    }

    /// <summary>
    /// Returns the point on the master-to-follower line at _followDistance from the master. With
    /// the master at the origin, the follower at (4,0,3) and distance 1, this gives (0.8,0,0.6). If
    /// both stand on the same spot, Unity's Normalize yields zero and the master's own position
    /// comes back.
    /// </summary>
    public Vector3 GetPostionOfNearMaster() {
        if (_masterAC == null) { return Vector3.zero; }
        Vector3 space = _owner.ThisTransform.localPosition - _masterAC.ThisTransform.localPosition;
        space.Normalize();
        return _masterAC.ThisTransform.localPosition + space * _followDistance;
    }

    public void TryGetMaster() {
        _masterAC = ActionControllerManager.Instance.GetSelfPlayer();
    }
    #endregion

    #region override [statemachine]
    public override void IdleTaskChange(EWCommand.CMD cmd) {
        if (cmd == EWCommand.CMD.STATE_QUIT) {
            _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
        } else if (cmd == EWCommand.CMD.STATE_ENTER) {
            Vector3 faceto = ThisTransform.forward;
            _owner.ACStop(true);
            _owner.ACRotateToDirection(ref faceto);
            _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
            if (_target == null || !_target.IsAlive) {
                _owner.ACBeginToSearch(false); // begin to search target
            }
            _timeForIdleThisTime = UnityEngine.Random.Range(_timeForIdleMin, _timeForIdleMax);
        } else if (cmd == EWCommand.CMD.STATE_UPDATE) {
            // Searches each update until a master is found, so a player that spawns later is still
            // picked up.
            if (_masterAC == null && _autoFindMaster) 
            {
                TryGetMaster();
            }

            if (_target == null || !_target.IsAlive)
            {
                // With no master, the follower just stays idle.
                if (_masterAC != null && !IsNearMaster( _followDistance + 1 ) )
                {
                    SetNextState(AIAgent.STATE.RUN);
                }
                else {
                } 
            } else {
                TryToAttackOrGoBackToMaster();
            }
        } else if (cmd == EWCommand.CMD.STATE_DONE) {
            SetNextState(AIAgent.STATE.RUN);
        }
    }

    public override void RunTaskChange(EWCommand.CMD cmd) {
        if (cmd == EWCommand.CMD.STATE_ENTER) 
        {
            // Run time accumulates across RUN-to-RUN re-entries and is reset only when coming from
            // another state.
            if (_state._preState.CurrentStateID != AIAgent.STATE.RUN) 
            {
                _runStateTime = 0;
            }
            _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_MOVE_MANUAL);
        } 
        else if (cmd == EWCommand.CMD.STATE_UPDATE) 
        {
            if (_target == null || !_target.IsAlive)
            {
                if (_masterAC != null) {
                    // Between _followDistance and _followDistance + 1 neither branch fires, so the
                    // current movement continues unchanged.
                    if (!IsNearMaster(_followDistance + 1)) {
                        HandleInnerCmd(EWCommand.CMD.MOVE_TO_POINT, null, GetPostionOfNearMaster());
                    } else if (IsNearMaster(_followDistance)) {
                        HandleInnerCmd(EWCommand.CMD.STOP_IS_ARRIVE_POINT, null);
                        SetNextState(AIAgent.STATE.IDLE);
                    }
                }
            } 
        } 
        else if (cmd == EWCommand.CMD.STATE_QUIT) 
        {
            GoNextStateForIdle();
            // Manual movement is kept when RUN is re-entered; any other next state gets
            // animation-driven movement back.
            if (_state._nextState == null || _state._nextState.CurrentStateID != AIAgent.STATE.RUN) {
                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
            }
        }
        else if (cmd == EWCommand.CMD.STATE_FINISH) 
        {
            GoNextStateForIdle();
        }
        else if (cmd == EWCommand.CMD.STATE_DONE) 
        {
            GoNextStateForIdle();
        }
    }
    #endregion

    #region function

    /// <summary>
    /// Choosing a next state needs a brain; without one an error is logged and no state is set.
    /// </summary>
    void GoNextStateForIdle() {
        if (_target == null || !_target.IsAlive) {
            SetNextState(AIAgent.STATE.IDLE);
        } else {
            AIAgent.STATE nextState = AIAgent.STATE.MAX;
            if (_agtBrain != null) {
                nextState = _agtBrain.GetNextStateByRun(_withinAttackRange, _state._curState.CurrentSubStateID == 0);
                SetNextState(nextState);
            } else {
                LoggerSingleton<AppLogger>.Error("Ai should have brain for GoNextStateForIdle");
            }
        }
    }

    void GoBackToMaster() {
        // With the target cleared, the idle and run updates fall back into their follow-the-master
        // branches.
        _target = null;
    }

    void TryToAttackOrGoBackToMaster() {
        // Halts the owner before the base class decides how to engage the target.
        _owner.ACStop(false);

        GoToAttack();
    }
    #endregion

}

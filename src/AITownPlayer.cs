/*
 * Runs a town NPC through an idle and run cycle on the inherited state machine. Idle waits a
 * random 5 to 30 seconds. It then picks a random point from TownManager's path point list, starts
 * a manual move toward it and switches to RUN. RUN rolls every 2 to 5 seconds for a new target or
 * a return to idle, and goes back to IDLE once the owner stops moving. A flag rolled in ActiveAI
 * can make RUN snap the owner back to where it stood half a second earlier.
 */
using UnityEngine;

public class AITownPlayer : AINormalWarrior
{
    protected float _idleTimer;
    protected float _runChangeTimer;
    protected bool _fakeLag;

    protected Vector3 _runPos;
    protected float _runPosRecordTimer;
    protected Transform _curTargetTransform;


    protected float _idleTimeMin = 5f;
    protected float _idleTimeMax = 30f;

    protected float _runChangeTimeMin = 2f;
    protected float _runChangeTimeMax = 5f;

    protected float _chanceFakeLag = 0.01f;
    protected float _runPosRecordTime = 0.5f;

    protected float _chanceChangeTask = 0.1f;
    protected float _chanceChangeTaskRun = 0.5f;
      
    public override void ActiveAI()
    {
       base.ActiveAI();
       // With a 0.1 radius and no obstacle avoidance, agents do not steer around each other; a
       // move counts as reached within 2 units of its target.
       _owner.agtMove.NavReachDistance = 2f;
       var nav = _owner.GetComponent<NavMeshAgent>();
       nav.radius = 0.1f;
       nav.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
       // Rolled once per activation, so about 1 agent in 100 gets the fake-lag snapback while
       // running.
       _fakeLag = Random.Range(0f, 1f) < _chanceFakeLag;
    }

    //IDLE.
    public override void IdleTaskChange(EWCommand.CMD cmd)
    {
        if (cmd == EWCommand.CMD.STATE_QUIT)
        {
            _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
        }
        else if (cmd == EWCommand.CMD.STATE_ENTER)
        {
            _idleTimer = Random.Range(_idleTimeMin, _idleTimeMax);
            _timeForIdleThisTime = Random.Range(_timeForIdleMin, _timeForIdleMax);
            // On entering idle the agent turns toward the last chosen path point, flattened to the
            // horizontal plane; this is skipped before its first walk.
            if(_curTargetTransform != null)
            {
                var direct = _curTargetTransform.position - _owner.ThisTransform.position;
                direct.y = 0;
                direct.Normalize();
                _owner.ACRotateTo(direct);
            }
            _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
            _owner.ACStop(true);
        }
        else if (cmd == EWCommand.CMD.STATE_UPDATE)
        {
            if (_idleTimer > 0f)
            {
                _idleTimer -= Time.deltaTime;
            }
            else
            {
                // The integer Random.Range overloads exclude the max, so the index covers the
                // whole list and each of x and z gets an offset of 0 or 1. An empty list gives an
                // out-of-range index.
                var list = TownManager.Inst.PathPointList;
                _curTargetTransform = list[Random.Range(0, list.Count)];
                var targetPos = _curTargetTransform.position + new Vector3(Random.Range(0, 2), 0, Random.Range(0, 2));
                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_MOVE_MANUAL);
                MoveTo(ref targetPos);
                SetNextState(STATE.RUN);
            }
        }
        else if (cmd == EWCommand.CMD.STATE_FINISH)
        {
        }
        else if (cmd == EWCommand.CMD.STATE_DONE)
        {
        }
    }

    //RUN.
    public override void RunTaskChange(EWCommand.CMD cmd)
    {
        if (cmd == EWCommand.CMD.STATE_QUIT)
        {
            // Manual move mode is kept when the next state is RUN again.
            if (_state._nextState.CurrentStateID != STATE.RUN)
            {
                _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
            }

            if (_owner.agtVisualGhost != null && !_owner.agtVisualGhost._activateDelayAtStart)
            {
                _owner.ACDeActivateDelayGhost(false);
            }
        }
        else if (cmd == EWCommand.CMD.STATE_ENTER)
        {
            _runChangeTimer = Random.Range(_runChangeTimeMin, _runChangeTimeMax);
            _runPosRecordTimer = _runPosRecordTime;
            _owner.ACActivateDelayGhost();
            // _runStateTime keeps adding up across a RUN to RUN change and restarts only when
            // coming from another state. It is passed to _onRunUpdate each frame.
            if (_state._preState.CurrentStateID != STATE.RUN)
            {
                _runStateTime = 0f;
            }

            if (_needHideWeaponWhenRun)
            {
                _owner.SwitchWeaponTo(EnumEquipSlot.back, _defaultWeaponType, 1f);
            }

            _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_MOVE_MANUAL);
            if (_state._curState.CurrentSubStateID == 1)
                GotoNextPathPoint();
        }
        else if (cmd == EWCommand.CMD.STATE_UPDATE)
        {
            if (_runChangeTimer > 0f)
            {
                _runChangeTimer -= Time.deltaTime;
            }
            else
            {

                // Each check has a 10% chance to act, split evenly, so 5% pick a new target and 5%
                // go idle. The timer is re-rolled either way.
                var chance = Random.Range(0f, 1f);
                if (chance < _chanceChangeTask)
                {

                    var chanceRun = Random.Range(0f, 1f);
                    if (chanceRun < _chanceChangeTaskRun)
                    {
                        var list = TownManager.Inst.PathPointList;
                        _curTargetTransform = list[Random.Range(0, list.Count)];
                        var targetPos = _curTargetTransform.position + new Vector3(Random.Range(0, 2), 0, Random.Range(0, 2));
                        _owner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_MOVE_MANUAL);
                        MoveTo(ref targetPos);
                    }
                    else
                    {
                        SetNextState(STATE.IDLE);
                    }
                }
                _runChangeTimer = Random.Range(_runChangeTimeMin, _runChangeTimeMax);
            }

            if(_runPosRecordTimer > 0f)
            {
                _runPosRecordTimer -= Time.deltaTime;
            }
            else
            {
                var curPos = _owner.ThisTransform.position;
                // Fake lag moves the owner back to the previous record, and the position from
                // before the snap becomes the next record. Example: recorded A, now at B, so it
                // snaps to A and records B. The zero check skips the snap on the first record.
                if(_fakeLag && _runPos != Vector3.zero)
                {
                    _owner.ThisTransform.position = _runPos;
                }
                _runPos = curPos;
                _runPosRecordTimer = _runPosRecordTime;
            }

            // Stopping within the reach distance ends the run and returns the agent to idle.
            if (!_owner.ACIsMoving)
            {
                SetNextState(STATE.IDLE);
            }

            _runStateTime += Time.deltaTime;

            if (_owner._onRunUpdate != null)
                _owner._onRunUpdate(_runStateTime);
        }
        else if (cmd == EWCommand.CMD.STATE_FINISH)
        {
        }
        else if (cmd == EWCommand.CMD.STATE_DONE)
        {
        }
    }
}

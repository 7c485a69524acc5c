/*
 * Moves an AI owner's reference point in a straight line toward a chosen target, one step per
 * frame in a coroutine, and passes each step to a callback that may adjust it. TryToJump picks the
 * target, speed and duration in RefreshJumpInfo, which starts UpdateJump. The coroutine reports
 * progress up to one, then fires the end callback. InitAgent must run first, because every jump
 * reads the owner's transform.
 */
using System;
using System.Collections;
using UnityEngine;

public class EWJumpAction : MonoBehaviour, EWAgent
{
    public delegate void FUNCTION_NONE();
    /// <summary>
    /// Receives the frame's position by reference, together with progress from 0 to 1.
    /// </summary>
    public delegate void FUNCTION_VECTOR3_FLOAT(ref Vector3 pos, float process);
    public enum JumpType
    {
        JUMP_AWAY = 0,
        JUMP_CLOSE = 1,
    }
    
    protected AIAgent _owner;
    protected Transform _thisTransform;

    protected bool _isInJumping;
    protected Vector3 _seekTargetPoint;
    
    public CubicRNSpline _path;
    /// <summary>
    /// Candidate landing points; GetFarWayPointForward reads indices 0 and 1.
    /// </summary>
    public Vector3[] _targetPointList;

    /// <summary>
    /// This speed range is mapped linearly onto the distance range in RefreshJumpInfo.
    /// </summary>
    public float _jumpMinSpeed;
    public float _jumpMaxSpeed;
    protected float _jumpSpeed;

    public float _jumpMinDistance;
    public float _jumpMaxDistance;

    protected JumpType _jumpType;

    public FUNCTION_NONE _onJumpEnd;
    public FUNCTION_VECTOR3_FLOAT _onJump;

    protected float _timeForJump;
    protected Vector3 _jumpDirection;
    protected Vector3 _finalDirection;
    protected Vector3 _beginPoint;
    protected float _trackTime;

    /// <summary>
    /// True while UpdateJump loops; read by IsOnJump.
    /// </summary>
    private bool _instate;

    private void Awake()
    {
        this._thisTransform = base.transform;
    }

    public void ResetAgent()
    {
    }

    public void InitAgent(EWObject owner)
    {
        this._owner = owner as AIAgent;
        _path = EWCPathManager.Instance.GetNewPath();
    }

    /// <summary>
    /// Finds the target point that lies farthest horizontally from the owner, then returns the flat
    /// unit direction along the first two points: toward point 0 when it is farthest, and toward
    /// point 1 otherwise.
    /// </summary>
    public Vector3 GetFarWayPointForward()
    {
        float maxLen = -1;
        int side = -1;
        Vector3 tempvec = Vector3.zero;
        float sqrMag = 0;
        int k=0;
        foreach(var p in _targetPointList)
        {
            tempvec = p-_owner.ACOwner.ThisTransform.position;
            tempvec.y = 0;
            sqrMag = tempvec.sqrMagnitude;
            if(sqrMag > maxLen)
            {
                maxLen = sqrMag;
                side = k;
            }
            ++k;
        }
        // Only the last point's offset is tested; when it is zero, including an empty list, the
        // direction points at the local action controller instead.
        if(tempvec != Vector3.zero)
        {
            if(side == 0)
            {
                tempvec = _targetPointList[0] - _targetPointList[1];
            }
            else
            {
                tempvec = _targetPointList[1] - _targetPointList[0];
            }
            tempvec.y = 0;
        }
        else
        {
            tempvec = ObjectManager.Instance.GetMyActionController().ThisTransform.position - _owner.ACOwner.ThisTransform.position;
            tempvec.y = 0;
        }
        return tempvec.normalized;
    }

    /// <summary>
    /// JUMP_AWAY aims at the target point farthest horizontally from the local action controller;
    /// any other type aims at the controller itself.
    /// </summary>
    public void RefreshJumpInfo(JumpType jt)
    {
        float maxLen = -1;
        int choicedSide = -1;
        Vector3 posBecenter = ObjectManager.Instance.GetMyActionController().ThisTransform.position;

        _jumpType = jt;

        if(_jumpType == JumpType.JUMP_AWAY)
        {
            Vector3 tempvec = Vector3.zero;
            float sqrMag = 0;
            int k = 0;
            foreach(var p in _targetPointList)
            {
                tempvec = p-posBecenter;
                tempvec.y = 0;
                sqrMag = tempvec.sqrMagnitude;
                if(sqrMag > maxLen)
                {
                    maxLen = sqrMag;
                    choicedSide = k;
                }
                ++k;
            }
            // choicedSide stays -1 on an empty list, so JUMP_AWAY needs at least one point.
            _seekTargetPoint = _targetPointList[choicedSide];
        }
        else
        {
            _seekTargetPoint = posBecenter;
        }

        _jumpDirection = _seekTargetPoint - _owner.ACOwner.ThisTransform.position;
        maxLen = _jumpDirection.magnitude;
        float fitDistance = Mathf.Clamp(maxLen, _jumpMinDistance, _jumpMaxDistance);
        // Equal or inverted ranges fall back to the minimum speed, which avoids dividing by zero.
        // With speeds 4..10 and distances 2..8, a distance of 5 gives 4 + 6 * 3/6 = 7.
        if(_jumpMaxDistance <= _jumpMinDistance || _jumpMaxSpeed <=_jumpMinSpeed)
        {
            _jumpSpeed = _jumpMinSpeed;
        }
        else
        {
            _jumpSpeed = _jumpMinSpeed + (_jumpMaxSpeed-_jumpMinSpeed) * ((fitDistance-_jumpMinDistance)/(_jumpMaxDistance-_jumpMinDistance));
        }
        
        _jumpDirection.Normalize();
        _finalDirection = _jumpDirection;

        // Duration uses the unclamped distance, so with a distance of 12 and a speed of 10 the
        // jump lasts 1.2 seconds.
        _trackTime = maxLen / _jumpSpeed;

        _beginPoint = _owner.ACOwner.ThisTransform.position;
        
        StartCoroutine(UpdateJump());
    }

    /// <summary>
    /// Sets up and starts the jump, then stores the callbacks that UpdateJump reads each frame;
    /// always returns true.
    /// </summary>
    public bool TryToJump(FUNCTION_NONE endF, FUNCTION_VECTOR3_FLOAT updateF, JumpType jp)
    {
        RefreshJumpInfo(jp);

        _onJumpEnd = endF;
        _onJump = updateF;

        return true;
    }

    public bool IsOnJump
    {
        get { return _instate;}    
    }

    IEnumerator UpdateJump()
    {
        float lifetime = 0;
        
        _instate = true;

        // Turns the unit direction into a per-second velocity.
        _jumpDirection = _jumpDirection*_jumpSpeed;
        
        while(_instate == true)
        {
            Vector3 posNow = _path.transform.position;
            // Progress is read before lifetime advances, so with a 1 s track the frame after the
            // snap to the target reports 1 and ends the jump; a zero track time reports 1 at once.
            float rp = _trackTime > 0 ? lifetime/_trackTime : 1.0f;

            lifetime+=Time.deltaTime;
            
            // Past the track time the point snaps to the target, which absorbs the last step's
            // overshoot.
            if(lifetime > _trackTime)
            {
                lifetime = _trackTime;
                _beginPoint = _seekTargetPoint;
            }
            else
            {
                _beginPoint += _jumpDirection*Time.deltaTime;
            }
            
            posNow = _beginPoint;
            
            if(_onJump != null)
                _onJump(ref posNow, rp);
            
            if(rp >= 1.0f && _onJumpEnd != null)
            {
                _onJumpEnd();
                _instate = false;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Cancels the jump without calling the end callback, and drops both callbacks.
    /// </summary>
    public void StopJump()
    {
        _instate = false;
        StopAllCoroutines();
        _onJumpEnd = null;
        _onJump = null;
    }

    private void OnDestroy()
    {
        _onJumpEnd = null;
        _onJump = null;
    }
}

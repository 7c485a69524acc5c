using UnityEngine;

/// <summary>
/// Moves and turns an actor: by its animation's root motion (BY_ANIMATION) or by itself
/// (BY_MOVE_MANUAL: along a direction or to a point at a speed), on the nav mesh agent when it has
/// one. Gravity pulls the actor down to the ground height it was put on.
/// </summary>
public class MoveAgent : MonoBehaviour, EWAgent
{
	public enum MOVE_MODE
	{
		BY_ANIMATION = 0,
		BY_MOVE_MANUAL,
	}

	/// <summary>
	/// How the actor faces while it moves.
	/// </summary>
	public enum ROTATE_FLAG
	{
		NONE = 0,
		FOLLOW_SPEED,
	}

	public delegate void funtion_Vector3(Vector3 delta);

	/// <summary>
	/// Called with each step the agent moves the actor.
	/// </summary>
	public funtion_Vector3 _onMoveUpdate;

	public float _navReachDistanceDefault = 0.5f;

	protected ActionController _owner;
	protected NavMeshAgent _navAgent;
	protected MOVE_MODE _moveMode = MOVE_MODE.BY_ANIMATION;
	protected MOVE_MODE _rotateMode = MOVE_MODE.BY_ANIMATION;
	protected ROTATE_FLAG _rotateFlag = ROTATE_FLAG.NONE;
	protected bool _isMoving;
	protected bool _toPoint;
	protected Vector3 _moveDirection;
	protected Vector3 _targetPoint;
	protected float _moveSpeed;
	protected float _moveTime;
	protected bool _isRotating;
	protected Vector3 _rotateDirection;
	protected float _rotateSpeed;
	protected float _navReachDistance;
	protected float _gravity;
	protected float _fallSpeed;
	protected float _groundY;
	protected bool _hasSyncPosition;
	protected Vector3 _syncPosition;

	public MOVE_MODE MoveMode
	{
		get { return _moveMode; }
		set { _moveMode = value; }
	}

	public MOVE_MODE RotateMode
	{
		get { return _rotateMode; }
		set { _rotateMode = value; }
	}

	public ROTATE_FLAG RotateFlag
	{
		get { return _rotateFlag; }
		set { _rotateFlag = value; }
	}

	public bool IsMoving
	{
		get { return _isMoving; }
	}

	public bool NavEnabled
	{
		get { return _navAgent != null && _navAgent.enabled; }
		set
		{
			if (_navAgent != null)
			{
				_navAgent.enabled = value;
			}
		}
	}

	public ObstacleAvoidanceType NavObstacleAvoidType
	{
		get { return _navAgent != null ? _navAgent.obstacleAvoidanceType : ObstacleAvoidanceType.NoObstacleAvoidance; }
		set
		{
			if (_navAgent != null)
			{
				_navAgent.obstacleAvoidanceType = value;
			}
		}
	}

	/// <summary>
	/// A move to a point ends this close to it.
	/// </summary>
	public float NavReachDistance
	{
		get { return _navReachDistance; }
		set { _navReachDistance = value; }
	}

	/// <summary>
	/// The way left to the point moved to; 0 when not moving to one.
	/// </summary>
	public float NavRemainingDistance
	{
		get
		{
			if (!_isMoving || !_toPoint || _owner == null)
			{
				return 0f;
			}
			Vector3 d = _targetPoint - _owner.ThisTransform.position;
			d.y = 0f;
			return d.magnitude;
		}
	}

	public int WalkableMask
	{
		get { return _navAgent != null ? _navAgent.walkableMask : -1; }
		set
		{
			if (_navAgent != null)
			{
				_navAgent.walkableMask = value;
			}
		}
	}

	public int AvoidancePriority
	{
		get { return _navAgent != null ? _navAgent.avoidancePriority : 0; }
		set
		{
			if (_navAgent != null)
			{
				_navAgent.avoidancePriority = value;
			}
		}
	}

	/// <summary>
	/// Downward acceleration on the actor; 0 switches gravity off.
	/// </summary>
	public float Gravity
	{
		get { return _gravity; }
		set
		{
			_gravity = value;
			_fallSpeed = 0f;
		}
	}

	public void ResetAgent()
	{
		Stop(false);
		StopRotate();
		_moveMode = MOVE_MODE.BY_ANIMATION;
		_rotateMode = MOVE_MODE.BY_ANIMATION;
		_rotateFlag = ROTATE_FLAG.NONE;
		_navReachDistance = _navReachDistanceDefault;
		_gravity = 0f;
		_fallSpeed = 0f;
		_hasSyncPosition = false;
	}

	public void InitAgent(EWObject owner)
	{
		_owner = owner as ActionController;
		// the owner's own objects: a pool's copy may be set up before its Awake has run
		_navAgent = owner.gameObject.GetComponent<NavMeshAgent>();
		if (_navAgent == null)
		{
			_navAgent = GetComponent<NavMeshAgent>();
		}
		ResetAgent();
		_groundY = owner.transform.position.y;
	}

	public void RevertToDefault()
	{
		_rotateFlag = ROTATE_FLAG.NONE;
		_navReachDistance = _navReachDistanceDefault;
		if (_navAgent != null && _owner != null)
		{
			_navAgent.speed = _owner._attrMoveSpeed.CurValue;
			_navAgent.angularSpeed = _owner.CurAngleSpeed;
		}
	}

	/// <summary>
	/// Puts the actor at position at once; the ground is where it is put.
	/// </summary>
	public void SetPosition(Vector3 position)
	{
		if (_owner == null)
		{
			return;
		}
		if (_navAgent != null && _navAgent.enabled)
		{
			_navAgent.Warp(position);
		}
		_owner.ThisTransform.position = position;
		_groundY = position.y;
	}

	/// <summary>
	/// What gravity moves the actor this frame (added to the animation's root motion).
	/// </summary>
	public Vector3 GetGOffset()
	{
		if (_owner == null || _gravity == 0f || _owner.IgnoreGravity)
		{
			return Vector3.zero;
		}
		float y = _owner.ThisTransform.position.y;
		if (y <= _groundY && _fallSpeed <= 0f)
		{
			return Vector3.zero;
		}
		_fallSpeed += _gravity * Time.deltaTime;
		float dy = _fallSpeed * Time.deltaTime;
		if (y + dy < _groundY)
		{
			dy = _groundY - y;
			_fallSpeed = 0f;
		}
		return new Vector3(0f, dy, 0f);
	}

	/// <summary>
	/// Moves along direction at speed for time seconds (time below 0: until stopped).
	/// </summary>
	public void MoveByDirection(Vector3 direction, float speed, float time)
	{
		direction.y = 0f;
		_moveDirection = direction.normalized;
		_moveSpeed = speed;
		_moveTime = time;
		_toPoint = false;
		_isMoving = _moveDirection != Vector3.zero && speed > 0f;
	}

	/// <summary>
	/// Moves to point at speed (below 0: the actor's move speed) until within NavReachDistance of it.
	/// </summary>
	public void MoveTo(Vector3 point, float speed = -1f)
	{
		_targetPoint = point;
		_moveSpeed = speed >= 0f ? speed : (_owner != null && _owner._attrMoveSpeed != null ? _owner._attrMoveSpeed.CurValue : 0f);
		_moveTime = -1f;
		_toPoint = true;
		_isMoving = speed > 0f;
		if (_navAgent != null && _navAgent.enabled)
		{
			_navAgent.SetDestination(point);
		}
	}

	public void Stop(bool stopRotate)
	{
		_isMoving = false;
		_toPoint = false;
		_moveSpeed = 0f;
		if (_navAgent != null && _navAgent.enabled)
		{
			_navAgent.ResetPath();
		}
		if (stopRotate)
		{
			StopRotate();
		}
	}

	/// <summary>
	/// Turns to direction at speed degrees a second; immediate turns at once.
	/// </summary>
	public void RotateTo(Vector3 direction, float speed, bool immediate)
	{
		if (_owner == null || direction == Vector3.zero)
		{
			return;
		}
		if (immediate || speed <= 0f)
		{
			_owner.ThisTransform.rotation = Quaternion.LookRotation(direction);
			_isRotating = false;
			return;
		}
		_rotateDirection = direction;
		_rotateSpeed = speed;
		_isRotating = true;
	}

	public void StopRotate()
	{
		_isRotating = false;
	}

	/// <summary>
	/// A position a remote actor was last seen at; the actor is moved there.
	/// </summary>
	public void SyncPosition(Vector3 position)
	{
		_syncPosition = position;
		_hasSyncPosition = true;
	}

	public void ClearPositionSync()
	{
		_hasSyncPosition = false;
	}

	protected virtual void Update()
	{
		if (_owner == null || _owner.MovePaused || GameManager.Instance.GamePaused)
		{
			return;
		}
		float dt = Time.deltaTime;
		Transform t = _owner.ThisTransform;

		if (_hasSyncPosition && !_isMoving)
		{
			MoveTo(_syncPosition);
			_hasSyncPosition = false;
		}

		if (_moveMode == MOVE_MODE.BY_MOVE_MANUAL)
		{
			Vector3 delta = Vector3.zero;
			if (_isMoving)
			{
				if (_toPoint)
				{
					Vector3 d = _targetPoint - t.position;
					d.y = 0f;
					float step = _moveSpeed * dt;
					if (d.magnitude <= Mathf.Max(_navReachDistance, step))
					{
						delta = d.magnitude <= _navReachDistance ? Vector3.zero : d;
						Stop(false);
					}
					else
					{
						_moveDirection = d.normalized;
						delta = _moveDirection * step;
					}
				}
				else
				{
					delta = _moveDirection * _moveSpeed * dt;
					if (_moveTime >= 0f)
					{
						_moveTime -= dt;
						if (_moveTime <= 0f)
						{
							Stop(false);
						}
					}
				}
				if (_rotateFlag == ROTATE_FLAG.FOLLOW_SPEED && delta != Vector3.zero)
				{
					RotateTo(delta, _owner.CurAngleSpeed, false);
				}
			}
			delta += GetGOffset();
			if (delta != Vector3.zero)
			{
				t.position += delta;
				if (_onMoveUpdate != null)
				{
					_onMoveUpdate(delta);
				}
			}
		}

		if (_isRotating)
		{
			Quaternion target = Quaternion.LookRotation(_rotateDirection);
			t.rotation = Quaternion.RotateTowards(t.rotation, target, _rotateSpeed * dt);
			if (Quaternion.Angle(t.rotation, target) < 0.5f)
			{
				t.rotation = target;
				_isRotating = false;
			}
		}
	}
}

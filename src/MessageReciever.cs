using UnityEngine;

/// <summary>
/// Trigger collider of an attack: tells its parent whom it hit. The parent (the weapon or bullet it
/// belongs to) gets ATTACK_HIT_TARGET with this receiver as _param1 and the collider as _param2.
/// Hits count only between ActiveLogic and DeactiveLogic.
/// </summary>
public class MessageReciever : MonoBehaviour
{
	public EWObject _parent;
	/// <summary>
	/// Hit again while a collider stays inside, every _detectStayCD seconds (MessageReceiverContinuous).
	/// </summary>
	public bool _detectStay = false;
	/// <summary>
	/// One cooldown for all colliders instead of one for each.
	/// </summary>
	public bool _detectStayCDShare = false;
	public float _detectStayCD = 0.5f;

	protected float _detectStayCDShareTimer;
	protected EWCommand _fastCommand;
	protected bool _logicActive;
	protected Transform _thisTransform;
	protected Collider _thisCollider;

	public Transform ThisTransform
	{
		get
		{
			if (_thisTransform == null)
			{
				_thisTransform = transform;
			}
			return _thisTransform;
		}
	}

	public Collider ThisCollider
	{
		get
		{
			if (_thisCollider == null)
			{
				_thisCollider = GetComponent<Collider>();
			}
			return _thisCollider;
		}
	}

	public bool LogicActive
	{
		get { return _logicActive; }
	}

	protected virtual void Awake()
	{
		_fastCommand = new EWCommand();
		_fastCommand.Set(EWCommand.CMD.STOP, null, EWCommand.STATE.RIGHTNOW, true);
		_thisTransform = transform;
		_thisCollider = GetComponent<Collider>();
	}

	/// <summary>
	/// Starts taking hits: the collider is switched on.
	/// </summary>
	public virtual void ActiveLogic()
	{
		_logicActive = true;
		_detectStayCDShareTimer = 0f;
		if (ThisCollider != null)
		{
			ThisCollider.enabled = true;
		}
	}

	public virtual void DeactiveLogic()
	{
		_logicActive = false;
		if (ThisCollider != null)
		{
			ThisCollider.enabled = false;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		OnHitSomeOne(other);
	}

	/// <summary>
	/// Hands the hit to the parent, when the logic is on and the parent is enabled.
	/// </summary>
	protected virtual void OnHitSomeOne(Collider other)
	{
		if (!_logicActive || _parent == null || !_parent.enabled)
		{
			return;
		}
		_fastCommand._cmd = EWCommand.CMD.ATTACK_HIT_TARGET;
		_fastCommand._param1 = this;
		_fastCommand._param2 = other;
		CommandManager.Instance.SendFast(ref _fastCommand, _parent);
	}
}

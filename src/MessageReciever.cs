using UnityEngine;

/// <summary>
/// Trigger collider of an attack: tells its parent (the weapon or bullet it belongs to) whom it hit,
/// with a HURT_* command (see OnHitSomeOne). Hits count only between ActiveLogic and DeactiveLogic.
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
	/// Hands the hit to the parent, when the logic is on, the parent is enabled and the collider
	/// belongs to an actor: the command is HURT_* of the body part hit (500 plus EW_BODY_PART; a
	/// collider of an actor is its body), _param1 the actor, _param2 this receiver, _param3 the
	/// collider.
	/// </summary>
	protected virtual void OnHitSomeOne(Collider other)
	{
		if (!_logicActive || _parent == null || !_parent.enabled)
		{
			return;
		}
		ActionController ac = ActionControllerManager.Instance.GetACByCollider(other);
		if (ac == null)
		{
			return;
		}
		_fastCommand._cmd = (EWCommand.CMD)(500 + (int)EW_BODY_PART.body);
		_fastCommand._param1 = ac;
		_fastCommand._param2 = this;
		_fastCommand._param3 = other;
		CommandManager.Instance.SendFast(ref _fastCommand, _parent);
	}
}

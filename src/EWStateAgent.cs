using UnityEngine;

/// <summary>
/// One state of an AIAgent's state machine. Run starts the state's coroutine; the coroutine runs
/// while _inState is set and calls _stateOwner.ChangeState when it ends, so the machine moves on to
/// the state that was asked for with SetNextState.
/// </summary>
public class EWStateAgent : MonoBehaviour
{
	/// <summary>
	/// Name of the Base-layer animation state that PlayAnimation plays.
	/// </summary>
	[AnimationList]
	public string _animation = string.Empty;
	public MMediaEffectAC _mmEffectMap;

	protected int _aniCode;
	protected AIAgent.STATE _currentStateID = AIAgent.STATE.NONE;
	protected int _currentSubStateID;
	protected bool _inState;
	protected float _lifeTime;
	protected AIAgent _stateOwner;

	public AIAgent.STATE CurrentStateID
	{
		get { return _currentStateID; }
	}

	/// <summary>
	/// A step inside the state; for RUN, 0 while still finding the way.
	/// </summary>
	public int CurrentSubStateID
	{
		get { return _currentSubStateID; }
		set { _currentSubStateID = value; }
	}

	public bool InState
	{
		get { return _inState; }
	}

	public virtual void Init(AIAgent owner)
	{
		_stateOwner = owner;
		if (!string.IsNullOrEmpty(_animation))
		{
			_aniCode = Animator.StringToHash("Base." + _animation);
			AnimHash.RegisterMapping(_aniCode, "Base." + _animation);
		}
	}

	public virtual void ResetState()
	{
		StopAllCoroutines();
		_inState = false;
		_lifeTime = 0f;
		_currentSubStateID = 0;
	}

	/// <summary>
	/// Starts the state; each state starts its own coroutine here.
	/// </summary>
	public virtual void Run()
	{
	}

	/// <summary>
	/// Ends the state: the coroutine leaves its loop on its next frame.
	/// </summary>
	public virtual void Quit()
	{
		_inState = false;
	}

	public virtual void PlayAnimation()
	{
		_stateOwner.ACOwner.ACPlayAnimation(_aniCode, 0f);
	}

	public virtual void StateIn()
	{
		_lifeTime = 0f;
		_currentSubStateID = 0;
		if (_mmEffectMap != null)
		{
			_mmEffectMap.PlayEffect(EW_EFFECT_EVENT_POS.AT_BEGIN, _stateOwner.ACOwner, _lifeTime);
		}
		_stateOwner.OnStateIn(_currentStateID);
	}

	/// <summary>
	/// Called once a frame while in the state.
	/// </summary>
	public virtual void StateProcess()
	{
		_lifeTime += Time.deltaTime;
	}

	public virtual void StateOut()
	{
		if (_mmEffectMap != null)
		{
			_mmEffectMap.StopEffect();
		}
	}

	/// <summary>
	/// Called when the owner fires a bullet while in this state.
	/// </summary>
	public virtual void OnFireBullet()
	{
		if (_mmEffectMap != null)
		{
			_mmEffectMap.PlayEffect(EW_EFFECT_EVENT_POS.AT_FIREBULLET, _stateOwner.ACOwner, _lifeTime);
		}
	}

	/// <summary>
	/// States that run a sub agent (the attack state runs an AttackBase) keep it here.
	/// </summary>
	public virtual void SetSubAgent(EWAgent ewa)
	{
	}

	public virtual EWAgent GetSubAgent()
	{
		return null;
	}
}

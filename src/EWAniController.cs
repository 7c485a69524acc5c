/*
 * Drives a character's Animator for an ActionController owner. InitAgent must run first: it finds
 * or adds the Animator and builds the blend and sound lookup tables. Callers queue a state with
 * PlayAnim, and Update applies it through PlayNextAnim, crossfading when AnimBlendConfig has a
 * duration for the current-to-next pair. After each change it waits two Update calls before it
 * plays another queued state or counts loops again. OnAnimatorMove applies root motion, and the
 * methods that take an AnimationEvent forward to the owner only when AnimEventValid accepts the
 * event.
 */
using System;
using System.Resources;
using System.Linq;
using UnityEngine;
using CnControls;

public class EWAniController:MonoBehaviour, EWAgent, ObjectLog
{
	#region logger
	/// <summary>
	/// Logger named "AI.AnimCtrl"; the Log methods below write through it only while an owner
	/// exists and has logging turned on.
	/// </summary>
	class Logger : LoggerSingleton<Logger>
	{
		public Logger()
		{
			SetLoggerName("AI.AnimCtrl");
		}
	}
	public bool LogEnabled
	{
		get
		{
			return _owner!=null && _owner.LogEnabled;
		}
	}

	public string LogName
	{
		get
		{
			return _owner.LogName;
		}
	}

    public virtual void LogDebug(string format, params object[] args)
	{
		if(LogEnabled)
			Logger.Debug(format, args);
	}
    public virtual void LogInfo(string format, params object[] args)
	{
		if(LogEnabled)
			Logger.Info(format, args);
	}
    public virtual void LogWarn(string format, params object[] args)
	{
		if(LogEnabled)
			Logger.Warn(format, args);
	}
    public virtual void LogError(string format, params object[] args)
	{
		if(LogEnabled)
			Logger.Error(format, args);
	}
	#endregion

	private AnimBlendConfig _animBlendConfig;
	private AnimSFXConfig _animSFXConfig;
	/// <summary>
	/// -1 means no settle wait; PlayNextAnim sets it to 0, and Update raises it on each call and
	/// returns it to -1 on reaching 2.
	/// </summary>
	private int frameCountAfterAnimChanged = -1;
	protected Animator _animator;
	protected ActionController _owner;
	/// <summary>
	/// Hash queued by PlayAnim for a later Update to play; -1 means nothing is queued.
	/// </summary>
	protected int nextAnimHash = -1;
	protected float _prevAnimPlayTime = 0f;
	protected int _prevAnimLoopCount = 0;
	/// <summary>
	/// Normalized time from the previous UpdateLoopCount; its whole part is the number of loops
	/// already reported.
	/// </summary>
	protected float _prevAnimTime = 0;
	private float nextAnimNormalTime;
	/// <summary>
	/// Returns the queued hash, not the playing one, so it reads -1 once PlayNextAnim has handed
	/// the state to the Animator.
	/// </summary>
	public int CurAnimHash
	{
		get {
			return nextAnimHash;
		}
	}

	public float AnimMoveSpeedFactor
	{
		get
		{
			return (_owner != null)? _owner.AnimMoveSpeedTotalFactor : 1.0f;
		}
	}

	public float CurAnimTime
	{
		get
		{
			// Returns 0 during the settle window after a state change; otherwise it reads the
			// destination state while a transition runs. Normalized time keeps rising on looping
			// states, so 2.3 means the third pass.
			if(frameCountAfterAnimChanged == -1)
			{
	            return _animator.IsInTransition(0) ? 
	                   _animator.GetNextAnimatorStateInfo(0).normalizedTime : _animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
			}
			return 0f;
		}
	}

	public float CurAnimLength
	{
		get
		{
	        return _animator.IsInTransition(0) ? 
	               _animator.GetNextAnimatorStateInfo(0).length : _animator.GetCurrentAnimatorStateInfo(0).length;
		}
	}

	protected bool _moveByAnim = false;
	public bool MoveByAnim
	{
		get {return _moveByAnim;}
		set {_moveByAnim = value;}
	}

	protected bool _rotateByAnim = false;
	public bool RotateByAnim
	{
		get {return _rotateByAnim;}
		set {_rotateByAnim = value;}
	}

	protected bool _loopCountEnabled = false;
	public bool AnimEnabled
	{
		get { return _animator.enabled; }
		set { _animator.enabled = value; }
	}
	public float AnimSpeed
	{
		get { return _animator.speed; }
		set { _animator.speed = value; }
	}
	
	public bool LoopCountEnabled
	{
		get {return _loopCountEnabled;}
		set {_loopCountEnabled = value;}
	}

	protected bool _vgEventValid = false;
	public bool VGEventValid
	{
		get { return _vgEventValid; }
		set { _vgEventValid = value; }
	}

	public void ResetAgent()
	{
		_loopCountEnabled = false;
		if (_animator != null)
		{
			AnimSpeed = 1f;
		}
	}
	
	public void InitAgent(EWObject owner)
	{
		_owner = owner as ActionController;
		// The owner's Animator is used when present; otherwise one is added here with the avatar
		// and controller from the owner's config data.
		_animator = owner.gameObject.GetComponent<Animator>();
		if (_animator == null)
		{
			_animator = gameObject.AddComponent<Animator>();
			_animator.avatar = _owner.ACConfigAssetData._avatar;
			_animator.runtimeAnimatorController = _owner.ACConfigAssetData._animatorCtrl;
		}

		// Building the configs' dictionaries here is what lets PlayNextAnim and PlaySFX find
		// entries; a missing config leaves blending and sound names unset.
		_animBlendConfig = _owner.ACAnimConfig._animBlendConfig;
		if (_animBlendConfig != null)
		{
			_animBlendConfig.Init();
		}

		_animSFXConfig = _owner.ACAnimConfig._animSFXConfig;
		if (_animSFXConfig != null)
		{
			_animSFXConfig.Init();
		}

		if(_owner.IsMCBattle)
		{
			//MCBattle temp code
			_loopCountEnabled = true;
		}
	}

	void Update()
	{
		// The settle counter advances first, so on the call where it returns to -1 a queued state
		// is played. That restarts the counter and keeps UpdateLoopCount from running until the
		// new state has had two more calls.
		if(frameCountAfterAnimChanged >=0)
		{
			frameCountAfterAnimChanged ++;
			if(frameCountAfterAnimChanged >=2 )
			{
				frameCountAfterAnimChanged =-1;	
			}
		}
		if(frameCountAfterAnimChanged == -1 && nextAnimHash!= -1)
		{
			PlayNextAnim();
		}
		if(_loopCountEnabled && frameCountAfterAnimChanged == -1)
		{
	        UpdateLoopCount();
		}
	}

	void UpdateLoopCount()
	{
		if (_loopCountEnabled && _animator != null && !GameManager.Instance.GamePaused)
		{
			float _normalizedTime;
			if (_animator.IsInTransition(0)){
				_normalizedTime = _animator.GetNextAnimatorStateInfo(0).normalizedTime;
			} else {
				_normalizedTime = _animator.GetCurrentAnimatorStateInfo(0).normalizedTime;

			}
			// A loop is reported when the whole part grows: going from 0.95 to 1.02 calls
			// AniIsOver(1). While the game is paused neither the check nor _prevAnimTime moves.
			var _curLoopCount = (int)(_normalizedTime);
			if(_curLoopCount > (int)_prevAnimTime)
				_owner.AniIsOver((int)_normalizedTime);
			_prevAnimTime = _normalizedTime;
		}
	}

	void OnAnimatorMove()
	{
		if (_animator != null && _owner != null && !_owner.MovePaused)
		{
			if (_moveByAnim)
			{
				var gOffset = _owner.agtMove.GetGOffset();
				// The position delta is scaled by the owner's speed factor, and the offset from
				// the move agent's GetGOffset is added; a result with a NaN or infinite component
				// is logged and not applied.
				var pos = _animator.deltaPosition * AnimMoveSpeedFactor + gOffset;
				if(float.IsNaN(pos.x) || float.IsNaN(pos.y) || float.IsNaN(pos.z)
				   || pos.x >= float.PositiveInfinity || pos.x <= float.NegativeInfinity
				   || pos.y >= float.PositiveInfinity || pos.y <= float.NegativeInfinity
				   || pos.z >= float.PositiveInfinity || pos.z <= float.NegativeInfinity)
				{
					Logger.Error("Avatar Controller error:" + gameObject.name + " attampts to move to " + pos);
				}
				else _owner.ThisTransform.localPosition += pos;
			}

			if (_rotateByAnim)
			{
				_owner.ThisTransform.rotation *= _animator.deltaRotation;
			}
		}
	}

	/// <summary>
	/// Only records the request; the state starts on a later Update once any settle window is over,
	/// and a second call before then replaces the first.
	/// </summary>
	public void PlayAnim(int aniCode, float normalTime = 0f)
	{
		//cache animState
		nextAnimHash = aniCode;
		nextAnimNormalTime = normalTime;
	}

	public void PlayCurAnim(float normalTime = 0f)
	{
		PlayAnim(_animator.GetCurrentAnimatorStateInfo(0).nameHash, normalTime);
	}

	//play cached state
	private void PlayNextAnim()
	{
		// While a transition runs, its destination is the source for the blend lookup.
		var _curAnimHash = _animator.IsInTransition(0) ? 
			_animator.GetNextAnimatorStateInfo(0).nameHash : _animator.GetCurrentAnimatorStateInfo(0).nameHash;
		var _nextAnimHash = nextAnimHash;
		//try crossfade by anim map config
		var _blendDuration = _animBlendConfig==null ? 0f : _animBlendConfig.GetBlendDuration(_curAnimHash, _nextAnimHash);
		
		//crossfade if i can get something 
		if(_blendDuration > 0f)
		{
			// With a configured duration, for example 0.2 for this source and target, the state is
			// crossfaded over it and the queued normalTime is not used.
			_animator.CrossFade(_nextAnimHash, _blendDuration, 0);
		}
		//play immediately
		else
		{
			// Without a duration the state starts at once at the queued normalized time.
			_animator.Play(_nextAnimHash, 0, nextAnimNormalTime);
		}
		// Opens the settle window, restarts loop tracking from 0 and clears the queue.
		frameCountAfterAnimChanged = 0;
		_prevAnimLoopCount = 0;
		_prevAnimTime = 0;
		nextAnimHash = -1;
	}
	
	//maunally advance animation
	public void UpdateAnimatorTime(float deltaTime)
	{
		_animator.Update(deltaTime);
	}

	//for animator event sending
	private bool AnimEventValid(AnimationEvent animEvent)
	{
		if (_animator == null)
		{
			return false;
		}
		var stringParameter = animEvent.stringParameter;
		bool eventValid = false;
		if(!_animator.IsInTransition(0))
		{
			eventValid = true;
		}
		else
		{
			var name = string.Empty;
			AnimationInfo[] nextAnimationInfo = _animator.GetNextAnimationClipState(0);
			if(nextAnimationInfo!= null && nextAnimationInfo.Length >0 )
			{
				name = nextAnimationInfo[0].clip.name;
			}
			if(name.Contains("skill_defense"))
			{
				eventValid = true;
			}
			else
			{
				eventValid = name == string.Empty || stringParameter == name;
			}
		}
		return eventValid;
	}

	public void CanSwitch(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}
		_owner.AttackCanSwitch();
	}

	public void FireBullet(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}
		// intParameter -1 marks the last bullet; the bullet index passed is always 0.
		var lastBullet = evt.intParameter == -1;
		_owner.AniFireBullet(0, lastBullet);
	}

	public void WeaponActive(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}
		_owner.AniActiveWeapon();
	}

	public void WeaponDeactive(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}
		_owner.AniDeActiveWeapon();
	}
	public void GrabHold(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}
		_owner.AniGrab(true);
	}
	public void GrabRelease(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}
		_owner.AniGrab(false);
	}
	public void CameraEffectTrigger(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}
		_owner.AniCameraEffectTrigger();
	}
	public void ParticalEffectTrigger(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}
		_owner.AniParticalEffectTrigger();	
	}
	
	public void UseMainWeapon(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}
		_owner.AniUseMainWeapon();
	}

	public void UseSecondWeapon(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}
		_owner.AniUseSecondWeapon();
	}

	public void TimeSlow(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}
		// AI followers ignore this event; intParameter is a percentage, so 50 passes 0.5 along
		// with floatParameter.
		if(!_owner.IsAIFollower)
			_owner.ACSlowDownTime(evt.floatParameter, evt.intParameter/100f);
	}

	public void StoryTimeSlow(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}

		// Sends the message, carrying intParameter, only while a StoryManager exists and is in
		// story mode.
		if(StoryManager.Instance != null && StoryManager.Instance._inStoryMode)
		{
			ManagerEventDispatcher.SendCommonMsg("STORY_TIME_STOP",evt.intParameter);
		}
	}

    public void LevitateLandEnd(AnimationEvent evt)
    {
        if (!AnimEventValid(evt))
        {
            return;
        }
        _owner.AnimLevitateEnd();
    }

	public void DisplayGhost(AnimationEvent evt)
	{
		if(!_vgEventValid || !AnimEventValid(evt))
		{
			return;
		}
		_owner.AnimDisplayGhost(evt);
	}

	public void ParryTime(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}
		_owner.AnimParryTime(evt);
	}

	public void CommandTime(AnimationEvent evt)
	{
		if (!AnimEventValid(evt))
		{
			return;
		}
		_owner.AnimCommandTime(evt);
	}

	public void DisplayAC(AnimationEvent evt)
	{
		if (!AnimEventValid(evt))
		{
			return;
		}
		_owner.AnimDisplayAC(evt);
	}

	public void Warning(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}
		// Here and in the toggles below, intParameter 1 enables and any other value disables.
		var _enabled = evt.intParameter == 1;
		_owner.AnimWarning(_enabled);
	}

	public void PlaySFX(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}
		var _enabled = evt.intParameter == 1;
		string _sfxName = string.Empty;
		if(_animSFXConfig != null)
		{
			// The name comes from the current state, or from the destination during a transition,
			// and stays empty without a config or entry.
			int _curAnimHash = _animator.IsInTransition(0) ? 
				_animator.GetNextAnimatorStateInfo(0).nameHash : _animator.GetCurrentAnimatorStateInfo(0).nameHash;
			_sfxName = _animSFXConfig.GetSFXName(_curAnimHash);
		}
		_owner.AnimPlaySFX(_enabled, _sfxName);
	}

	public void MotionBlurEnabled(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}
		var _enabled = evt.intParameter == 1;
		Singleton<AdvanceEffectMgr>.Instance.SetMotionBlurEnabled(_enabled);
	}

	public void RadialBlurEnabled(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}
		var _enabled = evt.intParameter == 1;
		Singleton<AdvanceEffectMgr>.Instance.SetRadialBlurEnabled(_enabled);
	}

	public void RotateWeapon(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}
		// intParameter picks the weapon: 1 heavy, 2 light, 3 the AI agent's default type, and any
		// other value MAX.
		EW_EQUIPMENTS_TYPE _equipType = EW_EQUIPMENTS_TYPE.MAX;
		if(evt.intParameter == 1)
		{
			_equipType = EW_EQUIPMENTS_TYPE.WEAPON_HEAVY;
		}
		else if(evt.intParameter == 2)
		{
			_equipType = EW_EQUIPMENTS_TYPE.WEAPON_LIGHT;
		}
		else if(evt.intParameter == 3)
		{
			_equipType = _owner.agtAI._defaultWeaponType;
		}

		_owner.ACRotateWeapon(_equipType,evt.floatParameter);
	}

	public void StopRotateWeapon(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}
		_owner.ACStopRotateWeapon();
	}

	public void Summon(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}
		_owner.AnimSummon();
	}

	public void StoneBoom(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}
		_owner.AnimStoneBoom();
	}

	public void LifeDrain(AnimationEvent evt)
	{
		if(!AnimEventValid(evt))
		{
			return;
		}
		_owner.AnimLifeDrain();
	}
}

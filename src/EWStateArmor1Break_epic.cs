/*
 * Runs an epic boss's armor-1-broken state as a coroutine. On entry it notifies the owner and
 * picks the break animation by broken part; for the head, it also checks which hand the break came
 * from. It plays that animation, then counts down the owner's break time each frame until _inState
 * turns false. Finally it sends QUIT, calls StateOut and lets the owner change state. OnFireBullet
 * chooses effects by the same part rules.
 */
#define LOGGING_LEVEL_ERROR
using UnityEngine;
using System.Collections;

public class EWStateArmor1Break_epic : EWStateAgent
{
	[AnimationList]
	public string _animationLeft;
	[AnimationList]
	public string _animationRight;
	[AnimationList]
	public string _animationHeadLeft;
	[AnimationList]
	public string _animationHeadRight;
	public string _effectLeft;
	public string _effectRight;
	public string _effectHeadLeft;
	public string _effectHeadRight;
	
	public override void Run()
	{
		this.StartCoroutine(STATE());
	}
	
	public override void StateIn()
	{
		// The begin effect plays only for a head break, and it receives _lifeTime before that
		// value is reset to zero below.
		if (_mmEffectMap != null && _stateOwner.BrokenPart == EW_BODY_PART.head)
		{
			_mmEffectMap.PlayEffect(EW_EFFECT_EVENT_POS.AT_BEGIN, _stateOwner.ACOwner, _lifeTime);
		}
		_lifeTime = 0;
		_stateOwner.OnStateIn(_currentStateID);
	}
	
	public override void OnFireBullet()
	{
		if (_mmEffectMap == null) return;
		switch (_stateOwner.BrokenPart)
		{
		case EW_BODY_PART.head:
			if ((_stateOwner as AiEpicBoss).BrokenFrom == EW_BODY_PART.leftHand)
			{
				_mmEffectMap.PlayEffect(EW_EFFECT_EVENT_POS.AT_FIREBULLET, _stateOwner.ACOwner, _lifeTime, _effectHeadLeft);
			}
			else
			{
				_mmEffectMap.PlayEffect(EW_EFFECT_EVENT_POS.AT_FIREBULLET, _stateOwner.ACOwner, _lifeTime, _effectHeadRight);
			}
			break;
		case EW_BODY_PART.leftHand:
			_mmEffectMap.PlayEffect(EW_EFFECT_EVENT_POS.AT_FIREBULLET, _stateOwner.ACOwner, _lifeTime, _effectLeft);
			break;
		case EW_BODY_PART.rightHand:
			_mmEffectMap.PlayEffect(EW_EFFECT_EVENT_POS.AT_FIREBULLET, _stateOwner.ACOwner, _lifeTime, _effectRight);
			break;
		default:;
		break;
		}
	}
	
	private void Awake()
	{
		_currentStateID = AIAgent.STATE.ARMOR1_BROKEN;
	}
	
	private IEnumerator STATE()
	{
		_inState = true;
		_stateOwner.Armor1BrokenTaskChange(EWCommand.CMD.STATE_ENTER);
		this.StateIn();
		// The countdown starts from the owner's configured time; if that is zero or less, this
		// loop never sends UPDATE or DONE.
		float timeCount = _stateOwner._timeForSuperArmor1Break;
		switch (_stateOwner.BrokenPart)
		{
		case EW_BODY_PART.head:
			if ((_stateOwner as AiEpicBoss).BrokenFrom == EW_BODY_PART.leftHand)
			{
				_aniCode = Animator.StringToHash("Base." + _animationHeadLeft);
				_animation = _animationHeadLeft;
			}
			else
			{
				_aniCode = Animator.StringToHash("Base." + _animationHeadRight);
				_animation = _animationHeadRight;
			}
			break;
		case EW_BODY_PART.leftHand:
			_aniCode = Animator.StringToHash("Base." + _animationLeft);
			_animation = _animationLeft;
			break;
		case EW_BODY_PART.rightHand:
			_aniCode = Animator.StringToHash("Base." + _animationRight);
			_animation = _animationRight;
			break;
		// For any part other than head or either hand, _aniCode and _animation keep their previous
		// values before PlayAnimation.
		default:;
		break;
		}
		
		this.PlayAnimation();
		while (_inState)
		{
			if (timeCount > 0)
			{
				timeCount -= Time.deltaTime;
				_stateOwner.Armor1BrokenTaskChange(EWCommand.CMD.STATE_UPDATE);
				// DONE fires only on the frame the counter crosses zero, since timeCount then
				// stays non-positive and the block is skipped.
				if (timeCount <= 0)
				{
					_stateOwner.Armor1BrokenTaskChange(EWCommand.CMD.STATE_DONE);
				}
			}
			yield return null;
		}
		
		_stateOwner.Armor1BrokenTaskChange(EWCommand.CMD.STATE_QUIT);
		this.StateOut();
		_stateOwner.ChangeState();
	}
}

/*
 * Repeated blink strike driven by the blink state on the AI. Each entry checks the hit count
 * against BlinkTargetCountMax: at the limit it ends at once, otherwise it picks a target and
 * dashes. The target is the player's choice if one is set, else the next live entry in the
 * valid-target list, taken round-robin. With no target it dashes to a random point near the
 * position saved on the first hit. The DASH state lasts until the owner arrives, then a random
 * strike animation plays; STRIKE ends on a switch window or when the animation is over, and both
 * ways ask for the next combo hit.
 */
using System;
using UnityEngine;
using animatorhashes;

public class AttackBlinkCombo : AttackNormal
{
	public enum STATE
	{
		DASH,
		STRIKE
	}

	private float _selectCDTimer;

	public string[] _attackAnimArray;

	private AttackBlinkCombo.STATE _curState;

	private Vector3 _targetPos;

	private float _prevDist;

	public EW_EFFECT_EVENT_POS _strikeFX;

	public EW_EFFECT_EVENT_POS _dashFX;

	public float _posOffset = -3f;

	public float _posNoTargetOffset = 5f;

	public float _reachDist = 0.5f;

	public float _selectCD = 0.1f;

	public float _dashSpeed = 50f;

	protected bool _continueBlink;

	/// <summary>
	/// Picks one name at random and hashes it as a "Base." animator state path; the array must hold
	/// at least one name.
	/// </summary>
	private int RandomAttackAnimHash
	{
		get
		{
			string name = _attackAnimArray[UnityEngine.Random.Range(0, _attackAnimArray.Length)];
			return Animator.StringToHash("Base." + name);
		}
	}

	/// <summary>
	/// Walks the list round-robin from CurSelectTargetIndex and returns the first live entry,
	/// leaving the index on the slot after it. For example, with 3 entries, index 1, entry 1 dead
	/// and entry 2 alive, it returns entry 2 and the index becomes 0. It returns null if the list
	/// is empty or every entry is dead.
	/// </summary>
	private ActionController AutoSelectEnemy()
	{
		int checkedCount = 0;
		ActionController result = null;
		int index = _owner.CurSelectTargetIndex;
		while (checkedCount < _ownerAINormal.BlinkValidTargetList.Count)
		{
			ActionController actionController = _ownerAINormal.BlinkValidTargetList[index];
			if (actionController.IsAlive)
			{
				result = actionController;
				_owner.CurSelectTargetIndex = (index + 1) % _ownerAINormal.BlinkValidTargetList.Count;
				break;
			}
			index++;
			index %= _ownerAINormal.BlinkValidTargetList.Count;
			_owner.CurSelectTargetIndex = index;
			checkedCount++;
		}
		return result;
	}

	private void UpdateSelectEnemy()
	{
		if (_selectCDTimer > 0f)
		{
			_selectCDTimer -= Time.deltaTime;
			if (_selectCDTimer < 0f)
			{
				_selectCDTimer = 0f;
			}
		}
		if (_selectCDTimer == 0f && (Input.GetMouseButton(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)))
		{
			Camera coreCamera = CameraController.Instance._coreCamera;
			Ray ray;
			if (Input.GetMouseButton(0))
			{
				ray = coreCamera.ScreenPointToRay(Input.mousePosition);
			}
			else
			{
				ray = coreCamera.ScreenPointToRay(Input.GetTouch(0).position);
			}
			RaycastHit raycastHit;
			string[] mask = new string[]
			{
				"NEUTRAL_2"
			};
			int mask2 = LayerMask.GetMask(mask);
			if (Physics.Raycast(ray, out raycastHit, float.PositiveInfinity, mask2))
			{
				ActionController component = raycastHit.transform.GetComponent<ActionController>();
				if (component != null && component.IsAlive && component.Faction != _owner.ACOwner.Faction && _ownerAINormal.BlinkValidTargetDict.ContainsKey(component.LogName))
				{
					_ownerAINormal.BlinkNextTarget = component;
				}
			}
			_selectCDTimer = _selectCD;
		}
	}

	public override void AttackEnter()
	{
		base.AttackEnter();
		_ownerAC.agtAnim.LoopCountEnabled = true;
		_curState = AttackBlinkCombo.STATE.DASH;
		_attackAniCode = -1;
		// A large start value, so the first frame's distance always counts as shrinking.
		_prevDist = 10000f;
		if (_ownerAINormal.BlinkHitTargetCount < _ownerAINormal.BlinkTargetCountMax)
		{
			if (_ownerAINormal.BlinkHitTargetCount == 0)
			{
				// The first hit saves the starting position as the anchor for dashes that have no
				// target.
				_ownerAINormal.BlinkNextPos = _owner.ACOwner.ThisTransform.position;
			}
			if (_ownerAINormal.BlinkNextTarget == null)
			{
				_ownerAINormal.BlinkNextTarget = AutoSelectEnemy();
			}
			if (_ownerAINormal.BlinkNextTarget != null)
			{
				_targetPos = _ownerAINormal.BlinkNextTarget.ThisTransform.position;
				// _posOffset is multiplied by the target's forward vector; the default -3 puts the
				// point 3 units opposite the way the target faces.
				_targetPos += _ownerAINormal.BlinkNextTarget.ThisTransform.forward * _posOffset;
			}
			else
			{
				// Each axis gets an independent random offset in 0 to 5 from the saved anchor.
				Vector3 zero = Vector3.zero;
				zero.x = UnityEngine.Random.Range(0f, 5f);
				zero.y = UnityEngine.Random.Range(0f, 5f);
				zero.z = UnityEngine.Random.Range(0f, 5f);
				_targetPos = _ownerAINormal.BlinkNextPos + zero;
			}
			BlinkDash();
		}
		else
		{
			GoToBlinkEnd();
		}
	}

	public override void AttackUpdate()
	{
		if (_curState == AttackBlinkCombo.STATE.DASH)
		{
			float distance = Vector3.Distance(_targetPos, _owner.ACOwner.ThisTransform.position);
			// A dash step can carry the owner past the small reach radius, so a distance that
			// stops shrinking also counts as arrival.
			if (distance <= _reachDist || distance >= _prevDist)
			{
				_owner.ACOwner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_ANIMATION);
				_owner.ACOwner.ACPlayAnimation(RandomAttackAnimHash, 0f);
				_mmEffectMap.PlayEffect(_strikeFX, _owner.ACOwner, _baseTimeCounter, string.Empty);
				_curState = AttackBlinkCombo.STATE.STRIKE;
			}
			_prevDist = distance;
		}
		else if (_curState == AttackBlinkCombo.STATE.STRIKE && (_attackCanSwitch || _canSwitchToOtherState))
		{
			// Ends the strike as soon as a switch window opens, with the next index taken from the
			// current skill's ComboHitValue.
			_nextAttackIdx = _owner.CurSkill.ComboHitValue;
			_attackCanSwitch = true;
			_shouldGotoNextHit = true;
			AttackEnd();
		}
	}

	public override void AttackQuit()
	{
		base.AttackQuit();
		_ownerAC.agtAnim.LoopCountEnabled = false;
	}

	protected override void AniOver()
	{
		// During DASH the end of an animation is ignored; only the STRIKE animation ends the
		// attack here.
		if (_curState == AttackBlinkCombo.STATE.STRIKE)
		{
			_nextAttackIdx = _owner.CurSkill.ComboHitValue;
			_shouldGotoNextHit = true;
			_attackCanSwitch = true;
			AttackEnd();
		}
	}

	/// <summary>
	/// Counts the hit before the dash and reports progress as a fraction: for example, hit 3 of a
	/// max of 10 sends 0.3. The next target is cleared, so the following entry picks again. The
	/// owner is hidden and moved manually toward the point at _dashSpeed.
	/// </summary>
	private void BlinkDash()
	{
		_ownerAINormal.BlinkHitTargetCount++;
		ManagerEventDispatcher.SendCommonMsg("UIBATTLEPROGRESSCHANGE", new object[]
		{
			(float)_ownerAINormal.BlinkHitTargetCount / (float)_ownerAINormal.BlinkTargetCountMax
		});
		_ownerAINormal.BlinkNextTarget = null;
		Vector3 vector = _targetPos - _owner.ACOwner.ThisTransform.position;
		_owner.ACOwner.ACRotateTo(vector, -1f, true, true);
		_owner.ACOwner.ACSetMoveMode(MoveAgent.MOVE_MODE.BY_MOVE_MANUAL);
		_owner.MoveByDirection(vector, _dashSpeed, 10f);
		_owner.ACOwner.ACPlayAnimation(AnimHash.BLINKDASH, 0f);
		_owner.ACOwner.ACDisplay(false);
		_mmEffectMap.PlayEffect(_dashFX, _owner.ACOwner, _baseTimeCounter, string.Empty);
	}

	/// <summary>
	/// Ends the attack and still requests the next hit, so the combo chain moves on once the hit
	/// limit is reached.
	/// </summary>
	private void GoToBlinkEnd()
	{
		_shouldGotoNextHit = true;
		_attackCanSwitch = true;
		AttackEnd();
	}
}

/*
 * Opening stage of the blink sequence, which sets up the blink state held on the AI and read by
 * the later blink stages. Entry clears the valid-target dictionary and list, the next position and
 * target, the hit count and the owner's selection index, and copies this attack's target-count
 * limits to the AI. While the attack runs, each bullet hit records its target once in the
 * dictionary and list. Until a next target is set, each update polls a click or tap and raycasts
 * to let the player pick one of the recorded targets. Attack and direction keys are swallowed.
 */
using UnityEngine;
using animatorhashes;

public class AttackBlinkBegin : AttackNormal
{
	/// <summary>
	/// Counts down to zero between accepted clicks or taps, so input is read at most once per
	/// _selectCD seconds.
	/// </summary>
	private float _selectCDTimer;

	public float _selectCD = 0.1f;

	public int _blinkTargetCountMax = 10;

	public int _blinkTargetCountMin = 5;

	public override void AttackEnter()
	{
		base.AttackEnter();
		_ownerAINormal.BlinkValidTargetDict.Clear();
		_ownerAINormal.BlinkValidTargetList.Clear();
		_ownerAINormal.BlinkNextPos = Vector3.zero;
		_selectCDTimer = 0f;
		_ownerAINormal.BlinkTargetCountMax = _blinkTargetCountMax;
		_ownerAINormal.BlinkTargetCountMin = _blinkTargetCountMin;
		_ownerAINormal.BlinkNextTarget = null;
		_ownerAINormal.BlinkHitTargetCount = 0;
		_owner.CurSelectTargetIndex = 0;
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
		// Reacts to a held mouse button or to a touch that has just ended.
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
				// Accepts only a live controller of another faction that was already recorded by a
				// bullet hit, matched by LogName.
				if (component != null && component.IsAlive && component.Faction != _owner.ACOwner.Faction && _ownerAINormal.BlinkValidTargetDict.ContainsKey(component.LogName))
				{
					_ownerAINormal.BlinkNextTarget = component;
				}
			}
			// The cooldown restarts after every read input, whether the ray hit a valid target or
			// not.
			_selectCDTimer = _selectCD;
		}
	}

	public override void AttackUpdate()
	{
		base.AttackUpdate();
		if (_ownerAINormal.BlinkNextTarget == null)
		{
			UpdateSelectEnemy();
		}
	}

	public override void AttackEnd()
	{
		base.AttackEnd();
	}

	public override void AttackQuit()
	{
		base.AttackQuit();
	}

	public override void OnBulletHit(EWBullet bullet, ActionController target)
	{
		// Keyed by LogName, so a target hit several times appears once in both the dictionary and
		// the list.
		if (!_ownerAINormal.BlinkValidTargetDict.ContainsKey(target.LogName))
		{
			_ownerAINormal.BlinkValidTargetDict[target.LogName] = target;
			_ownerAINormal.BlinkValidTargetList.Add(target);
		}
	}

	public override bool AttackKeyEvent(EW_KEY_BIND ekb, bool isPress)
	{
		// Returning true consumes the key, so attack keys do nothing during this stage.
		return true;
	}

	public override bool DirectionKeyEvent(Vector3 direction, bool isPress)
	{
		return true;
	}

	public override bool InitSkillData(SkillData skillData, AIAgent owner)
	{
		if (base.InitSkillData(skillData, owner))
		{
			// Both parameters must be positive to override the defaults; for example 3.0 and 8.0
			// give min 3 and max 8, and any fraction is truncated.
			if (skillData.CurLevelConfig._para1Value > 0f && skillData.CurLevelConfig._para2Value > 0f)
			{
				_blinkTargetCountMin = (int)skillData.CurLevelConfig._para1Value;
				_blinkTargetCountMax = (int)skillData.CurLevelConfig._para2Value;
			}
			return true;
		}
		return false;
	}
}

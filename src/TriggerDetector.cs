/*
 * Runs one level trigger volume. Init builds a trigger BoxCollider on the "Trigger" layer from the
 * level data and leaves the object active only for default triggers. When the player enters, the
 * collider is disabled and the coroutine chosen by _callbackType runs. That coroutine asks
 * LevelManager to spawn for this trigger and waits for equal finish and total counts or for
 * _delayTime. It then reports completion, deactivates this trigger and activates and marks its
 * linked next triggers. TriggerAnalyse calls Init and then SetNextTriggers on every detector.
 */
using Zenmetor.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TriggerDetector : MonoBehaviour
{
	public enum TriggerCallback
	{
		TheseEnemyDown,
		AllEnemyDown,
		GoThrough,
		PassLevel
	}

	/// <summary>
	/// Signature shared by the four detect coroutines so the Detector property can choose one.
	/// </summary>
	public delegate IEnumerator detect();

	public TriggerCallback _callbackType;

	public float _delayTime;

	public bool _delayBorn;

	/// <summary>
	/// _spawnLimit and _curSpawnCount are public state that this class only stores; nothing here
	/// compares them.
	/// </summary>
	public int _spawnLimit;

	public int _curSpawnCount;

	public int _id;

	public bool _default;

	public TriggerDetector[] _nextTriggers;

	/// <summary>
	/// This class never writes these counts; the enemy-down coroutines compare them each frame and
	/// finish once they are equal.
	/// </summary>
	public int _totalCount;

	public int _finishCount;

	protected Transform _transform;

	protected GameObject _gameObject;

	protected Collider _collider;

	/// <summary>
	/// The array order matches the enum order (TheseEnemyDown=0 to PassLevel=3). A condition value
	/// outside 0..3 from the data makes the index throw.
	/// </summary>
	public TriggerDetector.detect Detector
	{
		get
		{
			TriggerDetector.detect[] detectors = new TriggerDetector.detect[]
			{
				new TriggerDetector.detect(this.detect_TheseEnemyDown),
				new TriggerDetector.detect(this.detect_AllEnemyDown),
				new TriggerDetector.detect(this.detect_GoThrough),
				new TriggerDetector.detect(this.detect_PassLevel)
			};
			return detectors[(int)this._callbackType];
		}
	}

	private void Awake()
	{
		this._transform = base.transform;
		this._gameObject = base.gameObject;
		// Usually null here, since Init adds the BoxCollider afterwards and stores it in
		// _collider.
		this._collider = base.gameObject.GetComponent<Collider>();
	}

	public void OnTriggerEnter(Collider other)
	{
		ActionController aCByCollider = ActionControllerManager.Instance.GetACByCollider(other);
		// Only the player triggers; other colliders and colliders without an ActionController are
		// ignored.
		if (aCByCollider != null && aCByCollider.IsPlayer)
		{
			if (Singleton<UIIndicatorManager>.Instance != null)
			{
				Singleton<UIIndicatorManager>.Instance.DeactiveTriggerIndicator();
			}
			InteractiveElementsManager.Instance.OnEnemyTriggerEvent(ConditionData.EnemyTriggerEvents.OnExecute, this._id);
			// Turning the collider off stops a second entry from starting the coroutine again.
			this._collider.enabled = false;
			base.StartCoroutine(this.Detector());
		}
	}

	public void Init(Hashtable info)
	{
		this._id = Convert.ToInt32(info[TriggerAnalyse.TIDKey]);
		Vector3 localPosition = TriggerAnalyse.ArrayListToVector3(info[TriggerAnalyse.TPosKey] as ArrayList);
		Vector3 arrayListToVector = TriggerAnalyse.ArrayListToVector3(info[TriggerAnalyse.TBoxColliderSizeKey] as ArrayList);
		float rotationY = (float)((double)info[TriggerAnalyse.TRotKey]);
		// TPos is applied as a world position, and the collider is sized by TBCSize only; no
		// center is set.
		this._transform.position = localPosition;
		BoxCollider boxCollider = this._gameObject.AddComponent<BoxCollider>();
		boxCollider.size = arrayListToVector;
		boxCollider.isTrigger = true;
		this._collider = boxCollider;
		this._gameObject.layer = LayerMask.NameToLayer("Trigger");
		this._transform.eulerAngles = new Vector3(0f, rotationY, 0f);
		// Optional keys keep the field defaults when absent: 0 delay, no delayed spawn, limit 0,
		// condition TheseEnemyDown.
		if (info.ContainsKey(TriggerAnalyse.TDelayTimeKey))
		{
			this._delayTime = (float)Convert.ToDouble(info[TriggerAnalyse.TDelayTimeKey]);
		}
		if (info.ContainsKey(TriggerAnalyse.TDelayBornKey))
		{
			this._delayBorn = Convert.ToBoolean(info[TriggerAnalyse.TDelayBornKey]);
		}
		if (info.ContainsKey(TriggerAnalyse.TSpawnLimit))
		{
			this._spawnLimit = Convert.ToInt32(info[TriggerAnalyse.TSpawnLimit]);
		}
		if (info.ContainsKey(TriggerAnalyse.TConditionKey))
		{
			this._callbackType = (TriggerDetector.TriggerCallback)Convert.ToInt32(info[TriggerAnalyse.TConditionKey]);
		}
		this._default = false;
		if (info.ContainsKey(TriggerAnalyse.TDefaultKey))
		{
			this._default = Convert.ToBoolean(info[TriggerAnalyse.TDefaultKey]);
		}
		// Non-default triggers stay inactive until a preceding trigger activates them in
		// GoNextTrigger.
		base.gameObject.SetActive(this._default);
		if (this._default && Singleton<UIIndicatorManager>.Instance != null)
		{
			Singleton<UIIndicatorManager>.Instance.ActiveTriggerIndicator(base.transform.position);
		}
	}

	/// <summary>
	/// Each listed id resolves to the first detector with that _id. An id with no match leaves a
	/// null slot that GoNextTrigger skips.
	/// </summary>
	public void SetNextTriggers(ArrayList nextTriggers, List<TriggerDetector> triggers)
	{
		this._nextTriggers = new TriggerDetector[nextTriggers.Count];
		for (int i = 0; i < nextTriggers.Count; i++)
		{
			int nextId = Convert.ToInt32(nextTriggers[i]);
			foreach (TriggerDetector current in triggers)
			{
				if (current._id == nextId)
				{
					this._nextTriggers[i] = current;
					break;
				}
			}
		}
	}

	public void GoNextTrigger()
	{
		// Deactivating this object also stops the running detect coroutine at its next resume
		// point.
		base.gameObject.SetActive(false);
		InteractiveElementsManager.Instance.OnEnemyTriggerEvent(ConditionData.EnemyTriggerEvents.OnComplete, this._id);
		if (this._nextTriggers != null)
		{
			TriggerDetector[] nextTriggers = this._nextTriggers;
			for (int i = 0; i < nextTriggers.Length; i++)
			{
				TriggerDetector triggerDetector = nextTriggers[i];
				if (triggerDetector == null)
				{
					continue;
				}
				triggerDetector.gameObject.SetActive(true);
				if (Singleton<UIIndicatorManager>.Instance != null)
				{
					Singleton<UIIndicatorManager>.Instance.ActiveTriggerIndicator(triggerDetector.transform.position);
				}
				// Reaching a PassLevel trigger marks the kill-all-enemies task as complete in the
				// task tips.
				if (triggerDetector._callbackType == TriggerDetector.TriggerCallback.PassLevel && Singleton<UITaskTips>.Instance != null)
				{
					Singleton<UITaskTips>.Instance.CompleteTask(ConditionData.EndLevelConditions.KillAllEnemies);
				}
			}
		}
	}

	private IEnumerator detect_TheseEnemyDown()
	{
		LevelManager.Instance.SpawnEnemyTrigger(base.gameObject.name, this);
		// If the counts already match at the first check, for example both 0, the trigger
		// completes in the same frame without yielding.
		while (true)
		{
			if (this._finishCount == this._totalCount)
			{
				break;
			}
			yield return null;
		}
		LevelManager.Instance.FinishTrigger(this._id);
		this.GoNextTrigger();
		yield break;
	}

	private IEnumerator detect_AllEnemyDown()
	{
		LevelManager.Instance.SpawnEnemyTrigger(base.gameObject.name, this);
		while (true)
		{
			if (this._finishCount == this._totalCount)
			{
				break;
			}
			yield return null;
		}
		LevelManager.Instance.FinishTrigger(this._id);
		this.GoNextTrigger();
		yield break;
	}

	/// <summary>
	/// GoThrough and PassLevel wait out _delayTime in frame steps: 1.5 s at 60 fps takes about 90
	/// frames, and a delay of 0 finishes at once.
	/// </summary>
	private IEnumerator detect_GoThrough()
	{
		LevelManager.Instance.SpawnEnemyTrigger(base.gameObject.name, this);
		float timer = 0f;
		while (timer < this._delayTime)
		{
			timer += Time.deltaTime;
			yield return null;
		}
		LevelManager.Instance.FinishTrigger(this._id);
		this.GoNextTrigger();
		yield break;
	}

	private IEnumerator detect_PassLevel()
	{
		LevelManager.Instance.SpawnEnemyTrigger(base.gameObject.name, this);
		float timer = 0f;
		while (timer < this._delayTime)
		{
			timer += Time.deltaTime;
			yield return null;
		}
		LevelManager.Instance.FinishTrigger(this._id);
		this.GoNextTrigger();
		// These run in the same step after GoNextTrigger has deactivated this object; with no
		// yield between, the deactivation does not cut them off.
		LevelManager.Instance.FinishLevel();
		InteractiveElementsManager.Instance.CheckConditionsByLevelCondition(ConditionData.EndLevelConditions.KillAllEnemies);
		yield break;
	}
}

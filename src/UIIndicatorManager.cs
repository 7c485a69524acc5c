using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Battle scene edge indicators: an arrow at the screen border points to each enemy that is out of
/// view, and one to the trigger the player should go to next. Enemy arrows come from a pool of
/// children of this object; an arrow goes back to the pool when its enemy is gone or inactive.
/// </summary>
public class UIIndicatorManager : Singleton<UIIndicatorManager>
{
	public GameObject _enemyIndicatorPrefab = null;
	public GameObject _triggerIndicatorPrefab = null;
	public Camera _mainCamera = null;
	public Camera _uiCamera = null;
	/// <summary>Distance of the arrows from the screen border, in viewport units.</summary>
	public float _edgeMargin = 0.05f;

	private class Indicator
	{
		public GameObject _go;
		public Transform _target;
	}

	private List<Indicator> _enemyIndicators = new List<Indicator>();
	private GameObject _triggerIndicator = null;
	private bool _triggerActive = false;
	private Vector3 _triggerPos;

	/// <summary>
	/// Makes sure at least count enemy arrows exist; arrows in use stay as they are.
	/// </summary>
	public void InitIndicatorPool(int count)
	{
		while (_enemyIndicators.Count < count)
		{
			_enemyIndicators.Add(NewIndicator(_enemyIndicatorPrefab));
		}
	}

	/// <summary>
	/// Hides every arrow and frees the enemy ones.
	/// </summary>
	public void Cleanup()
	{
		foreach (Indicator indicator in _enemyIndicators)
		{
			Release(indicator);
		}
		DeactiveTriggerIndicator();
	}

	/// <summary>
	/// Points a free arrow (a new one when the pool is used up) at the enemy.
	/// </summary>
	public void ActiveEnemyIndicator(Transform target)
	{
		if (target == null)
		{
			return;
		}
		Indicator free = null;
		foreach (Indicator indicator in _enemyIndicators)
		{
			if (indicator._target == target)
			{
				return;
			}
			if (free == null && indicator._target == null)
			{
				free = indicator;
			}
		}
		if (free == null)
		{
			free = NewIndicator(_enemyIndicatorPrefab);
			_enemyIndicators.Add(free);
		}
		free._target = target;
		UpdateIndicator(free._go, target.position);
	}

	/// <summary>
	/// Points the trigger arrow at pos; it replaces the previous trigger.
	/// </summary>
	public void ActiveTriggerIndicator(Vector3 pos)
	{
		if (_triggerIndicator == null)
		{
			_triggerIndicator = NewIndicator(_triggerIndicatorPrefab)._go;
		}
		_triggerActive = true;
		_triggerPos = pos;
		UpdateIndicator(_triggerIndicator, pos);
	}

	public void DeactiveTriggerIndicator()
	{
		_triggerActive = false;
		if (_triggerIndicator != null)
		{
			_triggerIndicator.SetActive(false);
		}
	}

	void LateUpdate()
	{
		foreach (Indicator indicator in _enemyIndicators)
		{
			if (indicator._target == null)
			{
				continue;
			}
			if (!indicator._target.gameObject.activeInHierarchy)
			{
				Release(indicator);
				continue;
			}
			UpdateIndicator(indicator._go, indicator._target.position);
		}
		if (_triggerActive)
		{
			UpdateIndicator(_triggerIndicator, _triggerPos);
		}
	}

	private Indicator NewIndicator(GameObject prefab)
	{
		GameObject go = prefab != null ? NGUITools.AddChild(gameObject, prefab) : NGUITools.AddChild(gameObject);
		go.SetActive(false);
		Indicator indicator = new Indicator();
		indicator._go = go;
		return indicator;
	}

	private void Release(Indicator indicator)
	{
		indicator._target = null;
		if (indicator._go != null)
		{
			indicator._go.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the arrow at the screen border in the direction of worldPos, turned to point at it, or
	/// hides it while worldPos is in view.
	/// </summary>
	private void UpdateIndicator(GameObject go, Vector3 worldPos)
	{
		if (go == null)
		{
			return;
		}
		if (!CheckCameras())
		{
			go.SetActive(false);
			return;
		}
		Vector3 vp = _mainCamera.WorldToViewportPoint(worldPos);
		if (vp.z > 0f && vp.x >= 0f && vp.x <= 1f && vp.y >= 0f && vp.y <= 1f)
		{
			go.SetActive(false);
			return;
		}
		// From the centre of the view; a point behind the camera projects mirrored.
		Vector2 dir = new Vector2(vp.x - 0.5f, vp.y - 0.5f);
		if (vp.z < 0f)
		{
			dir = -dir;
		}
		if (dir.sqrMagnitude < 1e-6f)
		{
			dir = new Vector2(0f, -1f);
		}
		float half = 0.5f - _edgeMargin;
		float scale = half / Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
		Vector3 edge = new Vector3(0.5f + dir.x * scale, 0.5f + dir.y * scale, 0f);
		go.SetActive(true);
		go.transform.position = _uiCamera.ViewportToWorldPoint(edge);
		go.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
	}

	private bool CheckCameras()
	{
		if (_mainCamera == null && CameraController.Instance != null)
		{
			_mainCamera = CameraController.Instance.MainCamera;
		}
		if (_uiCamera == null && UIManager.Instance != null && UIManager.Instance._uiNodeRoot != null)
		{
			_uiCamera = UIManager.Instance._uiNodeRoot.camera;
		}
		return _mainCamera != null && _uiCamera != null;
	}
}

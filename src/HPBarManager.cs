/*
 * Keeps a pool of HP bars that float over the ActionControllers in a level. Bars are found by
 * their target and made on demand by OnHpChange or AddBossHUD. Unused bars are reused before a new
 * one is built from the prefab. Each bar is placed by projecting its world point through the main
 * camera onto the UI camera, when the "HPBAR_UPDATEALL" event is dispatched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HPBarManager : MonoBehaviour
{
	private const int _keepCountMax = 10;

	public GameObject _HPBarPrefab;

	public Camera _mainCamera;

	public Camera _uiCamera;

	public Vector3 _hpBarPosOffset;

	public Color[] _targetHpBarColors;

	private static HPBarManager _instance;

	private GameObject _myObj;

	private List<HPBarInfo> _HPBarList = new List<HPBarInfo>();

	public static HPBarManager Instance
	{
		get
		{
			// Falls back to a scene search when Awake has not yet run.
			if (_instance == null)
			{
				_instance = (UnityEngine.Object.FindObjectOfType(typeof(HPBarManager)) as HPBarManager);
			}
			return _instance;
		}
	}

	private void Awake()
	{
		_instance = this;
		_myObj = base.gameObject;
	}

	/// <summary>
	/// Polls every 0.2 seconds until both cameras are set. It only looks them up while the level
	/// state is InLevel.
	/// </summary>
	private IEnumerator CheckCameras()
	{
		while (_mainCamera == null || _uiCamera == null)
		{
			if (LevelManager.Instance != null && LevelManager.Instance.LevelState == LevelManager.LevelStates.InLevel)
			{
				if (_mainCamera == null)
				{
					_mainCamera = CameraController.Instance.MainCamera;
				}
				if (_uiCamera == null)
				{
					_uiCamera = UIManager.Instance._uiNodeRoot.camera;
				}
				if (_mainCamera != null && _uiCamera != null)
				{
					break;
				}
			}
			yield return new WaitForSeconds(0.2f);
		}
	}

	private void OnEnable()
	{
		ManagerEventDispatcher.RegCommon("HPBAR_UPDATEALL", UpdateAll);
		StartCoroutine(CheckCameras());
	}

	private void OnDisable()
	{
		ManagerEventDispatcher.UnRegCommon("HPBAR_UPDATEALL", UpdateAll);
		// Both cameras are cleared, even ones set in the inspector, so the next OnEnable finds
		// them again through CheckCameras.
		_mainCamera = null;
		_uiCamera = null;
	}

	public HPBarInfo Find(ActionController ac)
	{
		foreach (HPBarInfo current in _HPBarList)
		{
			if (current.IsUsing && Equals(ac, current.TargetAc))
			{
				return current;
			}
		}
		return null;
	}

	public bool IsContains(ActionController ac)
	{
		foreach (HPBarInfo current in _HPBarList)
		{
			if (current.IsUsing && Equals(ac, current.TargetAc))
			{
				return true;
			}
		}
		return false;
	}

	public HPBarInfo Add(ActionController ac)
	{
		HPBarInfo result = null;
		// The result == null test keeps the first unused bar in the list. A new bar is built only
		// when every bar is in use.
		foreach (HPBarInfo current in _HPBarList)
		{
			if (result == null && !current.IsUsing)
			{
				result = current;
			}
		}
		if (result == null)
		{
			GameObject gameObject = NGUITools.AddChild(_myObj, _HPBarPrefab);
			result = gameObject.GetComponent<HPBarInfo>();
			_HPBarList.Add(result);
		}
		result.Init(ac);
		return result;
	}

	public void Remove(ActionController ac)
	{
		HPBarInfo bar = Find(ac);
		Remove(bar);
	}

	public void Remove(HPBarInfo bar)
	{
		if (bar != null)
		{
			bar.SetActive(false);
			// Once the pool holds 10 or more bars, a removed bar is destroyed instead of kept for
			// reuse. For example, with 12 bars one removal leaves 11.
			if (_HPBarList.Count >= 10)
			{
				DestroyOnHpBarInfo(bar);
			}
		}
	}

	public void OnHpChange(ActionController ac, float percentage)
	{
		HPBarInfo bar = Find(ac);
		if (bar == null)
		{
			bar = Add(ac);
		}
		bar.Refresh(percentage);
	}

	public void AddBossHUD(ActionController bossAC)
	{
		HPBarInfo bossBar = Find(bossAC);
		if (bossBar == null)
		{
			bossBar = Add(bossAC);
			bossBar.Show();
			// A boss bar is shown without its progress bar, and only the first time this is called
			// for that boss.
			bossBar._progressBar.gameObject.SetActive(value: false);
		}
	}

	public void UpdateOneHPBar(HPBarInfo bar)
	{
		if (bar.IsUsing && _mainCamera != null && _uiCamera != null)
		{
			// The bar's world point goes to main-camera viewport coordinates. z is zeroed, then
			// the UI camera turns that viewport point back into a world position for the bar.
			Vector3 vector = _mainCamera.WorldToViewportPoint(bar.BindingPos);
			vector.z = 0f;
			bar._gameobject.transform.position = _uiCamera.ViewportToWorldPoint(vector);
		}
	}

	public void UpdateHPBar()
	{
		if (LevelManager.Instance != null && LevelManager.Instance.LevelState == LevelManager.LevelStates.InLevel)
		{
			foreach (HPBarInfo current in _HPBarList)
			{
				UpdateOneHPBar(current);
			}
		}
	}

	private object[] UpdateAll(params object[] options)
	{
		UpdateHPBar();
		return null;
	}

	public void Clear()
	{
		// DestroyOnHpBarInfo removes index 0 on each pass, so the loop ends when the list is
		// empty.
		while (_HPBarList.Count > 0)
		{
			DestroyOnHpBarInfo(_HPBarList[0]);
		}
	}

	private void DestroyOnHpBarInfo(HPBarInfo bar)
	{
		_HPBarList.Remove(bar);
		UnityEngine.Object.Destroy(bar._gameobject);
		bar = null;
	}
}

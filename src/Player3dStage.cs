/*
 * Presents the current role's character model on a stage. Start makes sure a camera controller
 * exists and aims it at _targetTrans. InitPlayer spawns the role's prefab, and
 * PlaySelectAnimationAndGoNext plays its select animation, then calls a callback after a
 * role-specific delay. The role type indexes _player3dModelsPath, _player3dRotationY and the fixed
 * four-entry arrays, so each needs an entry for every role value used. Each DoGoNext also
 * increments a per-role counter stored in PlayerPrefs.
 */
using System;
using UnityEngine;
public class Player3dStage : MonoBehaviour 
{
	public Transform _targetTrans;
	public CameraBackground _cameraBackground;
	
	public string[] _warriorGearIds;
	
	public string[] _assassinGearIds;
	
	public string[] _mageGearIds;
	
	public string[] _paladinGearIds;
	
	[ObjectToPath(typeof(GameObject))]
	public string[] _player3dModelsPath;
	
	public float[] _player3dRotationY;
	
	GameObject _previewPlayer;
	float _startNextAnimationTime;
	Action _doNext;

	public void Start()
	{
		InitBackground();
	}
	
	void InitBackground()
	{
		// Creates a camera controller from the level's prefab path when none exists.
		if (CameraController.Instance == null)
		{
			GameObject cameraControllerObject = EWDataManager.Instance.LoadData(LevelManager.Instance._cameraControllerPath) as GameObject;
			Instantiate (cameraControllerObject);
		}

        CameraController.Instance.SetTarget(0, _targetTrans);
		_cameraBackground.PrepareBattleEndCamera();
		
		// On low graphics quality, the stage's particle effects child is turned off.
		if (GraphicQualityManager.graphicQuality == GraphicsQuality.Low)
		{
			GameObject particleEffects = this.transform.Find("level_root/env_root/particle_effects").gameObject;
			if (particleEffects)
			{
				particleEffects.SetActive(false);
			}
		}
	}
	
	public void InitPlayer()
	{
		// Clearing first keeps a single preview however often this is called.
		Clear();
		
		string prefabPath = _player3dModelsPath[(int)PlayerAccountManager.Instance.accountInfo.curRoleType];
		GameObject prefab = EWDataManager.Instance.LoadData(prefabPath) as GameObject;
		_previewPlayer = Instantiate(prefab) as GameObject;
		
		// Moves every mesh and skinned-mesh object, plus the root, to the Role layer; other
		// children keep their layer.
		MeshRenderer[] meshRenderers = _previewPlayer.GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < meshRenderers.Length; i++)
		{
			meshRenderers[i].gameObject.layer = (int)LayerTypes.Role;
		}
		SkinnedMeshRenderer[] skinnedMeshRenderers = _previewPlayer.GetComponentsInChildren<SkinnedMeshRenderer>();
		for (int i = 0; i < skinnedMeshRenderers.Length; i++)
		{
			skinnedMeshRenderers[i].gameObject.layer = (int)LayerTypes.Role;
		}
		_previewPlayer.layer = (int)LayerTypes.Role;
			
		_previewPlayer.transform.localPosition = Vector3.zero;
		_previewPlayer.transform.localRotation = Quaternion.Euler(0, _player3dRotationY[(int)PlayerAccountManager.Instance.accountInfo.curRoleType], 0);
	}
	
	public void Clear()
	{
		if (_previewPlayer != null)
		{
			Destroy(_previewPlayer);
			_previewPlayer = null;
		}
	}
	
	public void PlaySelectAnimation()
	{
		// Stores the start time so DoGoNext can subtract the time the animation has already
		// played.
		_startNextAnimationTime = Time.realtimeSinceStartup;
		// The fourth role has no select state, so nothing plays for it.
		string[] stateNames = new string[4] { "warrior_select", "assassin_select", "mage_select", string.Empty };
		EW_CONST.ROLETYPE roleType = PlayerAccountManager.Instance.accountInfo.curRoleType;
		if (stateNames[(int)roleType] != string.Empty)
		{
			Animator animator = _previewPlayer.GetComponent<Animator>();
			animator.Play(Animator.StringToHash("Base Layer." + stateNames[(int)roleType]));
		}
	}
	
	public void DoGoNext(Action doNext)
	{
		_doNext = doNext;
		EW_CONST.ROLETYPE roleType = PlayerAccountManager.Instance.accountInfo.curRoleType;
		float[] delayTimes = new float[4] { 1.1f, 1.1f, 1.1f, 0.1f };
		// The delay is the role's delay minus the real time elapsed since PlaySelectAnimation,
		// floored at 0. Example: 1.1 s with 0.4 s elapsed calls DoNext after 0.7 s.
		Invoke ("DoNext", Mathf.Max(0, delayTimes[(int)roleType] - (Time.realtimeSinceStartup - _startNextAnimationTime)));
		
		// The key is the role enum name plus a fixed suffix; a missing key starts at 0, so the
		// first choice stores 1.
		string oneChooseKey = roleType.ToString()+"ChooseCounter";
		int counter = 0;
		if (PlayerPrefs.HasKey(oneChooseKey))
		{
			counter = PlayerPrefs.GetInt(oneChooseKey);
		}
		counter ++;
		PlayerPrefs.SetInt(oneChooseKey, counter);
		PlayerPrefs.Save();
	
	}
	
	public void PlaySelectAnimationAndGoNext(Action doNext)
	{
		PlaySelectAnimation();
		DoGoNext(doNext);
	}
	
	/// <summary>
	/// Called by name through Invoke, so renaming it breaks the scheduled call.
	/// </summary>
	void DoNext()
	{
		if (_doNext != null)
		{
			_doNext();
		}
	}
}

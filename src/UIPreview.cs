/*
 * Builds and drives a 3D character preview for a UI screen. InitializePreview reads the actor's
 * data and assembles a character from its model and logic prefabs. It parents that character under
 * an anchor inside a preview-scene prefab placed beside this object, turns off its gameplay agents
 * and adds a booth. UpdatePreview later re-equips gear on the same character, OnDrag spins the
 * anchor, and MovePlayerToLeft or MovePlayerToRight slide the preview camera's viewport while
 * moving this object's box collider to match. CleanAll destroys the whole preview root, and
 * InitializePreview calls it first so only one preview exists at a time.
 */
using UnityEngine;

public class UIPreview : MonoBehaviour
{
	Transform _target;
	Transform _previewModalAnchor;

	GameObject _previewPlayer;
	GameObject _playerPrewRoot;
	GameObject _playerBoothObj;

	public Camera _playerCamera;

	/// <summary>
	/// Two full-size viewports offset by half a screen; moving between them shifts what the camera
	/// renders sideways by half the screen width.
	/// </summary>
	Rect _playerOnLeftRect = new Rect(-0.5f, 0.0f, 1.0f, 1.0f);
	Rect _playerOnRightRect = new Rect(0.5f, 0.0f, 1.0f, 1.0f);

	/// <summary>
	/// Vector3.zero doubles as "not yet recorded", so a camera whose original local position is
	/// exactly zero is treated as unrecorded.
	/// </summary>
	Vector3 _playerCameraOrigPos = Vector3.zero;
	public enum MenuTypes
	{
		Inventory,
		BattleResult,
	}

	MenuTypes _menuType;

	public void InitializePreview(EW_CONST.ROLETYPE roleType, string[] gearIds, MenuTypes menuType = MenuTypes.Inventory)
	{
		_menuType = menuType;

		CleanAll();

		ActorList actorList = EWDataManager.Instance.GetObjFromCache<ActorList>("Assets/Data/Actor/ActorList.asset");
		string actorId = RoleInfo.GetInventoryActorID(roleType);
		ActorInfo actorInfo = actorList.GetActorInfo(actorId);

		// Returning here leaves _previewPlayer null after CleanAll, so UpdatePreview and Update
		// then do nothing.
		if (actorInfo == null || actorInfo._acConfig == null)
		{
			return;
		}

		GameObject modelObj = null;
		// Loaded in both cases, but only the combined-skinned branch below uses it.
		ACAssetData ac = EWDataManager.Instance.LoadData(actorInfo._acConfig._basicConfig._skinnedObjDataPath) as ACAssetData;

		if (actorInfo._acConfig._basicConfig._combineSkinnedObj)
		{
			modelObj = EWDataManager.Instance.LoadData(ac._basePrefabPath) as GameObject;
		}
		else
		{
			modelObj = EWDataManager.Instance.LoadData(actorInfo._acConfig._basicConfig._modelPath) as GameObject;
		}
		GameObject logicObj = EWDataManager.Instance.LoadData(actorInfo._acConfig._basicConfig._logicPath) as GameObject;

		if (actorInfo._acConfig._basicConfig._combineSkinnedObj)
		{
			_previewPlayer = ActionController.CreateACSkinnedObject(ac, logicObj);
		}
		else
		{
			_previewPlayer = ActionController.CreateACObject(modelObj, logicObj);
		}


		string previewName = "Assets/UI/UINodes/3DModel/PlayerPreview/PlayerPreview.prefab";
		//motify: mission result page use another prefab
		if (_menuType == MenuTypes.BattleResult)
		{
			previewName = "Assets/UI/UINodes/3DModel/PlayerPreview/PlayerPreviewMissionResult.prefab";
		}

		GameObject objModel = EWDataManager.Instance.LoadData(previewName) as GameObject;
		_playerPrewRoot = Instantiate(objModel) as GameObject;
		objModel = null;
		_playerPrewRoot.name = "playerPrewRoot";

		// Local position and scale are read before reparenting and reapplied afterwards, so the
		// prefab's authored offsets become relative to the new parent.
		Vector3 pos = _playerPrewRoot.transform.localPosition;
		Vector3 scale = _playerPrewRoot.transform.localScale;
		_playerPrewRoot.transform.parent = transform.parent;
		_playerPrewRoot.transform.localPosition = pos;
		_playerPrewRoot.transform.localScale = scale;

		// The camera is found by its child name "Camera", and GetAnchorPos finds the anchor
		// through the root name set above, so both names must match the prefab.
		_playerCamera = _playerPrewRoot.transform.FindChild("Camera").camera;
		Transform rootPos = _playerPrewRoot.transform.FindChild("PlayerAnchor/anchor");
		rootPos.localRotation = Quaternion.identity;

		_previewPlayer.transform.parent = rootPos;
		_previewPlayer.transform.localPosition = Vector3.zero;
		_previewPlayer.transform.localScale = Vector3.one;
		_previewPlayer.transform.localRotation = Quaternion.identity;

		ActionController ac1 = _previewPlayer.GetComponent<ActionController>();
		// Instantiate gives this preview its own copy of the config, so setting gearIdList does
		// not touch the cached actor asset.
		ac1.ACDataConfig = Instantiate(actorInfo._acConfig) as ACDataConfig;
		ac1.ACDataConfig.gearIdList = gearIds;
		ac1.ACDataConfig._isPrefab = true;
		//AC原本自带的AI全部禁用
		(_previewPlayer.GetComponentInChildren<AINormalWarrior>()).enabled = false;
		(_previewPlayer.GetComponentInChildren<MoveAgent>()).enabled = false;
		(_previewPlayer.GetComponentInChildren<DiscoverAgent>()).enabled = false;
		(_previewPlayer.GetComponentInChildren<NetworkAgent>()).enabled = false;
		(_previewPlayer.GetComponentInChildren<PassiveSkillAgent>()).enabled = false;

		(_previewPlayer.GetComponentInChildren<CountAgent>()).enabled = false;

		GameObject obj = EWDataManager.Instance.LoadData("Assets/UI/UINodes/3DModel/PlayerBooth/other_booth.prefab") as GameObject;
		_playerBoothObj = Instantiate(obj) as GameObject;
		pos = _playerBoothObj.transform.localPosition;
		scale = _playerBoothObj.transform.localScale;
		Quaternion rot = _playerBoothObj.transform.localRotation;
		_playerBoothObj.transform.parent = rootPos;
		_playerBoothObj.transform.localPosition = pos;
		_playerBoothObj.transform.localScale = scale;
		_playerBoothObj.transform.localRotation = rot;

		// Runs after the character and booth are parented under the root, so they take this
		// object's layer as well.
		ChangePlayerLayer();
		GetAnchorPos();
	}

	public void UpdatePreview(string[] gearIds)
	{
		if (_previewPlayer == null)
		{
			return;
		}

		ActionController ac1 = _previewPlayer.GetComponent<ActionController>();
		if (ac1 == null)
		{
			return;
		}

		Singleton<MaterialManager>.Instance.ReleaseAll();

		ac1.ACDataConfig.gearIdList = gearIds;
		ac1.ToEquipAllEquipments();
	}

	public void CleanAll()
	{
		if (_playerPrewRoot != null)
		{
			Object.DestroyImmediate(_playerPrewRoot);

			_playerPrewRoot = null;
			_previewPlayer = null;
			_playerBoothObj = null;
		}
	}

	public void FaceToCamera()
	{
		if (_target != null)
		{
			// LookAt may tilt the anchor; keeping only the yaw turns the model around its vertical
			// axis toward the camera.
			_target.LookAt(_playerCamera.transform.position);
			float y = _target.transform.localRotation.eulerAngles.y;

			_target.transform.localRotation = Quaternion.Euler(0.0f, y, 0.0f);
		}
	}

	public void SetPlayerOffset(Vector3 offset)
	{
		if (_playerCameraOrigPos == Vector3.zero)
		{
			_playerCameraOrigPos = _playerCamera.transform.localPosition;
		}
		_playerCamera.transform.localPosition += offset;
	}

	public void ResetPlayerOffset()
	{
		if ((_playerCameraOrigPos != Vector3.zero) && (null != _playerCamera))
		{
			_playerCamera.transform.localPosition = _playerCameraOrigPos;
		}
	}

	struct AnimParam
	{
		public float animLength;
		public Rect from;
		public Rect to;

		public AnimParam(float animLength, Rect from, Rect to)
		{
			this.animLength = animLength;
			this.from = from;
			this.to = to;
		}
	}

	public void MovePlayerToLeft(float animLength)
	{
		// Stopping by name halts any slide still running, so two coroutines never write
		// camera.rect at once; the string form of StartCoroutine is what makes this stop work.
		StopCoroutine("MovePlayerCo");
		StartCoroutine("MovePlayerCo", new AnimParam(animLength, _playerOnRightRect, _playerOnLeftRect));

		BoxCollider bcollider = collider as BoxCollider;
		Vector3 center = bcollider.center;
		// Shifts the touch box left by half its width; for example, size.x 800 gives center.x
		// -400.
		center.x = -bcollider.size.x / 2.0f;
		bcollider.center = center;
	}

	public void MovePlayerToRight(float animLength)
	{
		StopCoroutine("MovePlayerCo");
		StartCoroutine("MovePlayerCo", new AnimParam(animLength, _playerOnLeftRect, _playerOnRightRect));

		BoxCollider bcollider = collider as BoxCollider;
		Vector3 center = bcollider.center;
		center.x = bcollider.size.x / 2.0f;
		bcollider.center = center;
	}

	System.Collections.IEnumerator MovePlayerCo(AnimParam animParam)
	{
		float duration = animParam.animLength;
		Rect start = animParam.from;
		Rect end = animParam.to;

		// A zero or negative duration jumps straight to the end rect, which also avoids dividing
		// by zero below.
		if (duration <= 0.0f)
		{
			_playerCamera.rect = end;
			yield break;
		}

		_playerCamera.rect = start;
		float percent = 0.0f;
		while (true)
		{
			// The clamp makes the last frame land exactly on the end rect. For example, with
			// duration 0.5 and deltaTime 0.1, percent goes 0, 0.2, ..., 1.0 and then the loop
			// breaks.
			percent = Mathf.Min(percent, 1.0f);
			// The step is computed before the yield, so each advance uses the previous frame's
			// deltaTime.
			float delta = Time.deltaTime / duration;

			Rect rect = new Rect(start.x + (end.x - start.x) * percent, start.y + (end.y - start.y) * percent,
				start.width + (end.width - start.width) * percent, start.height + (end.height - start.height) * percent);
			_playerCamera.rect = rect;

			if (percent >= 1.0f)
			{
				break;
			}

			yield return new WaitForEndOfFrame();
			percent += delta;
		}
	}

	void ChangePlayerLayer()
	{
		NGUITools.SetLayer(_playerPrewRoot, this.gameObject.layer);
	}


	void GetAnchorPos()
	{
		// Relies on the preview root being a sibling named "playerPrewRoot". _target is the same
		// anchor the character and booth sit under, so rotating it turns both together.
		_target = transform.parent.FindChild("playerPrewRoot/PlayerAnchor/anchor");
		_previewModalAnchor = transform.parent.FindChild("playerPrewRoot/PlayerAnchor");
	}

	void AutoFitPreviewMode()
	{
		// For example, 1920x1080 gives 1.78 and x -3.12, while 1024x768 gives 1.33 and x -2.57; y
		// and z are kept.
		float aspecRatio = (float)Screen.width / (float)Screen.height;
		Vector3 playerModelAnchorPosition = _previewModalAnchor.localPosition;

		if (aspecRatio >= 1.77f)
		{
			_previewModalAnchor.localPosition = new Vector3(-3.12f, playerModelAnchorPosition.y, playerModelAnchorPosition.z);
		}
		else if (aspecRatio >= 1.49f)
		{
			_previewModalAnchor.localPosition = new Vector3(-2.81f, playerModelAnchorPosition.y, playerModelAnchorPosition.z);

		}
		else
		{
			_previewModalAnchor.localPosition = new Vector3(-2.57f, playerModelAnchorPosition.y, playerModelAnchorPosition.z);
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (_target != null)
		{
			// A horizontal drag of delta.x pixels yaws the anchor by -delta.x degrees; vertical
			// drag is ignored.
			_target.Rotate(new Vector3(0.0f, -delta.x, 0.0f), Space.Self);
		}
	}

	public void CleanPlayer()
	{
		// Only the character and booth are removed, and the root and camera stay. Destroy takes
		// effect at the end of the frame, unlike the DestroyImmediate in CleanAll.
		Destroy(this._previewPlayer);
		Destroy(this._playerBoothObj);
		this._previewPlayer = null;
		this._playerBoothObj = null;
	}

	void Update()
	{
		if (_previewPlayer != null)
		{
			// Resetting every frame keeps animation or movement from drifting the character off
			// its anchor.
			_previewPlayer.transform.localPosition = Vector3.zero;
		}
	}
}

/*
 * Drives a Unity camera rig in LateUpdate by blending a stack of camera configurations, each
 * holding a weight and its own four target slots. Handlers registered with ManagerEventDispatcher
 * in Awake, and unregistered in OnDestroy, push, pop and retarget stack entries, and start boss
 * path curves and shake animations. Each frame UpdateInternal advances the top entry's weight,
 * derives each lower weight from the entry above it, and drops entries that reach zero. It then
 * lerps position, focus and field of view toward each entry's output, and speed curves cap how far
 * the rig and its focus move per frame. Freeze halts both the per-frame update and SetTarget.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraController : MonoBehaviour {
    private class Logger : LoggerSingleton<CameraController.Logger>
    {
        public Logger()
        {
            SetLoggerName("CameraController");
        }
    }

	/// <summary>
	/// Maps the distance the rig wants to move this frame to the largest distance allowed;
	/// UpdatePositionAndFocus keeps whichever is smaller, the curve value or the real distance.
	/// </summary>
	public AnimationCurve		_cameraSpeedCurve;
	/// <summary>
	/// Same per-frame cap as _cameraSpeedCurve, applied to how far the focus point may travel.
	/// </summary>
	public AnimationCurve		_targetSpeedCurve;
	public Camera				_coreCamera;
	/// <summary>
	/// Rotated with LookAt toward the blended focus, so the rig position and the view direction are
	/// set separately.
	/// </summary>
	public Transform			_focusPoint;

	/// <summary>
	/// Created in Awake only when the core camera carries an Animation component; when it is null,
	/// shake requests do nothing.
	/// </summary>
	CameraController.CameraAnimation _cameraAnimation;
	/// <summary>
	/// Looked up among the children in Awake, and only when a core camera is assigned.
	/// </summary>
	CameraPathCurve				_cameraPathCurve;
    ReflectionController        _reflectCtrl;

	Transform _transform;
	/// <summary>
	/// The point the rig looked at after the last update; it starts as the rig's forward vector and
	/// is passed back to every camera config as the previous focus.
	/// </summary>
	Vector3 _focusLastFrame;
	bool _isFreezed;

	static int MAX_TARGETS = 4;

	/// <summary>
	/// Base targets used while the stack is empty; PushCamera passes this array to the camera being
	/// pushed, and slot 0 fills any entry whose own slot 0 is empty.
	/// </summary>
	Transform[] _targets = new Transform[MAX_TARGETS];
    /// <summary>
    /// Blend toward the speed-limited result: 1 uses the capped value fully, 0 ignores the speed
    /// curves.
    /// </summary>
    public static float _smoothFactorPos      = 1f;
    public static float _smoothFactorFocus    = 1f;
	

	/// <summary>
	/// The last element is the top; only its weight is advanced directly, and the weights below it
	/// are derived.
	/// </summary>
	List<CameraController.CameraElement> _cameraStack = new List<CameraController.CameraElement>();

    /// <summary>
    /// When true, entries still blend the field of view but leave position and focus alone.
    /// </summary>
    public bool PauseForcus { get; set; }
	/// <summary>
	/// Set by CAMERA_PUSH events and re-pushed by ResetToColliderCamera.
	/// </summary>
	EWCamera _lastColliderTriggerCamera = null;

    public Camera MainCamera
    {
        get { return _coreCamera; }
    }

    public ReflectionController ReflectCtrl
    {
        get { return _reflectCtrl; }
    }

	public Vector3 FocusLastFrame {
		get { return _focusLastFrame; }
	}

	public bool IsFreezed {
		get { return _isFreezed; }
	}
    
    /// <summary>
    /// num must be 0 to 3 or the array index throws; the write goes to the top entry when one
    /// exists, otherwise to the base targets.
    /// </summary>
    public void SetTarget( int num, Transform t ) {
        if( _isFreezed )
            return;
        if ( _cameraStack.Count > 0 )
			_cameraStack[_cameraStack.Count-1]._targets[num] = t;
		else
			_targets[num] = t;
	}

	static CameraController _instance;
	public static CameraController Instance {
		get { return _instance; }
    }

    public bool IsAIDebug = false;

	EW2Camera camConfigNormal;
	KCCamera camConfigKC;

	void Awake() {
		_instance = this;

		ManagerEventDispatcher.RegCommon("CAMERA_SETTARGET", OnEventSetTarget);
		ManagerEventDispatcher.RegCommon("CAMERA_UNSETTARGET", OnEventUnSetTarget);
		ManagerEventDispatcher.RegCommon("CAMERA_PUSH", onPushCamera);
		ManagerEventDispatcher.RegCommon("CAMERA_POP", onPopCamera);
        ManagerEventDispatcher.RegCommon("CAMERA_BOSS", onPushBossCamera);
		ManagerEventDispatcher.RegCommon("CAMERA_BOSS_OVER", onStopBossCamera);
		ManagerEventDispatcher.RegCommon("MoveCameraTo", onSetCameraPos);
		ManagerEventDispatcher.RegCommon("CAM_MEDUSA", OnEventMedusa);

		if (_coreCamera != null) {
            Animation anim = _coreCamera.GetComponent<Animation>();
            if( anim != null ) {
                // The default clip's name becomes the idle animation that StopShake returns to.
                _cameraAnimation = new CameraAnimation();
                _cameraAnimation.SetAnim(anim, anim.clip.name);
            }
            _cameraPathCurve = GetComponentInChildren<CameraPathCurve>();
		}

        _reflectCtrl = GetComponent<ReflectionController>();

		CreateCameraConfig();

		_transform = transform;
		// A direction vector used as the first focus point, so the first blend starts from a point
		// near the rig's origin.
		_focusLastFrame = _transform.forward;
	}


    void Start()
    {
		_coreCamera.backgroundColor = RenderSettings.fogColor;

        LevelLightInfo info = GameObject.FindObjectOfType<LevelLightInfo>();
        if (info != null)
        {
            // Battle levels shorten the far clip plane and, on iPhone or touch devices, scale the
            // normal camera's translation down to 0.8; EpicBoss levels extend the far clip plane
            // to 1500.
            if (info._shadowLOD == ShadowLOD.Battle)
            {
                _coreCamera.farClipPlane = 200;

                if (GameSettings.Instance.IsIphoneOrTouch())
                    EW2Camera._camTranslationFactor = 0.8f;
            }
            else if (info._shadowLOD == ShadowLOD.EpicBoss)
                _coreCamera.farClipPlane = 1500;
        }
    }

	/// <summary>
	/// Adds two new components on each call; they are only pushed by the AI debug branch of
	/// OnEventSetTarget.
	/// </summary>
	void CreateCameraConfig() {
		// -- normal
		camConfigNormal = gameObject.AddComponent<EW2Camera>();
        camConfigNormal.fieldOfView = 40;
        camConfigNormal.focusHeight = 0;
        camConfigNormal.duration = 2;
        camConfigNormal._translation = new Vector3(10, 10, -10);

		// -- kc
		camConfigKC = gameObject.AddComponent<KCCamera>();
        camConfigKC.fieldOfView = 33;
		camConfigKC.focusHeight = 1;
		camConfigKC.duration = 2;
		camConfigKC._distance = 10;
		camConfigKC._birdView = 4;
        camConfigKC._maxHeroEnemyDist = 80;
	}

	void OnDestroy() {
		_instance = null;

		ManagerEventDispatcher.UnRegCommon("CAMERA_SETTARGET", OnEventSetTarget);
		ManagerEventDispatcher.UnRegCommon("CAMERA_PUSH", onPushCamera);
		ManagerEventDispatcher.UnRegCommon("CAMERA_POP", onPopCamera);
		ManagerEventDispatcher.UnRegCommon("CAMERA_BOSS", onPushBossCamera);
		ManagerEventDispatcher.UnRegCommon("CAMERA_BOSS_OVER", onStopBossCamera);
		ManagerEventDispatcher.UnRegCommon("MoveCameraTo", onSetCameraPos);
		ManagerEventDispatcher.UnRegCommon("CAMERA_UNSETTARGET", OnEventUnSetTarget);
		ManagerEventDispatcher.UnRegCommon("CAM_MEDUSA", OnEventMedusa);
	}

	/// <summary>
	/// Expects the camera, the hero and the center transform; after the push the new top entry aims
	/// slot 0 at the center and slot 1 at the hero.
	/// </summary>
	object[] OnEventMedusa( params object[] options ) {
		EWCamera camera = options[0] as EWCamera;
		Transform heroT = options[1] as Transform;
		Transform centerT = options[2] as Transform;

		Instance.PushCamera(camera);
		CameraElement ce = _cameraStack[ _cameraStack.Count - 1 ];
		ce._targets[0] = centerT;
		ce._targets[1] = heroT;

		return null;
	}

	/// <summary>
	/// options[0] is the slot index and options[1] the transform; in AI debug mode the stack is
	/// rebuilt with a fresh config: slot 0 selects the normal camera and slot 1 the KC camera.
	/// </summary>
	object[] OnEventSetTarget( params object[] options ) {
		int type = (int)options[0];
        Transform targetT = options[1] as Transform;
        if (IsAIDebug)
        {
            _cameraStack.Clear(); 

            // Runs after Clear, so the stack is empty and the transform lands in the base targets,
            // which the following push reads.
            SetTarget(type, targetT);
            if (type == 0)
            {
                Instance.PushCamera(camConfigNormal);
            }
            else if (type == 1)
            {
                Instance.PushCamera(camConfigKC);
                CameraElement c = _cameraStack[_cameraStack.Count - 1];
                // A new entry's slots start empty, so the KC camera copies its second target from
                // the base array.
                if (c._targets[1] == null)
                {
                    c._targets[1] = _targets[1];
                }
            }
        }
        else
        {
            SetTarget(type, targetT);
        }
		return null;

	}

	public Vector3 FocusTargPoint {
		get;
		set;
	}

	/// <summary>
	/// Stores the focus point carried in options[1] and empties the given slot.
	/// </summary>
	object[] OnEventUnSetTarget( params object[] options ) {
		int type = (int)options[0];
		FocusTargPoint = (Vector3)options[1];
		SetTarget(type, null);
		return null;
	}

	

	object[] onPushCamera( params object[] options ) {
		EWCamera camera = options[0] as EWCamera;

		PushCamera(camera);
		_lastColliderTriggerCamera = camera;

		return null;
	}

	/// <summary>
	/// Removes the lowest matching entry, which need not be the top; if it was the remembered
	/// collider camera, the new top's camera is remembered instead, unless the stack is now empty.
	/// </summary>
	object[] onPopCamera( params object[] options ) {
		EWCamera camera = options[0] as EWCamera;
		CameraElement popCE = null;
		for( int i = 0; i < _cameraStack.Count; i++ ) {
			if( _cameraStack[i].cam == camera ) {
				popCE = _cameraStack[i];
				_cameraStack.RemoveAt(i);
				break;
			}
		}

		if( popCE != null && popCE.cam == _lastColliderTriggerCamera ) {
			if( _cameraStack.Count > 0 ) {
				_lastColliderTriggerCamera = _cameraStack[_cameraStack.Count - 1].cam;
			}
		}

		return null;
	}


	/// <summary>
	/// Fraction of unscaled time mixed into the frame delta; it only applies for values in (0, 1].
	/// </summary>
	public float IgnoreTimeScale {get;set;}

	float _unscaledDeltaTimeMax = 0.05f; //大于这个阈值的时候，不能用unscaledDeltaTime

	public float UnscaledDeltaTimeMax {
		get { return _unscaledDeltaTimeMax; }
	}

	void LateUpdate() {
		var deltaTime = Time.deltaTime;
		// Example: IgnoreTimeScale 0.5 with time paused (deltaTime 0) and an unscaled delta of 0.1
		// gives min(0.1, 0.05) * 0.5 = 0.025.
		if( IgnoreTimeScale > 0 && IgnoreTimeScale <= 1 ) {
			var unscaledDeltaTime = Time.unscaledDeltaTime;
			if( unscaledDeltaTime > _unscaledDeltaTimeMax ) {
				unscaledDeltaTime = _unscaledDeltaTimeMax;
			}
			deltaTime = unscaledDeltaTime * IgnoreTimeScale + Time.deltaTime * (1 - IgnoreTimeScale);
		}
		if( !_isFreezed && deltaTime > 0 ) {
			UpdateInternal( deltaTime );
		}
        // Sent every frame, even while frozen, after the camera has moved.
        ManagerEventDispatcher.SendCommonMsg("HPBAR_UPDATEALL");
	}

	/// <summary>
	/// The top camera advances its own weight, and each lower weight becomes 1 minus the above
	/// camera's UpdateWeight of its complement, so every entry fades in step with the one above it.
	/// </summary>
	public void UpdateInternal( float deltaTime ) {
		if( _cameraStack.Count > 0 ) {
			var ce = _cameraStack[_cameraStack.Count-1];
			ce.weight = ce.cam.UpdateWeight( ce.weight, deltaTime );
		}

		for( int i = _cameraStack.Count - 2; i >= 0; i-- ) {
			var ce = _cameraStack[i];
			var aboveCe = _cameraStack[i+1];
			ce.weight = 1 - aboveCe.cam.UpdateWeight( 1 - ce.weight, deltaTime );
		}

		// Walks backwards so RemoveAt does not skip the next element; weights at or below this
		// tiny threshold count as zero.
		for( int i = _cameraStack.Count - 1; i >= 0; i-- ) {
			if( _cameraStack[i].weight <= 1.1754944e-38f ) {
				_cameraStack.RemoveAt( i );
			}
		}

		UpdatePositionAndFocus( deltaTime );

		UpdateDeviate( deltaTime );

		UpdateAnimation( deltaTime );
	}

	/// <summary>
	/// Walks the stack from the bottom up, and every lerp starts from the previous result; entries
	/// below the top are scaled by (1 - top weight), so a top at 0.3 over a lower weight of 1 gives
	/// that lower entry 0.7.
	/// </summary>
	void UpdatePositionAndFocus( float deltaTime ) {
		var oldPos = _transform.position;
		var movedPos = _transform.position;
		var preFocus = _focusLastFrame;
		var targPos = Vector3.zero;
		var targetFocus = Vector3.zero;
		float fov = MainCamera.fieldOfView;
		if( _cameraStack.Count > 0 ) {
			var topCe = _cameraStack[_cameraStack.Count-1];
			for( int i = 0; i < _cameraStack.Count; i++ ) {
				var ce = _cameraStack[i];
				var weight = ce.weight;
				if( ce != topCe ) {
					weight = (1 - topCe.weight) * ce.weight;
				}
				if( weight > 1.1754944e-38f ) {
					// The write is stored in the entry, so once filled the slot keeps that
					// transform.
					if( ce._targets[0] == null ) {
                        ce._targets[0] = _targets[0];
					}
					// Each camera starts from the rig's current position and last focus, not from
					// the blend built so far.
					ce.cam.UpdatePositionAndFocus( deltaTime, _transform.position, _focusLastFrame, ce._targets, out targPos, out targetFocus );
                    if (!PauseForcus)
                    {
                        movedPos = Vector3.Lerp(movedPos, targPos, weight);
                        preFocus = Vector3.Lerp(preFocus, targetFocus, weight);
                    }
                    fov = Mathf.Lerp(fov, ce.cam.FOV(), weight);

					// An entry with effective weight exactly 1 replaces everything before it, and
					// the loop stops without evaluating the entries above it.
					if( weight == 1 ) {
						break;
					}
				}
			}
		}


		var posDir = movedPos - oldPos;
		var dist = posDir.magnitude;
		// Example: a wanted move of 5 with the curve giving 2 at 5 moves the rig 2 units toward
		// the target when _smoothFactorPos is 1.
		dist = Mathf.Min( _cameraSpeedCurve.Evaluate(dist), dist );
		var speedSafePos = oldPos + posDir.normalized * dist;
		movedPos = Vector3.Lerp(movedPos, speedSafePos, _smoothFactorPos );

		var dir = preFocus - _focusLastFrame;
		// Skipped when the focus has not moved, which also avoids normalizing a zero vector.
		if( dir.magnitude > 1.1754944e-38f ) {
			var speedSafeFocus = Mathf.Min( _targetSpeedCurve.Evaluate( dir.magnitude ), dir.magnitude );
			var focus = _focusLastFrame + dir.normalized * speedSafeFocus ;
			preFocus = Vector3.Lerp(preFocus, focus, _smoothFactorFocus);
		}

		_transform.position = movedPos;
		_focusPoint.LookAt( preFocus );
		_focusLastFrame = preFocus;
		MainCamera.fieldOfView = fov;
	}

	void UpdateDeviate( float deltaTime ) {
	}

	void UpdateAnimation( float deltaTime ) {
		if( _cameraAnimation != null ) {
			_cameraAnimation.Update(deltaTime);
		}
	}

	/// <summary>
	/// Runs one step directly, without the freeze or positive-delta checks in LateUpdate.
	/// </summary>
	public void PreviewUpdate( float deltaTime ) {
		UpdateInternal(deltaTime);
	}

	public void Freeze() {
		_isFreezed = true;
	}

	public void Defreeze() {
		_isFreezed = false;
	}

	/// <summary>
	/// The new entry starts at the camera's beginWeight, or at 1 on an empty stack; a zero-delta
	/// evaluation against the base targets moves the rig part-way at once, and the field of view
	/// jumps fully to the camera's value.
	/// </summary>
	public void PushCamera( EWCamera camera ) {
		var ce = new CameraElement();
		ce.cam = camera;
		ce.OnPush();
		var finalWeight = ce.weight;
		if( _cameraStack.Count == 0 ) {
			finalWeight = 1;
		}
		if( finalWeight > 0 ) {
			var pos = _transform.position;
			var preFocus = _focusLastFrame;
			camera.UpdatePositionAndFocus( 0, pos, preFocus, _targets, out pos, out preFocus );
			_transform.position = Vector3.Lerp( _transform.position, pos, finalWeight );
			// On an empty stack or at full weight, the camera's focus is taken as it is.
			if( _cameraStack.Count > 0 && finalWeight != 1 )
				preFocus = Vector3.Lerp( _focusLastFrame, preFocus, finalWeight );
			_focusPoint.LookAt(preFocus);
			MainCamera.fieldOfView = camera.fieldOfView;
			_focusLastFrame = preFocus;
		}
		_cameraStack.Add(ce);
	}

	/// <summary>
	/// Returns the removed top camera, or null when the stack is empty.
	/// </summary>
	public EWCamera PopCamera() {
		if( _cameraStack.Count > 0 ) {
			var ce = _cameraStack[_cameraStack.Count-1];
			_cameraStack.RemoveAt( _cameraStack.Count - 1 );
			return ce.cam;
		}
		return null;
	}

    /// <summary>
    /// Three forms: a non-null third option plays a shake by enum index; exactly two options name a
    /// GameObject whose EWCamera is pushed and give a Transform[] of targets; otherwise options[0]
    /// names a path curve to zoom.
    /// </summary>
    public object[] onPushBossCamera(params object[] options)
	{
        if (options.Length >= 3 && options[2] != null)
		{
			// -- test animation
			StartCameraAnimation((EnumCameraAnimation)((int)options[2]));

        }
        else if (options.Length == 2 && options[0] != null && options[1] != null)   // AICtrl   播放路径动画
        {
            string curveName = options[0] as string;
            PlayCamera(curveName);
            // Assigned after PlayCamera, so the targets go to the newly pushed entry when it was
            // found, and to the previous top or the base array when it was not.
            Transform[] targetTs = options[1] as Transform[];
            if (targetTs != null)
            {
                for (int i = 0; i < targetTs.Length; i++)
			{
                    SetTarget(i, targetTs[i]);
				}
			}
		}
		else if (options[0] != null)	// boss 播放相机缩放动画
		{
			StartCameraZoom((string)options[0]);
		}

		return null;
	}

	/// <summary>
	/// Copies pose and field of view directly; later updates blend on from this pose.
	/// </summary>
	public object[] onSetCameraPos(params object[] options)
	{
		var target = options[0] as Transform;
		_transform.position = target.position;
		_transform.rotation = target.rotation;
		_coreCamera.fieldOfView = (float)options[1];
		return null;
	}

	/// <summary>
	/// One option stops the named zoom. Otherwise the four options are target, hero, a shake-stop
	/// marker and a return-to-normal flag, and giving both transforms forces that return.
	/// </summary>
	public object[] onStopBossCamera( params object[] options ) {
        if (options.Length == 1)
        {
            StopCameraZoom((string)options[0]);
        }
        else
        {
            var toNormalCamera = (bool)options[3];
            if (options[0] != null && options[1] != null)
            {
                toNormalCamera = true;
                var targetTrans = options[0] as Transform;
                SetTarget(0, targetTrans);
                var heroTrans = options[1] as Transform;
                SetTarget(1, heroTrans);
                // Clears the remaining slots so old targets do not linger.
                for (int i = 2; i < MAX_TARGETS; ++i)
                {
                    SetTarget(i, null);
                }
            }

            if (toNormalCamera)
            {
                ResetToColliderCamera();
            }

            if (options[2] != null)
            {
                StopCameraAnimation();
            }
        }


		return null;
	}

	/// <summary>
	/// Does nothing when no GameObject with that name, or no EWCamera on it, exists.
	/// </summary>
	public void PlayCamera(string triggername) {
		var obj = GameObject.Find(triggername);
		if (obj != null) {
			var ewCam = obj.GetComponent<EWCamera>();
			if (ewCam != null) {
				PushCamera(ewCam);
			}
		}
	}

	/// <summary>
	/// Pushes a new entry rather than reusing an existing one.
	/// </summary>
	public void ResetToColliderCamera() {
		if( _lastColliderTriggerCamera != null ) {
			PushCamera( _lastColliderTriggerCamera );
		}
	}

	/// <summary>
	/// Names are passed to Animation.Play through ToString, so they must match clip names; count is
	/// the upper bound for index checks.
	/// </summary>
	public enum EnumCameraAnimation {
		empty,
		idle,
		shake1,
		shake2,
        shake3_loop,
		shake4,
		shake5,
		shake6,
		count,
	}
	
	public void StartCameraAnimation(EnumCameraAnimation eAnim)
	{
		if( _cameraAnimation != null ) {
			// shake3_loop gets a negative duration, so CameraAnimation.Update never ends it; the
			// others stop after 0.4 seconds.
			_cameraAnimation.Shake( eAnim.ToString(), eAnim == EnumCameraAnimation.shake3_loop ? -1 : 0.4f, 1 );
		}
	}
	
	public void StartCameraZoom( string pathCurveName )
	{
		_cameraPathCurve.PlayerPathCurve(pathCurveName);
	}
	
	public void StopCameraZoom(string pathCurveName)
	{
		_cameraPathCurve.StopCurve(pathCurveName, false, false);
	}
	
	void StartCameraAnimation( int anim )
	{
		if (anim >= 0 && anim < (int)EnumCameraAnimation.count)
		{
			EnumCameraAnimation cameraAnimation = (EnumCameraAnimation)anim;
            StartCameraAnimation(cameraAnimation);
		}
	}

	public void StopCameraAnimation()
	{
		if( _cameraAnimation != null ) {
			_cameraAnimation.StopShake();
		}
	}
	
	/// <summary>
	/// Text typed into the debug panel, parsed as an EnumCameraAnimation index.
	/// </summary>
	string _shakeId = "0";

	void OnGUI() {
        if (showGUI == false)
            return;

		GUILayout.BeginArea( new Rect( 30, 0, 100, 200 ) );
		GUILayout.Label("CameraAnimation Id:");
		_shakeId = GUILayout.TextField( _shakeId );
		int value;
		if( GUILayout.Button("Test") ) {
			if( int.TryParse( _shakeId, out value ) ) {
				StartCameraAnimation( value );
			}
		}
		GUILayout.EndArea();
	}

	/// <summary>
	/// Plays shake clips on the camera's Animation, scales the object during a shake, and returns
	/// to the idle clip when the timer runs out or StopShake is called.
	/// </summary>
	class CameraAnimation {
		public void SetAnim( Animation anim, string defaultAnim ) {
			_anim = anim;
			_idle = defaultAnim;
		}
		public void Shake(string anim, float duration, float scale) {
			_anim.gameObject.transform.localScale = Vector3.one * scale;
			_anim.Play(anim);
			_duration = duration;
			_tick = 0;
		}

		public void Update(float deltaTime) {
			if( _duration > 0 ) {
				_tick += deltaTime;
				if( _duration <= _tick ) {
					StopShake();
				}
			}
		}

		/// <summary>
		/// A negative duration stops Update from counting, and the scale and clip are restored.
		/// </summary>
		public void StopShake() {
			_duration = -1;
			_anim.gameObject.transform.localScale = Vector3.one;
			_anim.Play(_idle);
		}

		protected Animation _anim;
		protected float _duration;
		protected float _tick;
		protected string _idle;
	}

	class CameraElement {
		public CameraElement() {
			_targets = new Transform[MAX_TARGETS];
		}
		/// <summary>
		/// cam must be assigned before this call.
		/// </summary>
		public void OnPush() {
			weight = cam.beginWeight;
		}
		public EWCamera cam;
		public float weight;
		public Transform[] _targets;
	}

    //---------AI debug UI----------------
    public bool showGUI = true;
}

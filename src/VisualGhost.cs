/*
 * An afterimage copy of a character, taken from a pool, that follows its owner in one of two
 * modes. Activate stores the config; for DELAY it tints and hides the renderers, and for ANIMEVENT
 * it snaps to the owner's pose and plays the owner's current animator state. Each frame Update
 * advances a timer. DELAY ghosts sample the owner's transform and animator state at intervals, and
 * LateUpdate then moves the ghost to that sample and shows it if it is far enough away. ANIMEVENT
 * ghosts simply expire. Init must run once before Activate, and DoDeActivate hides the object and
 * returns it to the pool under the agent's ghost type name.
 */
using UnityEngine;

public class VisualGhost : MonoBehaviour
{
    public VisualGhostConfig _config;
    public ActionController _owner;
    Animator _ownerAnimator;
    Animator _selfAnimator;
    Renderer[] _renderers;
    VisualGhostAgent _agtVisualGhost; 

    public string _typeName;
    public MAT_TYPE _matType;
    RenderUnit _renderUnit;
    Material _mat;
    bool _initialized;

    CacheObjectPoolManager ghostPoolMgr { get { return CacheObjectPoolManager.Inst; } }

    bool _active;
    public bool IsActive { get { return _active; } }

    float _updateTime;
    float _updateInterval;
    private bool _delayed;

    Vector3 _prevOwnerPos = Vector3.zero;
    Quaternion _prevOwnerRot = Quaternion.identity;
    int _prevOwnerAnimHash;
    float _prevOwnerAnimNormalTime;
    private bool _shouldUpdateDelay;
    private bool _shouldDeActivate;

    /// <summary>
    /// Clears the timing and sampled-pose state so a reused ghost starts fresh. DoDeActivate calls
    /// this after hiding the object; _active and _config are cleared there instead.
    /// </summary>
    public void Reset()
    {
        _updateTime = 0f;

        _delayed = false;

        _prevOwnerPos   = Vector3.zero;
        _prevOwnerRot   = Quaternion.identity;
        _prevOwnerAnimHash  = 0;
        _prevOwnerAnimNormalTime = 0f;

        _shouldUpdateDelay = false;
        _shouldDeActivate  = false;

		if (_selfAnimator != null)
			_selfAnimator.speed = 1f;
    }

    /// <summary>
    /// Init must have run first, because InitConfig uses _mat, _renderers, _selfAnimator and
    /// _renderUnit, which only Init sets.
    /// </summary>
    public void Activate( ActionController owner, VisualGhostConfig config )
    {
        _config = config;
        InitConfig( owner );
        _active = true;
    }

    void InitConfig( ActionController owner )
    {
        _owner = owner;
        _ownerAnimator = _owner.GetComponent<Animator>();
        _agtVisualGhost = _owner.agtVisualGhost;

        // DELAY ghosts start hidden. LateUpdateDelay first reveals them after _delay seconds, when
        // UpdateDelay takes its first sample.
        if ( _config._type == GHOST_TYPE.DELAY )
        {
            SetMatTintColor( _config._startColor );
            SetRendererEnabled( false );
        }
        else if ( _config._type == GHOST_TYPE.ANIMEVENT )
        {
            transform.position = _owner.ThisTransform.position;
            transform.rotation = _owner.ThisTransform.rotation;

            // Copying the owner's layer-0 state hash and normalized time makes the ghost start at
            // the same point of the same clip.
            _prevOwnerAnimHash = _ownerAnimator.GetCurrentAnimatorStateInfo(0).nameHash;
            _prevOwnerAnimNormalTime = _ownerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;

            _selfAnimator.speed = _config._animPlaySpeed;
            _selfAnimator.Play( _prevOwnerAnimHash, 0, _prevOwnerAnimNormalTime );

            SetRendererEnabled( true );
            _renderUnit.StartMaterialModConfig( _config._matMod );
        }
    }

    /// <summary>
    /// UpdateDelay checks a deferred request only when its interval elapses. UpdateAnimEvent never
    /// reads the flag, so ANIMEVENT ghosts end on their own timer.
    /// </summary>
    public void DeActivate( bool immediate )
    {
        if ( immediate )
            DoDeActivate();
        else
            _shouldDeActivate = true;
    }

    /// <summary>
    /// The pool key is read from the owner's agent, so _agtVisualGhost must still be set when this
    /// runs.
    /// </summary>
    void DoDeActivate()
    {
        _config = null;
        gameObject.SetActive( false );
        _active = false;
        Reset();

        if ( ghostPoolMgr != null )
            ghostPoolMgr.ReturnOneBackToPool( _agtVisualGhost.GhostTypeName, gameObject );
    }

    void SetMatTintColor( Vector4 color )
    {
        _mat.SetVector( "_TintColor", color );
    }

    void SetRendererEnabled( bool enabled )
    {
        for ( int i = 0; i < _renderers.Length; i ++ )
        {
            Renderer thisRenderer = _renderers[i];
            thisRenderer.enabled = enabled;
        }
    }

    void Awake()
    {
        
    }

    void OnDestroy()
    {
        if ( _renderUnit != null )
            _renderUnit.ClearRenderers();
        _renderUnit = null;
    }

    void Start()
    {
        
    }

    void Update()
    {
        if ( _active )
        {
            if ( _config._type == GHOST_TYPE.DELAY )
                UpdateDelay();
            else
                UpdateAnimEvent();
        }
    }

    void UpdateDelay()
    {
        // The first sample waits _config._delay seconds. After that, samples come every
        // _config._updateInterval seconds.
        _updateInterval = _delayed ? _config._updateInterval : _config._delay;

        _updateTime += Time.deltaTime;

        // Alpha falls linearly from the start alpha to zero over _alphaAttenTime, and it restarts
        // at each sample. Example: start alpha 0.3, attenuation time 0.5, and 0.25 s elapsed give
        // 0.3 * 0.5 = 0.15.
        float currAlpha = _config._startColor.a * Mathf.Clamp01(1f - _updateTime/_config._alphaAttenTime );
        SetMatTintColor( new Vector4( _config._startColor.r, _config._startColor.g, _config._startColor.b, currAlpha ) );

        // A pending deferred deactivation takes effect only here, so a ghost asked to leave keeps
        // fading for up to one more interval.
        if ( _updateTime >= _updateInterval )
        {
            if ( !_shouldDeActivate )
            {
                _updateTime = 0f;
                
                // LateUpdateDelay applies this sample later in the same frame and then clears the
                // flag.
                _shouldUpdateDelay = true;

                _prevOwnerPos   = _owner.ThisTransform.position; 
                _prevOwnerRot   = _owner.ThisTransform.rotation;
                _prevOwnerAnimHash  = _ownerAnimator.GetCurrentAnimatorStateInfo(0).nameHash;
                _prevOwnerAnimNormalTime = _ownerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;

                if ( !_delayed )
                    _delayed = true;
            }
            else
            {
                DeActivate( true );
            }
        }
    }

    void UpdateAnimEvent()
    {
        _updateTime += Time.deltaTime;
        // ANIMEVENT ghosts live for _alphaAttenTime seconds after activation.
        if ( _updateTime >= _config._alphaAttenTime )
        {
            DeActivate( true );
        }
    }

    void LateUpdate()
    {
        if ( _active )
        {
            if ( _config._type == GHOST_TYPE.DELAY )
                LateUpdateDelay();
        }
    }

    void LateUpdateDelay()
    {
        if ( _shouldUpdateDelay )
        {
            _shouldUpdateDelay = false;

            // Compares the ghost's current position with the new sample. Example: with a threshold
            // of 0.5, a sample 0.3 away hides the ghost, while one 0.8 away moves and shows it.
            float dist = Vector3.Distance( transform.position, _prevOwnerPos );
            if ( dist > _config._visibleThreshold )
            {
                transform.position = _prevOwnerPos;
                transform.rotation = _prevOwnerRot;
                _selfAnimator.Play( _prevOwnerAnimHash, 0, _prevOwnerAnimNormalTime );
                _selfAnimator.StartPlayback();

                SetRendererEnabled( true );
            }
            else
            {
                SetRendererEnabled( false );
            }
        }
    }

    /// <summary>
    /// One-time setup, guarded by _initialized. The renderer list includes inactive children. The
    /// material is requested under the type name plus this instance's id, which gives each ghost a
    /// distinct key.
    /// </summary>
    public void Init()
    {
        if ( _initialized ) return;

        _selfAnimator   = GetComponent<Animator>();
        _renderers      = GetComponentsInChildren<Renderer>(true);
        
        MaterialUnit mat = Singleton<MaterialManager>.Instance.GetMaterial( _typeName + GetInstanceID(), _matType, false );
        _mat            = mat._material;
        _renderUnit     = new RenderUnit( _typeName, _renderers, mat );

        _initialized = true;
    }

    /// <summary>
    /// Applies the ghost Animator's root motion, scaled by the owner's speed factor, and skips it
    /// while the owner's movement is paused.
    /// </summary>
    void OnAnimatorMove()
    {
        if ( _selfAnimator != null && _owner != null && !_owner.MovePaused )
        {
            transform.localPosition += _selfAnimator.deltaPosition * _owner.AnimMoveSpeedTotalFactor;
            transform.rotation *= _selfAnimator.deltaRotation;
        }
    }
    
    /// <summary>
    /// Empty receivers for animation events named in the owner's clips, which the ghost also plays.
    /// They give those events a method to call on the ghost.
    /// </summary>
    public void CanSwitch(AnimationEvent evt) { }
    
    public void FireBullet(AnimationEvent evt) { }
    
    public void WeaponActive(AnimationEvent evt) { }
    
    public void WeaponDeactive(AnimationEvent evt) { }
    
    public void GrabHold(AnimationEvent evt) { }
    
    public void GrabRelease(AnimationEvent evt) { }

    public void CameraEffectTrigger(AnimationEvent evt) { }
    
    public void ParticalEffectTrigger(AnimationEvent evt) { }
    
    public void UseMainWeapon(AnimationEvent evt) { }

    public void UseSecondWeapon(AnimationEvent evt) { }
    
    public void TimeSlow(AnimationEvent evt) { }

    public void StoryTimeSlow(AnimationEvent evt) { }

    public void LevitateLandEnd(AnimationEvent evt) { }

    public void DisplayGhost(AnimationEvent evt) { }

    public void ParryTime(AnimationEvent evt) { }

    public void CommandTime(AnimationEvent evt) { }

    public void DisplayAC(AnimationEvent evt) { }

    public void Warning(AnimationEvent evt) { }

	public void PlaySFX(AnimationEvent evt) { }
    
	public void MotionBlurEnabled(AnimationEvent evt) { }

	public void RadialBlurEnabled(AnimationEvent evt) { }

	public void RotateWeapon(AnimationEvent evt) { }

	public void StopRotateWeapon(AnimationEvent evt) { }
}

/*
 * Replaces the main camera's own scene rendering with an offscreen post-processing pipeline. Start
 * empties the main camera's culling mask and creates a hidden child camera that keeps the original
 * mask. Each Update, that clone renders the scene into rt and the advance-effect layer into rt2,
 * and the two are composed back into rt. Bloom, transparent effects, radial blur and motion-blur
 * accumulation then rewrite rt or rtAccum in that order. OnPostRender on the main camera blits rt,
 * or rtAccum while motion blur is on, to the screen through _screenMat; the textures are dropped
 * on pause and rebuilt on resume.
 */
using UnityEngine;
using System.Collections;

public class AdvanceEffectMgr : Singleton<AdvanceEffectMgr>
{
    public GameObject _emptyObjPrefab;
    private Camera _cam;
    private Camera _camClone;

    /// <summary>
    /// Scene colour target at _rtResolutionFactor scale with a 16-bit depth buffer; every stage
    /// reads and rewrites it, and RT exposes it.
    /// </summary>
    private RenderTexture rt;
    /// <summary>
    /// Same size as rt but with no depth buffer and point filtering; it holds the advance-effect
    /// layer rendered alone before composition.
    /// </summary>
    private RenderTexture rt2;
    /// <summary>
    /// Full-screen target that UpdateMotionBlur accumulates into and that OnPostRender shows while
    /// motion blur is on.
    /// </summary>
    private RenderTexture rtAccum;
    /// <summary>
    /// Created only when isGlowTransparentFX is false; it holds the transparent-effect layer
    /// rendered on its own.
    /// </summary>
    private RenderTexture rtTransparentFX;
    public Material _screenMat;
    [Range(0.0f, 1.0f)]
    public float focalDist;
    public Material RadialBlurMat;
    private bool _isRadialBlurEnabled;
    public AnimationCurve _radialBlurCurve;
    private bool _isRageModeEffectEnabled;
    public Shader _shader;
    private Material _blurMat;
    public Shader _motionBlurShader;
    private Material _motionBlurMat;
    public Shader _dofShader;
    public Shader _composeShader;
    private Material _composeMat;
    public Shader _compseFxShader;
    private Material _compseFxMat;
    private Vector4 _paramVec4;

    /// <summary>
    /// Zero alpha as well as zero RGB; the clone camera clears to it before the transparent-effect
    /// and bloom-source renders.
    /// </summary>
    private Color BlackColor = new Color(0.0f,0.0f,0.0f,0.0f);

    [Range(0f,0.92f)]
    public float _motionBlurFactor;

    [Range(1, 4)]
    public int _downSampleFactor;

    /// <summary>
    /// The culling mask the main camera had before Start cleared it; the clone uses it for the
    /// scene pass, and OnDisable puts it back.
    /// </summary>
    private int _orginMainCameraCullingMask;

    private bool _isMotionBlurEnabled;
    public float _rtResolutionFactor = 1; // 1-原始尺寸 0.5 - 原始尺寸的一半，默认1
    public float _rtRadialBlurResolutionFactor = 0.5f; // 1-原始尺寸 0.5 - 原始尺寸的一半，默认0.5

    /// <summary>
    /// Each iteration runs one vertical and one horizontal blur pass; UpdateBlurRender clamps the
    /// count to 0..15 before use.
    /// </summary>
    [Range(0, 3)]
    private int _iterations = 1;
    /// <summary>
    /// Extra blur radius added per iteration, clamped to 0..6 in UpdateBlurRender.
    /// </summary>
    [Range(0f, 1f)]
    private float _spread = 0.78f;
    [Range(0.25f, 10.5f)]
    public float _blurSize = 1;
    [Range(0f, 1f)]
    public float _bloomThreshold = 0.25f;
    [Range(0f, 10f)]
    public float _bloomIntensity = 0.75f;

    [Range(0f, 1f)]
    public float _rageModebloomThreshold = 0.25f;
    [Range(0f, 10f)]
    public float _rageModebloomIntensity = 0.75f;

    /// <summary>
    /// Size of the bloom downsample buffers, fixed once in Start, so ResetResolutionScale does not
    /// change it.
    /// </summary>
    private int _downSampleRT_Width;
    private int _downSampleRT_Height;

    /// <summary>
    /// When false, bloom takes its source from RTDebug, a separate render of selected layers,
    /// instead of the whole scene in rt.
    /// </summary>
    private bool _isBloomAll = true;
    private RenderTexture RTDebug;
    public Shader debugShader;

    /// <summary>
    /// Set by CreateRT and cleared by ReleaseRT and ClearRT; Update does nothing while it is false,
    /// which covers both a disabled start and the paused state.
    /// </summary>
    private bool _isInitialized;

    private bool _isBloomEnabled = false;
    public bool IsBloomEnabled {
        get{return _isBloomEnabled;} 
        set{_isBloomEnabled = value;}
    }

    public bool isGlowTransparentFX = true;

    private float _radialBlurStrength;
    /// <summary>
    /// Seconds since radial blur was last enabled; it is the input to _radialBlurCurve.
    /// </summary>
    private float _timer;

    public RenderTexture RT
    {
        get { return rt; }
    }

    void Start()
    {
        // When post effects are off in the quality config, the component disables itself before
        // touching the camera, so no clone or textures are created.
        if(!GraphicQualityManager.qualityConfig._isPostEffect)
        {
            this.enabled = false;
            return;
        }
        _cam = this.GetComponent<Camera>();
        _cam.useOcclusionCulling = false;
        _orginMainCameraCullingMask = _cam.cullingMask;
        // The clone is parented to the main camera so it follows its transform, and is left
        // disabled so it renders only when UpdateRT or UpdateRTWithShader call it.
        GameObject objCamClone = Instantiate(_emptyObjPrefab) as GameObject;
        objCamClone.name = "corecamera_clone";
        objCamClone.transform.parent = _cam.transform;
        _camClone = objCamClone.AddComponent<Camera>();
        _camClone.CopyFrom(_cam);
        _camClone.enabled = false;
        _camClone.depth = _cam.depth + 1;
        // Same background colour with alpha 0, so the clone clears to a transparent colour.
        _camClone.backgroundColor = new Color(_cam.backgroundColor.r, _cam.backgroundColor.g, _cam.backgroundColor.b, 0);
        // From here on the main camera draws no scene layers itself; the image reaches the screen
        // only through OnPostRender.
        _cam.cullingMask = 0;
        _paramVec4 = new Vector4();
        // Integer division fixed once; for example, 1920x1080 with a factor of 2 gives 960x540
        // bloom buffers.
        _downSampleRT_Width = Screen.width / _downSampleFactor;
        _downSampleRT_Height = Screen.height / _downSampleFactor;
        CreateRT();
        // SetRadialBlurEnabled ignores false, so the flag simply stays at its default of false.
        SetRadialBlurEnabled(false);
        InitBlitMaterials();
        IsBloomEnabled = GraphicQualityManager.qualityConfig._isBloomEnabled;
        // Disabling runs the DisableRageMode coroutine, so 0.5 s after Start the rage keywords are
        // switched off and the bloom keywords are set from the quality config.
        SetRageModeEnabled(false);
    }

    private void CreateRT()
    {
        // This guard keeps repeated calls, such as a resume without a preceding pause, from
        // allocating a second set of textures.
        if(_isInitialized)
        {
            return;
        }
        // Raises factors below 0.5 to 0.5 and leaves larger ones unchanged: 0.3 becomes 0.5, and 1
        // stays 1.
        _rtResolutionFactor = Mathf.Clamp(_rtResolutionFactor, 0.5f, _rtResolutionFactor);

        rt = RenderTexture.GetTemporary((int)(Screen.width * _rtResolutionFactor), (int)(Screen.height * _rtResolutionFactor), 16, RenderTextureFormat.ARGB32);
        rt.filterMode = FilterMode.Bilinear;
        rt.name = "rt";
        rt2 = RenderTexture.GetTemporary((int)(Screen.width * _rtResolutionFactor), (int)(Screen.height * _rtResolutionFactor), 0, RenderTextureFormat.ARGB32);
        rt2.filterMode = FilterMode.Point;
        rt2.name = "rtDistortion";
        if(!isGlowTransparentFX){
            rtTransparentFX = new RenderTexture(Screen.width,Screen.height,0, RenderTextureFormat.ARGB32);
            rtTransparentFX.filterMode = FilterMode.Bilinear;
        }
        // The motion-blur accumulation target is always full screen, regardless of
        // _rtResolutionFactor.
        rtAccum = RenderTexture.GetTemporary(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
        rtAccum.filterMode = FilterMode.Bilinear;
        rtAccum.name = "rtAccum";
        // Allocates or destroys RTDebug to match the current _isBloomAll setting.
        SetBloomAllEnabled(_isBloomAll);

        _isInitialized = true;
    }

    /// <summary>
    /// Returns rt, rt2 and rtAccum to the temporary pool and clears _isInitialized, so Update stops
    /// using them until CreateRT runs again.
    /// </summary>
    private void ReleaseRT()
    {
        RenderTexture.ReleaseTemporary(rt);
        RenderTexture.ReleaseTemporary(rt2);
        RenderTexture.ReleaseTemporary(rtAccum);

        _isInitialized = false;
    }

    /// <summary>
    /// Full teardown used on pause and on destroy: it releases the pooled textures, nulls their
    /// fields and destroys the textures created with new.
    /// </summary>
    private void ClearRT()
    {
        ReleaseRT();
        rt = null;
        rt2 = null;
        rtAccum = null;
        if(!isGlowTransparentFX){
            Destroy(rtTransparentFX);
            rtTransparentFX = null;
        }

        if (RTDebug)
        {
            Destroy(RTDebug);
            RTDebug = null;
        }

        _isInitialized = false;
    }

    /// <summary>
    /// Pausing frees the render textures; resuming recreates them at the current screen size and
    /// resolution factor.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            ClearRT();
        }
        else
        {
            CreateRT();
        }
    }

    void OnEnable()
    {
        // Keeps the enabled state in line with the quality config; if post effects are off,
        // enabling the component immediately disables it again.
        if(GraphicQualityManager.qualityConfig)
        {
            this.enabled = GraphicQualityManager.qualityConfig._isPostEffect;
        }
    }

    void OnDisable()
    {
        // Gives the main camera back its original mask, since while this component runs the camera
        // draws no scene layers itself.
        if(_cam != null)
        {
            _cam.cullingMask = _orginMainCameraCullingMask;
        }
    }

    private Material CreateMatByShader(Shader shader)
    {
        var m = new Material(shader);
        // HideAndDontSave keeps the runtime material out of the hierarchy and out of saved scenes.
        m.hideFlags = HideFlags.HideAndDontSave;
        return m;
    }

    private void InitBlitMaterials()
    {
        // _blurMat passes are used by index: 0 for the bloom source downsample, 1 for the bloom
        // composite, 2 for each blur step and 3 for the radial-blur downsample.
        _blurMat = CreateMatByShader(_shader);
        _motionBlurMat = CreateMatByShader(_motionBlurShader);
        _composeMat = CreateMatByShader(_composeShader);
        if(!isGlowTransparentFX){
            _compseFxMat = CreateMatByShader(_compseFxShader);
        }
        if(IsBloomEnabled)
        {
            // BLOOM_ON is switched on only after the 0.6 s delay in InitBloom.
            StartCoroutine(InitBloom());
        }
    }

    private void ClearBlitMaterials()
    {
        _blurMat = null;
        _motionBlurMat = null;
        _composeMat = null;
        _compseFxMat = null;

        // Switches the global keywords back to BLOOM_OFF so other shaders stop using the bloom
        // variant once this manager is gone.
        if(IsBloomEnabled)
        {
            Shader.EnableKeyword("BLOOM_OFF");
            Shader.DisableKeyword("BLOOM_ON");
        }
    }

    /// <summary>
    /// Values below 0.5 end up at 0.5 through the clamp in CreateRT; the bloom buffer size set in
    /// Start stays the same.
    /// </summary>
    public void ResetResolutionScale(float scale)
    {
        _rtResolutionFactor = scale;
        ReleaseRT();
        CreateRT();
    }

    private IEnumerator InitBloom()
    {
        yield return new WaitForSeconds(0.6f);
        // Shader keywords are global, so this affects every material that has bloom variants.
        Shader.EnableKeyword("BLOOM_ON");
        Shader.DisableKeyword("BLOOM_OFF");
    }

    public void SetEnabled(bool enabled)
    {
        // Setting enabled runs OnEnable or OnDisable first; on disable, the original mask is
        // therefore restored before the advance-effect bit is removed from it.
        this.enabled = enabled;
        if(_cam == null)
        {
            return;
        }
        if(enabled)
        {
            // When enabled, the main camera draws only the advance-effect layer on top of the
            // processed frame.
            _cam.cullingMask = 0;
            AddCameraCullingMask(_cam, EW_CAMERA_LAYER.ADVANCE_EFFECT_MASK);
        }
        else
        {
            ClearCameraCullingMask(_cam, EW_CAMERA_LAYER.ADVANCE_EFFECT_MASK);
        }
    }

    private void AddCameraCullingMask(Camera cam, EW_CAMERA_LAYER layerMask)
    {
        // Sets the bit for the layer index; an index of 8 would add 1 << 8 = 256 to the mask.
        cam.cullingMask |=  1 << ((int)layerMask);
    }

    private void ClearCameraCullingMask(Camera cam, EW_CAMERA_LAYER layerMask)
    {
        // Clears only that layer's bit and leaves the others set.
        cam.cullingMask &= ~(1 << ((int)layerMask));
    }

    public void SetMotionBlurEnabled(bool enabled)
    {
        _isMotionBlurEnabled = enabled;
        // Enabling refills rtAccum from rt with _AccumFactor set to 1, whereas per-frame updates
        // use 1 - _motionBlurFactor; the blit is skipped while rtAccum or the material does not
        // exist yet.
        if(enabled && rtAccum != null && _motionBlurMat != null)
        {
            rtAccum.DiscardContents();
            _motionBlurMat.SetFloat("_AccumFactor", 1);
            Graphics.Blit(rt, rtAccum,_motionBlurMat);
        }
    }

    public void  SetRageModeEnabled(bool enabled)
    {
        // The start time is stamped on every call, whether enabling or disabling.
        _screenMat.SetFloat("_StartTime",Time.timeSinceLevelLoad);
        if(enabled)
        {
            _isRageModeEffectEnabled = true;
            Shader.EnableKeyword("BLOOM_ON");
            Shader.DisableKeyword("BLOOM_OFF");
            Shader.EnableKeyword("RAGEMODE_ON");
            Shader.DisableKeyword("RAGEMODE_OFF");
            // Rage mode forces bloom on regardless of the quality config; DisableRageMode restores
            // the configured value.
            IsBloomEnabled = true;
        }
        else
        {
             // Turning rage mode off is delayed 0.5 s; until then the rage keywords and rage bloom
             // thresholds stay in effect.
             StartCoroutine(DisableRageMode());
        }
       
    }

    private IEnumerator DisableRageMode()
    {
        yield return new WaitForSeconds(0.5f);
        _isRageModeEffectEnabled = false;
        IsBloomEnabled = GraphicQualityManager.qualityConfig._isBloomEnabled;
        if(IsBloomEnabled)
        {
            Shader.EnableKeyword("BLOOM_ON");
            Shader.DisableKeyword("BLOOM_OFF");
        }
        else
        {
            Shader.EnableKeyword("BLOOM_OFF");
            Shader.DisableKeyword("BLOOM_ON");
        }

        Shader.EnableKeyword("RAGEMODE_OFF");
        Shader.DisableKeyword("RAGEMODE_ON");

    }


    void Update()
    {
        if(!_isInitialized)
        {
            return;
        }
        // Order matters: the scene must be in rt before bloom, transparent FX and radial blur
        // rewrite it, and motion blur accumulates the finished rt last. Bloom is skipped on frames
        // with radial blur.
        UpdateRender();
        if (_isBloomEnabled && !_isRadialBlurEnabled)
        {
            UpdateBlurRender();
        }
        if(!isGlowTransparentFX){
            UpdateTransparentFX();
        }
        if (_isRadialBlurEnabled)
        {
            UpdateRadialBlurRender();
        }
        if (_isMotionBlurEnabled)
        {
            UpdateMotionBlur();
        }
    }

    public void SetBloomAllEnabled(bool isEnabled)
    {
        _isBloomAll = isEnabled;
        if (!_isBloomAll && RTDebug == null)
        {
            RTDebug = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.RGB565);
            RTDebug.filterMode = FilterMode.Bilinear;
        }
        else if (_isBloomAll && RTDebug)
        {
            Destroy(RTDebug);
            RTDebug = null;
        }
    }

    void OnPostRender()
    {
        // Runs after the main camera's own render and draws the processed frame to the screen
        // through _screenMat.
        if (_isMotionBlurEnabled)
        {
            Graphics.Blit(rtAccum, _screenMat);
        }
        else
        {
            Graphics.Blit(rt, _screenMat);
        }
    }

    public void SetRadialBlurEnabled(bool isEnabled)
    {
        // Only true is acted on; UpdateRadialBlurRender turns the effect off once the curve
        // reaches zero. Enabling again restarts the curve from time 0.
        if(!isEnabled)
        {
            return;
        }
        _isRadialBlurEnabled = isEnabled;
        _timer = 0;
    }

    public void UpdateRadialBlurRender()
    {
        _timer += Time.deltaTime;
        // Curve values are clamped to 0..1; if the curve falls to 0 at 0.4 s, the first frame past
        // 0.4 s clears the flag but still renders with strength 0.
        _radialBlurStrength = Mathf.Clamp01(_radialBlurCurve.Evaluate(_timer));
        if(0>=_radialBlurStrength)
        {
            _isRadialBlurEnabled = false;
        }
        RadialBlurMat.SetFloat("_Dist", _radialBlurStrength);
        // Half-resolution RGB565 copy at the default factor, taken with _blurMat pass 3 and then
        // radially blurred back into the full-size rt.
        RenderTexture tmpRenderTexture = RenderTexture.GetTemporary((int)(Screen.width * _rtRadialBlurResolutionFactor), (int)(Screen.height * _rtRadialBlurResolutionFactor), 0, RenderTextureFormat.RGB565);
        tmpRenderTexture.name = "tmpRadialBlur";
        _paramVec4.Set(0.5f, 0.5f, 0.0f, 1);
        _blurMat.SetVector("_ParamVec4", _paramVec4);
        Graphics.Blit(rt, tmpRenderTexture, _blurMat, 3);
        rt.DiscardContents();
        Graphics.Blit(tmpRenderTexture, rt, RadialBlurMat);
        RenderTexture.ReleaseTemporary(tmpRenderTexture);
    }

    public void UpdateRender()
    {
        if(_camClone == null || _cam == null)
        {
            return;
        }
        // CopyFrom in Start ran only once, so field-of-view changes on the main camera are copied
        // every frame.
        _camClone.fieldOfView = _cam.fieldOfView;
        rt.DiscardContents();
        rt2.DiscardContents();
        // Scene pass: the original main-camera layers minus the advance-effect layer, and minus
        // transparent FX when those are composited separately.
        _camClone.cullingMask = _orginMainCameraCullingMask;
        ClearCameraCullingMask(_camClone, EW_CAMERA_LAYER.ADVANCE_EFFECT_MASK);
        if(!isGlowTransparentFX){
            ClearCameraCullingMask(_camClone, EW_CAMERA_LAYER.TRANSPARENT_FX);
        }
        UpdateRT(rt);
        // Published before rt2 is rendered, so during the advance-effect render this global holds
        // the scene without that layer.
        Shader.SetGlobalTexture("_EWRenderTexture", rt);

        // The second pass renders only the advance-effect layer into rt2, which _composeMat then
        // merges with rt.
        _camClone.cullingMask = 0;
        AddCameraCullingMask(_camClone, EW_CAMERA_LAYER.ADVANCE_EFFECT_MASK);
        UpdateRT(rt2);
        _composeMat.SetTexture("_ComposeTex", rt2);
        // The composite goes to a temporary of rt's size and format and is then copied back into
        // rt.
        RenderTexture tmpCompose = RenderTexture.GetTemporary(rt.width, rt.height, 0, rt.format);
        Graphics.Blit(rt, tmpCompose, _composeMat);
        rt.DiscardContents();
        Graphics.Blit(tmpCompose, rt);
        RenderTexture.ReleaseTemporary(tmpCompose);
    }

    void UpdateBlurRender()
    {
            rt2.DiscardContents();
            _iterations = Mathf.Clamp(_iterations, 0, 15);
            _spread = Mathf.Clamp(_spread, 0f, 6f);

            RenderTexture buffer = RenderTexture.GetTemporary(_downSampleRT_Width, _downSampleRT_Height, 0, RenderTextureFormat.RGB565);
            buffer.name = "downSampleBuffer";
            //设置降低分辨率后的模糊尺寸
            float texSize = 0.5f * _blurSize;
            float threshold = _bloomThreshold;
            float intensity = _bloomIntensity;
            // Rage mode swaps in its own bloom threshold and intensity.
            if (_isRageModeEffectEnabled)
            {
                threshold = _rageModebloomThreshold;
                intensity = _rageModebloomIntensity;
            }
            // Also published globally; OnDestroy resets it to 0.
            Shader.SetGlobalFloat("_gBloomThreshold", threshold);
            _paramVec4.Set(texSize, texSize, threshold, intensity);
            _blurMat.SetVector("_ParamVec4", _paramVec4);
            // RTDebug path: layers rendered with debugShader become the bloom source instead of
            // the full scene.
            if (!_isBloomAll)
            {
                UpdateRTWithShader(RTDebug, debugShader);
                _blurMat.SetTexture("_MainTex", RTDebug);
                Graphics.Blit(RTDebug, buffer, _blurMat, 0);
            }
            else
            {
                _blurMat.SetTexture("_MainTex", rt);
                Graphics.Blit(rt, buffer, _blurMat, 0);
            }
            // Each iteration runs pass 2 twice, with the last two vector components selecting the
            // direction, and widens the radius by _spread. With _blurSize 1 and _spread 0.78,
            // iteration 0 uses 0.5 and iteration 1 uses 1.28.
            for (int i = 0; i < _iterations; i++)
            {
                //设置模糊尺寸
                texSize = 0.5f * _blurSize + _spread * i;
                RenderTexture buffer2 = RenderTexture.GetTemporary(_downSampleRT_Width, _downSampleRT_Height, 0, RenderTextureFormat.RGB565);
                buffer2.name = "tmpBuffer2";
                //垂直高斯模糊
                _paramVec4.Set(texSize, texSize, 0, 1);
                _blurMat.SetVector("_ParamVec4", _paramVec4);
                Graphics.Blit(buffer, buffer2, _blurMat, 2);
                // Each temporary is released as soon as its successor holds the result, so at most
                // two downsample buffers exist at once.
                RenderTexture.ReleaseTemporary(buffer);
                buffer = buffer2;

                buffer2 = RenderTexture.GetTemporary(_downSampleRT_Width, _downSampleRT_Height, 0, RenderTextureFormat.RGB565);
                _paramVec4.Set(texSize, texSize, 1, 0);
                _blurMat.SetVector("_ParamVec4", _paramVec4);
                //水平高斯模糊
                Graphics.Blit(buffer, buffer2, _blurMat, 2);
                RenderTexture.ReleaseTemporary(buffer);
                buffer = buffer2;
            }
            //产生bloom效果
            _blurMat.SetTexture("_Bloom", buffer);
            // Pass 1 merges the blurred _Bloom buffer with rt into a full-size temporary, which is
            // then copied back into rt.
            RenderTexture tmpBloom = RenderTexture.GetTemporary(rt.width, rt.height, 0, rt.format);
            Graphics.Blit(rt, tmpBloom, _blurMat, 1);
            rt.DiscardContents();
            Graphics.Blit(tmpBloom, rt);
            RenderTexture.ReleaseTemporary(tmpBloom);

            // The last blur buffer is released only after the composite has read it.
            RenderTexture.ReleaseTemporary(buffer);
        
    }

    void UpdateMotionBlur()
    {
        // _motionBlurFactor is limited to 0..0.92, so the value passed ranges from 1 down to 0.08;
        // a factor of 0.75 gives 0.25.
        _motionBlurMat.SetFloat("_AccumFactor", 1 - _motionBlurFactor);
        Graphics.Blit(rt, rtAccum, _motionBlurMat);
    }
 
    void UpdateTransparentFX(){
            // Renders only the transparent-effect layer, after bloom, onto a zero-alpha black
            // background, then composites it into rt with _compseFxMat, which also receives rt as
            // _MainTex2.
            _camClone.cullingMask = 0;
            _camClone.backgroundColor = BlackColor;
            AddCameraCullingMask(_camClone, EW_CAMERA_LAYER.TRANSPARENT_FX);
            UpdateRT(rtTransparentFX);
            _compseFxMat.SetTexture("_MainTex", rtTransparentFX);
            _compseFxMat.SetTexture("_MainTex2", rt);
            Graphics.Blit(rtTransparentFX, rt, _compseFxMat);
    }

    private void UpdateRT(RenderTexture renderTexture)
    {
        // Saves and restores RenderTexture.active around the render so the caller's active target
        // is unchanged; the clone keeps the given texture as its target afterwards.
        RenderTexture oldTarget = RenderTexture.active;
        _camClone.targetTexture = renderTexture;
        RenderTexture.active = _camClone.targetTexture;
        _camClone.Render();
        RenderTexture.active = oldTarget;
    }

    private void UpdateRTWithShader(RenderTexture renderTexture, Shader shader)
    {
        // Adds the unstatic-object layer to whatever mask the clone currently has and draws only
        // objects whose shaders carry a BloomRender tag, using the matching subshader of the given
        // shader; RenderTexture.active is left alone.
        _camClone.backgroundColor = BlackColor;
        AddCameraCullingMask(_camClone, EW_CAMERA_LAYER.UNSTATIC_OBJ);
        _camClone.targetTexture = renderTexture;
        _camClone.RenderWithShader(shader, "BloomRender");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // 没有还原SetGlobalFloat的话，会影响UI界面的渲染
        Shader.SetGlobalFloat("_gBloomThreshold", 0);
        // Releases the textures and, when bloom was on, switches the global bloom keywords off.
        ClearRT();
        ClearBlitMaterials();
    }
}

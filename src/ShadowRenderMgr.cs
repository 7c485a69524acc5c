/*
 * Renders a shadow map for a directional light with an orthographic camera and publishes it to
 * shaders. Start configures the camera once from the quality config and level light info,
 * rendering only the unstatic-object layer with a replacement shader into rtDepth. Each LateUpdate
 * places the camera 30 units behind the focus point along the light and publishes a matrix that
 * maps world positions into rtDepth's 0..1 texture space. A preview mode temporarily swaps the
 * target, light direction and LOD until RevertDefaultTarget restores them.
 */
using UnityEngine;

public class ShadowRenderMgr : Singleton<ShadowRenderMgr>
{
    private Camera _shadowCamera;
    protected Transform _shadowCameraTransform;
    private RenderTexture rtDepth;
    public GraphicsQuality _selfShadowQualityFilter = GraphicsQuality.MID;

    public Shader _depthShader;
    public Shader _shadowShader;
    public string _shadowCasterTag;
    [Range(0f, 1f)]
    public float _shadowStrength = 0.7f;
    public Texture _shadowBorder;

    private Matrix4x4 world2ProjView;
    private Matrix4x4 correction;
    private Matrix4x4 matrix_vp;
    private Matrix4x4 projM;

    /// <summary>
    /// Light direction saved by SetTargetPosAndDLight so that RevertDefaultTarget can restore it.
    /// </summary>
    private Vector3 dLightForwardLast = Vector3.zero;
    private Vector3 dLightForward = Vector3.zero;
    private LevelLightInfo _levelLightInfo;

    private Texture2D texSceneDepth;

    private Vector3 _targetPos = Vector3.zero;

    private int resolution;

    /// <summary>
    /// False until Start completes; LateUpdate and the preview calls do nothing before then or
    /// after OnDestroy.
    /// </summary>
    private bool _isInitialized = false;

    private bool isPreview = false;

    private bool _shadowcaster_characters_enabled = true;

    protected override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    protected void Start ()
    {
        // Default size, replaced by the configured shadow-map size only when shadows are on.
        resolution = 1024;
        // Disabling here triggers OnDisable, which sets SHADOW_OFF, so shaders drop shadows on low
        // quality, when shadows are off, or when there is no directional light.
        if((int)GraphicQualityManager.graphicQuality < 1 || !GraphicQualityManager.qualityConfig._isShadowEnabled)
        {
            this.enabled = false;
            return;
        }
        resolution = GraphicQualityManager.qualityConfig._ShadowMapSize;
        DirectionalLightRender d = FindObjectOfType<DirectionalLightRender>();
        if (d == null)
        {
            this.enabled = false;
            return;
        }
        dLightForward = d.transform.forward;

        // Start reads _shadowLOD from this object directly, so the scene needs a LevelLightInfo.
        _levelLightInfo = FindObjectOfType<LevelLightInfo>();

        _shadowCamera = this.gameObject.AddComponent<Camera>();
        _shadowCamera.orthographic = true;
        _shadowCameraTransform = _shadowCamera.transform;
        SetShadowLOD(_levelLightInfo._shadowLOD);
        _shadowCamera.farClipPlane = 50;
        _shadowCamera.nearClipPlane = 0.1f;
        // Later overwritten by SolidColor with a white background, which is the clear actually
        // used.
        _shadowCamera.clearFlags = CameraClearFlags.Depth;
        _shadowCamera.useOcclusionCulling = false;
        _shadowCamera.transform.forward = dLightForward;
        _shadowCamera.transform.position = d.transform.position;
        _shadowCamera.enabled = true;
        _shadowCamera.depth = -2;
        _shadowCamera.clearFlags = CameraClearFlags.SolidColor;
        _shadowCamera.backgroundColor = Color.white;
        _shadowCamera.cullingMask = 0;
        if(_levelLightInfo._shadowLOD == ShadowLOD.Battle)
        {
            // Battle framing uses a fixed 1.7 aspect instead of the screen's.
            _shadowCamera.aspect = 1.7f;
        }
        AddCameraCullingMask(_shadowCamera, EW_CAMERA_LAYER.UNSTATIC_OBJ);

        if(_shadowcaster_characters_enabled)
        {
            // Quality at or above _selfShadowQualityFilter (MID by default) gets the depth shader
            // with an ARGB32 target and a depth buffer; lower quality uses the shadow shader into
            // RGB565 without depth.
            if((int)GraphicQualityManager.graphicQuality >= (int)_selfShadowQualityFilter)
            {
                rtDepth = new RenderTexture(resolution, resolution, 16, RenderTextureFormat.ARGB32);
                // Replacement draws only objects whose shaders carry the _shadowCasterTag tag; all
                // other objects are skipped.
                _shadowCamera.SetReplacementShader(_depthShader, _shadowCasterTag);
            }
            else
            {
                rtDepth = new RenderTexture(resolution, resolution, 0, RenderTextureFormat.RGB565);
                _shadowCamera.SetReplacementShader(_shadowShader, _shadowCasterTag);
            }
            rtDepth.name = "depth";
            rtDepth.filterMode = FilterMode.Point;
            rtDepth.generateMips = false;
            rtDepth.wrapMode = TextureWrapMode.Clamp;
            rtDepth.hideFlags = HideFlags.HideAndDontSave;
        }

        correction = Matrix4x4.identity;
        // Correction maps clip space -1..1 to texture space 0..1 on each axis: x' = 0.5x + 0.5, so
        // -1 becomes 0 and 1 becomes 1.
        correction.SetColumn(3, new Vector4(0.5f, 0.5f, 0.5f, 1.0f));

        correction.m00 = 0.5f;
        correction.m11 = 0.5f;
        correction.m22 = 0.5f;

        _targetPos = CameraController.Instance.FocusLastFrame;
       
        _shadowCamera.targetTexture = rtDepth;
        _shadowCamera.cullingMask = 0;
        AddCameraCullingMask(_shadowCamera, EW_CAMERA_LAYER.UNSTATIC_OBJ);

        _isInitialized = true;
    }

    private void SetShadowLOD(ShadowLOD _shadowLOD)
    {
        // Orthographic half-height per level type: 8 for battle, 12 for town, 5 for boss battle
        // and 1 for preview; any other value leaves the size unchanged.
        switch(_shadowLOD)
        {
            case ShadowLOD.Battle:
                _shadowCamera.orthographicSize = 8.0f;
                break;
            case ShadowLOD.Town:
                _shadowCamera.orthographicSize = 12f;
                break;
            case ShadowLOD.BossBattle:
                _shadowCamera.orthographicSize = 5f;
                break;
            case ShadowLOD.Preview:
                _shadowCamera.orthographicSize = 1;
                break;
            default:
                break;
        }
    }

    private void UpdateShadowCaster_Characters()
    {
        // Reapplies the target texture and the unstatic-object-only mask that Start set.
        _shadowCamera.targetTexture = rtDepth;
        _shadowCamera.cullingMask = 0;
        AddCameraCullingMask(_shadowCamera, EW_CAMERA_LAYER.UNSTATIC_OBJ);
    }

    // Update is called once per frame
    void LateUpdate ()
    {
        if(!_isInitialized)
        {
            return;
        }
        UpdateTransform();
        
        UpdateMatrix();
        Shader.SetGlobalMatrix("_DirLight_VP", matrix_vp);

        Shader.SetGlobalTexture("_DepthTexture", rtDepth);
        Shader.SetGlobalTexture("_ShadowBorder", _shadowBorder);
        Shader.SetGlobalFloat("_shadowStrength", _shadowStrength);
    }

    public void SetTargetPosAndDLight(Vector3 targetPosition, Transform newDLightTransform, ShadowLOD _shadowLOD)
    {
        if(!_isInitialized)
        {
            return;
        }
        _targetPos = targetPosition;
        // The previous direction is saved on every call, so a second call before
        // RevertDefaultTarget saves the first preview's direction, and reverting then returns to
        // that.
        dLightForwardLast = dLightForward;
        dLightForward = newDLightTransform.forward;
        SetShadowLOD(_shadowLOD);
        isPreview = true;
    }

    public void RevertDefaultTarget()
    {
        // Does nothing unless a preview is active, so the saved direction is restored at most once
        // per preview.
        if(!_isInitialized || !isPreview)
        {
            return;
        }
        isPreview = false;
        _targetPos = CameraController.Instance.FocusLastFrame;
        dLightForward = dLightForwardLast;
        SetShadowLOD(_levelLightInfo._shadowLOD);
    }

    private void AddCameraCullingMask(Camera cam, EW_CAMERA_LAYER layerMask)
    {
        cam.cullingMask |=  1 << ((int)layerMask);
    }

    private void ClearCameraCullingMask(Camera cam, EW_CAMERA_LAYER layerMask)
    {
        cam.cullingMask &= ~(1 << ((int)layerMask));
    }

    private void UpdateTransform()
    {
        if(!isPreview)
        {
            //读取相机焦点
            _targetPos = CameraController.Instance.FocusLastFrame;
        }
        //平行向量 x 30 的单位长度 向光源反方向后退, 拉近距离可以减少elevation沿着法线方向的额外采样值
        Vector3 backLightDir = -dLightForward * 30;
        // The camera sits 30 units opposite the light direction from the target and looks along
        // the light; with the far plane at 50, casters up to 20 units beyond the target still fall
        // inside.
        _shadowCameraTransform.position = _targetPos + backLightDir;

        _shadowCameraTransform.forward = dLightForward;
    }

    private void UpdateMatrix()
    {
        // Applied as world-to-view, then projection, then correction, so shaders get 0..1
        // coordinates for looking up rtDepth.
        matrix_vp = correction * _shadowCamera.projectionMatrix * _shadowCamera.worldToCameraMatrix;
    }

    void OnEnable()
    {
        // Keywords are global, so every shader's shadow variant follows this component's enabled
        // state.
        Shader.EnableKeyword("SHADOW_ON");
        Shader.DisableKeyword("SHADOW_OFF");
    }

    void OnDisable()
    {
        Shader.EnableKeyword("SHADOW_OFF");
        Shader.DisableKeyword("SHADOW_ON");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Destroy(rtDepth);
        rtDepth = null;

        // Clears the globals that LateUpdate set, so shaders stop pointing at the destroyed
        // texture.
        Shader.SetGlobalTexture("_DepthTexture", null);
        Shader.SetGlobalTexture("_ShadowBorder", null);
        Shader.EnableKeyword("SHADOW_OFF");
        Shader.DisableKeyword("SHADOW_ON");
        _isInitialized = false;
    }
}

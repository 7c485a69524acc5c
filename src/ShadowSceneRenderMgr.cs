/*
 * Renders the shadow-caster layer into a depth render texture from a hidden orthographic camera
 * that looks along the scene's directional light, and publishes that texture to shaders as
 * _DepthSceneTexture. Start does the setup once, or disables the component when graphics quality
 * is below Normal, the interactive scene shadow setting is off, or no DirectionalLightRender
 * exists. Each LateUpdate moves the camera to follow the camera controller's focus, renders it by
 * hand and rebinds the texture. OnDestroy frees the texture and clears the global binding.
 */
#define LOGGING_LEVEL_ERROR
using UnityEngine;

public class ShadowSceneRenderMgr : Singleton<ShadowSceneRenderMgr>
{
    #region Variables

    private Camera _shadowCamera;

    // Cache the transform camera.
    protected Transform _shadowCameraTransform;

    private RenderTexture rtDepth;
    private RenderTexture rtDepthScene;

    public Shader _depthShader;
    public Shader _shadowShader;
    public string _shadowCasterTag;

    public Texture _shadowBorder;

    [Range(0, 1)]
    public float _shadowStrength = 0.7f;

	public GraphicsQuality _selfShadowQualityFilter;

    private bool _shadowcaster_scene_enabled = true;
    #endregion

    Matrix4x4 world2ProjView;
    Matrix4x4 correction;
    Matrix4x4 projM;

    private Vector3 dLightForwardLast;
    Vector3 dLightForward;

    private LevelLightInfo _levelLightInfo;


    private Texture2D texSceneDepth;

    private Vector3 _targetPos;
    private int resolution;
    private bool _isInitialized = false;

    // check singleton
    protected override void Awake()
    {
        base.Awake();
    }

    protected void Start()
    {
        // This starting value is replaced by the configured map size once the checks below pass.
        resolution = 1024;
        if (GraphicQualityManager.graphicQuality < GraphicsQuality.Normal 
            || !GraphicQualityManager.qualityConfig._isShadowSceneInteractiveEnabled)
        {
            this.enabled = false;
            return;
        }

        resolution = GraphicQualityManager.qualityConfig._ShadowMapSize;
        _shadowcaster_scene_enabled = GraphicQualityManager.qualityConfig._isShadowSceneInteractiveEnabled;
        DirectionalLightRender _dirLight = GameObject.FindObjectOfType<DirectionalLightRender>();
        if (_dirLight == null)
        {
            this.enabled = false;
            return;
        }
        dLightForward = _dirLight.transform.forward;
        _levelLightInfo = FindObjectOfType<LevelLightInfo>();

        _shadowCamera = this.gameObject.AddComponent<Camera>();
        _shadowCamera.orthographic = true;
        _shadowCameraTransform = _shadowCamera.transform;
        // Needs a LevelLightInfo in the scene. Ortho size is half the view height, so Battle's 8
        // covers 16 world units vertically.
        SetShadowLOD(_levelLightInfo._shadowLOD);
        _shadowCamera.farClipPlane = 50f;
        _shadowCamera.nearClipPlane = 0.1f;
        _shadowCamera.clearFlags = CameraClearFlags.Depth;
        _shadowCamera.useOcclusionCulling = false;

        _shadowCamera.transform.forward = dLightForward;
        _shadowCamera.transform.position = _dirLight.transform.position;
        _shadowCamera.enabled = false;

        _shadowCamera.depth = -2;
        // This overrides the Depth clear set above, so each render starts from a white background.
        _shadowCamera.clearFlags = CameraClearFlags.Color;
        _shadowCamera.backgroundColor = Color.white;
        // The unstatic layer added here lasts only until the first LateUpdate, which resets the
        // mask to the shadow-caster layer alone.
        _shadowCamera.cullingMask = 0;
        if (_levelLightInfo._shadowLOD == ShadowLOD.Battle)
        {
            // With aspect 1.7 and size 8, the view is 16 units tall and 27.2 units wide.
            _shadowCamera.aspect = 1.7f;
        }
        AddCameraCullingMask(_shadowCamera, EW_CAMERA_LAYER.UNSTATIC_OBJ); // main player & npc

        
        if (_shadowcaster_scene_enabled)
        {
            // The depth target is half the configured size, so a size of 2048 gives a 1024 by 1024
            // texture.
            resolution /= 2;
            rtDepthScene = new RenderTexture(resolution, resolution, 0, RenderTextureFormat.Depth);
            rtDepthScene.name = "depthScene";
            rtDepthScene.filterMode = FilterMode.Bilinear;
            rtDepthScene.generateMips = false;
            rtDepthScene.wrapMode = TextureWrapMode.Clamp;
            rtDepthScene.hideFlags = HideFlags.HideAndDontSave;
        }
        else
        {
            texSceneDepth = new Texture2D(1, 1);
            texSceneDepth.SetPixel(0, 0, Color.white);
            texSceneDepth.Apply();
            texSceneDepth.hideFlags = HideFlags.HideAndDontSave;
        }

        // Maps clip space from [-1,1] to [0,1] on each axis, as x becomes 0.5x + 0.5: -1 maps to 0
        // and 1 maps to 1.
        correction = Matrix4x4.identity;
        correction.SetColumn(3, new Vector4(0.5f, 0.5f, 0.5f, 1.0f));
        correction.m00 = correction.m11 = correction.m22  = 0.5f;

        _targetPos = CameraController.Instance.FocusLastFrame;

        _isInitialized = true;
    }

    private void SetShadowLOD(ShadowLOD _shadowLOD)
    {
        switch (_shadowLOD)
        {
            case ShadowLOD.Battle:
                _shadowCamera.orthographicSize = 8;
                break;
            case ShadowLOD.Town:
                _shadowCamera.orthographicSize = 12;
                break;
			case ShadowLOD.BossBattle:
				_shadowCamera.orthographicSize = 5;
				break;
            case ShadowLOD.Preview:
                _shadowCamera.orthographicSize = 1;
                break;
            default:
                break;
        }
    }

    #region update shadowcaster
    /// <summary>
    /// The camera is disabled, so this explicit Render is its only draw; it fills rtDepthScene with
    /// the shadow-caster layer only.
    /// </summary>
    private void UpdateShadowCaster_Scene()
    {
        _shadowCamera.targetTexture = rtDepthScene;
        _shadowCamera.cullingMask = 0;        
        AddCameraCullingMask(_shadowCamera, EW_CAMERA_LAYER.SHADOWCASTER);
        _shadowCamera.Render();
    }
    #endregion

    void LateUpdate()
    {
        // Does nothing until Start has finished all setup.
        if (!_isInitialized)
        {
            return;
        }
        UpdateTransform();
        UpdateMatrix();

        UpdateShadowCaster_Scene();

        Shader.SetGlobalTexture("_DepthSceneTexture", rtDepthScene);
        
    }

    private void AddCameraCullingMask(Camera cam, EW_CAMERA_LAYER layerMask)
    {
        // The layer value is masked to 0..31 so the shift stays within an int; layer 8, for
        // example, sets bit 256.
        cam.cullingMask |= 1 << ((int)layerMask & 31);
    }

    private void ClearCameraCullingMask(Camera cam, EW_CAMERA_LAYER layerMask)
    {
        // Clears the same bit that AddCameraCullingMask sets.
        cam.cullingMask &= ~(1 << ((int)layerMask & 31));
    }


    private void UpdateTransform()
    {
        _targetPos = CameraController.Instance.FocusLastFrame;
        // The camera sits 30 units back along the light from the focus, so with the 50-unit far
        // plane it captures up to 20 units beyond the focus.
        Vector3 rayToTarget = -dLightForward * 30;
        _shadowCameraTransform.position = _targetPos + rayToTarget;
        _shadowCameraTransform.forward = dLightForward;
    }

    private void UpdateMatrix()
    {
    
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();

        Object.Destroy(rtDepthScene);
        rtDepthScene = null;
        
        // The global binding is cleared only when the scene caster was enabled.
        if (_shadowcaster_scene_enabled)
        {
            Shader.SetGlobalTexture("_DepthSceneTexture", null);
        }
        _isInitialized = false;
    }
    
}

/*
 * Publishes per-level lighting values as global shader properties every frame, so any material
 * using those property names picks them up without a reference to this object. A directional light
 * object adds its direction and colour when it carries a DirectionalLightRender. A random
 * countdown replays a lightning curve, and the same curve also runs on a fixed repeating cycle. On
 * destroy most of these globals go back to zero or black so a later scene does not inherit them.
 */
using System;
using UnityEngine;

public class LevelLightInfo : MonoBehaviour
{
	public float _SpotLight_Factor = 1;
	public float _AmbientFactor = 1;
	public float _Shininess = 20;
	public float _gloss = 1;
	public float _LightningCycle = 5;
    public GameObject _directionalLightObj = null;
    DirectionalLightRender _directionalLight;
    Transform _lightTransform;

    public Color _AmbientColor;
    public Color _RimColorDefault;

    public AnimationCurve _lightingCurve;
    public float _LightningFactor;
    public float _lightningTimerThresholdMin;
    public float _lightningTimerThresholdMax;
    public float _lightningInstensity;
    float _lightningTimer = 0.0f;
    float _lightningFactor;

    public ShadowLOD _shadowLOD = ShadowLOD.Battle;

    void OnDestroy()
    {
        Shader.SetGlobalFloat("_LightningFactor", 0f);
        Shader.SetGlobalFloat("_Ambient", 0f);
        Shader.SetGlobalFloat("_Shininess", 0f);
        Shader.SetGlobalFloat("_gloss", 0f);
        Shader.SetGlobalColor("_RimColorDefault", Color.black);
        Shader.SetGlobalVector("_Default_LightDir", Vector3.zero);
        Shader.SetGlobalColor("_Default_LightColor", Color.black);
        Shader.SetGlobalFloat("_SpotLight_Factor", 0);
    }

    void Awake()
    {
        
            // _directionalLightObj must be assigned before Awake, since its component and
            // transform are cached here and reused every frame.
            _directionalLight = _directionalLightObj.GetComponent<DirectionalLightRender>();
            _lightTransform = _directionalLightObj.transform;
    
    }

    void Start()
    {
        // The first countdown is a random length between min and max; e.g. min 2 and max 6 gives a
        // value from 2 up to 6 seconds.
        _lightningTimer = (_lightningTimerThresholdMin + UnityEngine.Random.Range(0.0f, _lightningTimerThresholdMax - _lightningTimerThresholdMin));
    }

    void Update()
    {
        // Unity's bool conversion is false when the component is missing or destroyed, so light
        // direction and colour are then left as they were.
        if ((bool)_directionalLight)
        {
            Shader.SetGlobalVector("_Default_LightDir", -_lightTransform.forward);
            Shader.SetGlobalColor("_Default_LightColor", _directionalLight.color);
        }
        Shader.SetGlobalColor("_RimColorDefault", _RimColorDefault);
        Shader.SetGlobalColor("_AmbientColor", _AmbientColor);
        // Negative inspector values are clamped to 0 before reaching the shaders.
        Shader.SetGlobalFloat("_Ambient", Mathf.Max(0f, _AmbientFactor));
        Shader.SetGlobalFloat("_Shininess", Mathf.Max(0f, _Shininess));
        Shader.SetGlobalFloat("_gloss", Mathf.Max(0f, _gloss));
        Shader.SetGlobalFloat("_SpotLight_Factor", Mathf.Max(0f, _SpotLight_Factor));
        // When less than one frame remains, a new random countdown starts and the elapsed flash
        // time restarts at 0; otherwise the countdown shrinks and the flash time grows by the same
        // frame time.
        if (_lightningTimer < Time.deltaTime)
        {
            _lightningTimer = (_lightningTimerThresholdMin + UnityEngine.Random.Range(0.0f, _lightningTimerThresholdMax - _lightningTimerThresholdMin));
            _lightningFactor = 0f;
        }
        else
        {
            _lightningTimer -= Time.deltaTime;
            _lightningFactor += Time.deltaTime;
        }
        if (_lightingCurve != null)
        {
            // The curve is read at seconds since the last reset, scaled by _lightningInstensity,
            // so each countdown replays the flash shape from its start.
            float value = _lightingCurve.Evaluate(_lightningFactor) * _lightningInstensity;
            Shader.SetGlobalFloat("_Lightning_Factor", Mathf.Max(0f, value));
            // Cycle position lies in [0,1): with a cycle of 5 and Time.time 12, 12 % 5 = 2 and 2 /
            // 5 = 0.4.
            float lightningFactor = _lightingCurve.Evaluate(Time.time % _LightningCycle / _LightningCycle);
            Shader.SetGlobalFloat("_LightningFactor", Mathf.Max(0f, lightningFactor));
        }
    }
}

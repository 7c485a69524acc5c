/*
 * Feeds two point lights and one directional light to shaders as global properties every frame.
 * Their transforms are cached in Start, so the lights must be assigned by then.
 */
using UnityEngine;

public class LightRenderMgr : Singleton<LightRenderMgr>
{
    public PointLightRender _point1;
    public PointLightRender _point2;
    public DirectionalLightRender _dLight;

    private Transform _dLightTransform;
    public Transform DLightTransform { get { return _dLightTransform; } }
    private Transform _point1Transform;
    private Transform _point2Transform;

    void Start()
    {
        if(_dLight)
        {
            _dLightTransform = _dLight.transform;
        }
        if(_point1)
        {
            _point1Transform = _point1.transform;
        }
        if(_point2)
        {
            _point2Transform = _point2.transform;
        }
    }

    void Update()
    {
        // A missing point light publishes zero intensity, white colour and range 0.1; a present
        // one has its range floored at 0.1 and its intensity at 0.
        if(_point1)
        {
            Shader.SetGlobalVector("_LightPosInWorld1", _point1Transform.position);
            Shader.SetGlobalFloat("_LightRange1", Mathf.Max(0.1f, _point1.range));
            Shader.SetGlobalColor("_LightColor1", _point1.color);
            Shader.SetGlobalFloat("_LightIntensity1", Mathf.Max(0, _point1.intensity));
        }
        else
        {
            Shader.SetGlobalVector("_LightPosInWorld1", Vector4.zero);
            Shader.SetGlobalColor("_LightColor1", Color.white);
            Shader.SetGlobalFloat("_LightIntensity1", 0);
            Shader.SetGlobalFloat("_LightRange1", 0.1f);
        }

        if(_point2)
        {
            Shader.SetGlobalVector("_LightPosInWorld2", _point2Transform.position);
            Shader.SetGlobalFloat("_LightRange2", Mathf.Max(0.1f, _point2.range));
            Shader.SetGlobalColor("_LightColor2", _point2.color);
            Shader.SetGlobalFloat("_LightIntensity2", Mathf.Max(0, _point2.intensity));
        }
        else
        {
            Shader.SetGlobalVector("_LightPosInWorld2", Vector4.zero);
            Shader.SetGlobalColor("_LightColor2", Color.white);
            Shader.SetGlobalFloat("_LightIntensity2", 0);
            Shader.SetGlobalFloat("_LightRange2", 0.1f);
        }
        // Without a directional light, its globals keep whatever values they last had.
        if (_dLight)
        {
            Shader.SetGlobalColor("_DPreviewLightColor", _dLight.color);
            // Negated forward, so the vector points from the scene toward the light.
            Shader.SetGlobalVector("_DPreviewLightDir", (-_dLightTransform.forward));
        }
    }
}

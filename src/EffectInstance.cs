using UnityEngine;

/// <summary>
/// One pooled effect object that GlobalEffectManager plays. It lives lifeTick seconds, then
/// DeadTick more while its light fades, and is then finished and handed back to the pool.
/// </summary>
public class EffectInstance : MonoBehaviour
{
	/// <summary>
	/// Playing time in seconds.
	/// </summary>
	public float _lifeTime = 1f;
	/// <summary>
	/// Trailing time after playing, while the point light fades.
	/// </summary>
	public float _deadTime = 0f;
	/// <summary>
	/// Set when only forced finishes (pool recycling) may stop the effect.
	/// </summary>
	public bool _considerForce = false;
	public Light _pointLight;

	[HideInInspector]
	public float lifeTick;
	[HideInInspector]
	public float DeadTick;
	[HideInInspector]
	public EW_EFFECT_ID ID;

	[HideInInspector]
	public Transform myTransform;
	[HideInInspector]
	public GameObject myObject;

	protected bool effectStarted;
	protected Vector3 _localScale = Vector3.one;
	protected float _lightIntensity;

	protected virtual void Awake()
	{
		myTransform = transform;
		myObject = gameObject;
		_localScale = myTransform.localScale;
		lifeTick = _lifeTime;
		DeadTick = _deadTime;
		if (_pointLight != null)
		{
			_lightIntensity = _pointLight.intensity;
		}
	}

	public virtual void BeginEffect()
	{
		if (_pointLight != null)
		{
			_pointLight.intensity = _lightIntensity;
		}
	}

	public virtual void FinishEffect(bool force)
	{
		effectStarted = false;
	}

	/// <summary>
	/// Fades the light over the trailing time: full at its start, off at its end.
	/// </summary>
	public void UpdatePointLight()
	{
		if (_pointLight != null && _deadTime > 0f)
		{
			_pointLight.intensity = _lightIntensity * Mathf.Clamp01(DeadTick / _deadTime);
		}
	}
}

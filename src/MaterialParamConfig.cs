/*
 * Animates one material property. Init(Material) binds the material, and Start copies settings
 * from a template config, then either applies an instant value once or starts a timer. Each Update
 * advances the timer and sets an interpolated or pulsing value while the parameter is Valid; once
 * it is not, Update writes the final value and ends. Stop ends early and can optionally jump to
 * the end value. Which path runs depends on where _type falls against CLASS_TIME, CLASS_TIME_LOOP
 * and CLASS_TIME_INVALID.
 */
using UnityEngine;

[System.Serializable]
public class MaterialParamConfig
{
    public string _name;
    public MAT_PARAM_TYPE _type;
    public float _defaultDuration;
    public MaterialParamValueGroup _valueGroupFrom;
    public MaterialParamValueGroup _valueGroupTo;
    
    private bool _running = false;
    private Material _mat;
    private float _elapsedTime;
    private float _duration;
    private bool _loop;
    private bool _updateTimer;

    private void LogDebug(string format, params object[] args)
    {
        LoggerSingleton<MaterialManager.Logger>.Debug(format, args);
    }

    public string LogName
    {
        get
        {
            return "mat param<" + _name + ">";
        }
    }

    /// <summary>
    /// 当前是否有效
    /// </summary>
    public bool Valid
    {
        get
        {
            // Looping types stay valid for as long as they are running. Other timed types stay
            // valid until the elapsed time reaches the duration. A parameter that is not running
            // is never valid.
            return _running && (_loop || (_updateTimer && _elapsedTime < _duration));
        }
    }

    /// <summary>
    /// 有些配置是特殊时间?
    /// 覆盖默认时间
    /// </summary>
    public bool OverrideDuration
    {
        get;
        set;
    }
    /// <summary>
    /// 实际用的duration
    /// </summary>
    public float Duration
    {
        get;
        set;
    }

    /// <summary>
    /// The material must be bound here before values are applied, since every apply path reads or
    /// writes _mat.
    /// </summary>
    public void Init(Material mat)
    {
        _mat = mat;
        Init();
    }

    private void Init()
    {
        //只有Class_TIME, Interp_TIME会TimeUpdate,不然只会Apply一次就结束
        _updateTimer = _type >= MAT_PARAM_TYPE.CLASS_TIME && _type < MAT_PARAM_TYPE.CLASS_TIME_INVALID;
        //只有大于CLASS_TIME_LOOP的会常驻用到下一次别的Mod覆盖
        _loop = (_type >= MAT_PARAM_TYPE.CLASS_TIME_LOOP);
    }

    //材质配置中的param只在初始化时使用，怕改变value，复制一份
    public void CopyFrom(MaterialParamConfig baseConfig)
    {
        _name = baseConfig._name;
        _type = baseConfig._type;
        _defaultDuration = baseConfig._defaultDuration;
        OverrideDuration = baseConfig.OverrideDuration;
        Duration = baseConfig.Duration;
        _valueGroupFrom = baseConfig._valueGroupFrom;
        _valueGroupTo = baseConfig._valueGroupTo;
        // Recomputes the type-derived flags so they match the copied type.
        Init();
    }

    private void Apply()
    {
        if (_mat.HasProperty(_name))
        {
            if (_type == MAT_PARAM_TYPE.INT_INSTANT)
            {
                _mat.SetInt(_name, _valueGroupTo._intValue);
            }
            else if (_type == MAT_PARAM_TYPE.FLOAT_INSTANT)
            {
                _mat.SetFloat(_name, _valueGroupTo._floatValue);
            }
            else if (_type == MAT_PARAM_TYPE.COLOR_INSTANT)
            {
                _mat.SetColor(_name, _valueGroupTo._colorValue);
            }
            else if (_type == MAT_PARAM_TYPE.TIME_SINCELEVELLOAD)
            {
                _mat.SetFloat(_name, Time.timeSinceLevelLoad);
            }
        }
    }

    public void Update()
    {
        _elapsedTime += Time.deltaTime;
        if (Valid)
        {
            // Example: with a duration of 2 and 0.5 seconds elapsed, perc is 0.25, and a float
            // running from 0 to 4 is set to 1. Looping types clamp at 1 once the duration has
            // passed.
            float perc = Mathf.Clamp01(_elapsedTime / _duration);
            UpdateApply(perc);
        }
        else
        {
            // The final value is written before ending, so the property settles on its target.
            UpdateApply(1f);
            End();
        }
    }

    private void UpdateApply(float perc)
    {
        if (_mat.HasProperty(_name))
        {
            if (_type == MAT_PARAM_TYPE.INT_TRANS)
            {
                int lerpValue = Mathf.RoundToInt(Mathf.Lerp(_valueGroupFrom._intValue, _valueGroupTo._intValue, perc));
                _mat.SetInt(_name, lerpValue);
            }
            else if (_type == MAT_PARAM_TYPE.FLOAT_TRANS)
            {
                float lerpValue = Mathf.Lerp(_valueGroupFrom._floatValue, _valueGroupTo._floatValue, perc);
                _mat.SetFloat(_name, lerpValue);
            }
            else if (_type == MAT_PARAM_TYPE.COLOR_TRANS)
            {
                Color lerpValue = Color.Lerp(_valueGroupFrom._colorValue, _valueGroupTo._colorValue, perc);
                _mat.SetColor(_name, lerpValue);
            }
            else if (_type == MAT_PARAM_TYPE.COLOR_SIN || _type == MAT_PARAM_TYPE.COLOR_SIN_LOOP)
            {
                // The pulse follows the sine of level time times 4, mapped into 0..1. The from
                // color is scaled between zero and full strength, independent of perc.
                float pulse = (Mathf.Sin(Time.timeSinceLevelLoad * 4) * 0.5f + 0.5f);
                Color col = _valueGroupFrom._colorValue * pulse;
                _mat.SetColor(_name, col);
            }
        }
    }

    public void Start(MaterialParamConfig paramConfig)
    {
        CopyFrom(paramConfig);
        // Types below CLASS_TIME are instant: they are applied once and never start the timer.
        if (_type < MAT_PARAM_TYPE.CLASS_TIME)
        {
            Apply();
        }
        else
        {
            _elapsedTime = 0;
            // When OverrideDuration is set, the override duration wins over the default.
            _duration = OverrideDuration ? Duration : _defaultDuration;
            _running = true;
        }
    }

    public void End()
    {
        EndApply();
        _running = false;
    }

    void EndApply()
    {
        // Only the sine pulse types are reset here, to the to color, because their last pulse
        // value depends on when they stopped.
        if ((_type == MAT_PARAM_TYPE.COLOR_SIN || _type == MAT_PARAM_TYPE.COLOR_SIN_LOOP))
        {
            _mat.SetColor(_name, _valueGroupTo._colorValue);
        }
    }

    public void Stop(bool toEnd = false)
    {
        // Moving the timer to the duration makes non-looping types invalid. Passing toEnd also
        // writes the final interpolated value.
        _elapsedTime = _duration;
        if (toEnd)
        {
            UpdateApply(1f);
        }
        EndApply();
        _running = false;
    }
}

/// <summary>
/// How a MaterialParamConfig changes its property. The order is read by MaterialParamConfig:
/// below CLASS_TIME the value is applied once; from CLASS_TIME up to CLASS_TIME_INVALID it runs on a timer;
/// from CLASS_TIME_LOOP up it stays until stopped. CLASS_* are the class markers.
/// </summary>
public enum MAT_PARAM_TYPE
{
    INT_INSTANT = 0,
    FLOAT_INSTANT,
    COLOR_INSTANT,
    TIME_SINCELEVELLOAD,

    CLASS_TIME,
    INT_TRANS,
    FLOAT_TRANS,
    COLOR_TRANS,
    COLOR_SIN,
    CLASS_TIME_INVALID,

    CLASS_TIME_LOOP,
    COLOR_SIN_LOOP,
}

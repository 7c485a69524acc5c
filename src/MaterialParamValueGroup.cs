using UnityEngine;

/// <summary>
/// The int, float and colour value of a MaterialParamConfig end point; the param type decides
/// which one is read. A struct, so copying a config copies its values.
/// </summary>
[System.Serializable]
public struct MaterialParamValueGroup
{
    public int _intValue;
    public float _floatValue;
    public Color _colorValue;
}

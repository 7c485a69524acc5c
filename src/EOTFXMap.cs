/*
 * Asset data that maps each Eot.EOT_TYPE value to an effect name string.
 */
using UnityEngine;

[System.Serializable]
public class EOTFXMap
{
    public Eot.EOT_TYPE     _type;
    public string           _fxName;
}

public class EOTFXMapConfig : ScriptableObject
{
    public EOTFXMap[] _fxMappings;
    public MMediaEffectAC _mmFXConfig;
}

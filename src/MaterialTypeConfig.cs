/*
 * An asset pairing a material type with its base material, its reset config and a list of property
 * names.
 */
using UnityEngine;

public class MaterialTypeConfig : ScriptableObject
{
    public MAT_TYPE _type;
    public Material _baseMat;
    public MaterialModConfig _resetConfig;
    public string[] _validProperties;
}

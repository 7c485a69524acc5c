/*
 * Looks up material type configs. GetConfig scans the list in order and returns the first config
 * with a matching type, or null when none matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialTypeConfigList : ScriptableObject {

    public List<MaterialTypeConfig> _configList;

    public MaterialTypeConfig GetConfig(MAT_TYPE type)
    {
        MaterialTypeConfig config = null;
        foreach (var item in _configList)
        {
            if (item._type == type)
            {
                config = item;
                break;
            }
        }
        return config;
    }
}

/*
 * Groups material parameter configs under a name, type and priority. SetOverrideDuration makes
 * every parameter use the given duration instead of its own default the next time it starts.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MaterialModConfig
{
    public string _name;
    public MAT_MOD_TYPE _type;
    //在一个ModConfig内的优先级，短序到长序
    public int priority;
    public List<MaterialParamConfig> _paramConfigList = new List<MaterialParamConfig>();

    public void SetOverrideDuration(float duration)
    {
        foreach (var param in _paramConfigList)
        {
            param.OverrideDuration = true;
            param.Duration = duration;
        }
    }
}

/*
 * A base config asset whose ParseData does nothing; derived configs can override it to read data.
 */
using UnityEngine;

public class ObjectDataConfig : ScriptableObject {
    public string typeName;
	
	//是否是外部prefab，还是内部的旧的prefab
	[HideInInspector]
	public bool _isPrefab;

    public virtual void ParseData(params object[] dataArgs)
    {
        
    }
}

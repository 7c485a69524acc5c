/*
 * Loads each listed asset path and instantiates it as a child of this object, with zero local
 * position and unit scale. Then it destroys this component so the work happens only once, at
 * Awake.
 */
using UnityEngine;

[System.Serializable]
public class EWObjInfo
{
    public string _objPath;
}

public class DynamicAddObject : MonoBehaviour {

    public EWObjInfo[] _objNames;
	
    void Awake()
    {
        foreach (EWObjInfo objInfo in _objNames)
        {
            // The loaded asset is only a template; the clone made from it is what gets attached.
            GameObject obj = LoadData(objInfo._objPath) as GameObject;
            GameObject go = Instantiate(obj) as GameObject;
            // The clone is parented first, so the local position and scale set next are relative
            // to this object.
            go.transform.parent = gameObject.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            obj = null;
        }
        Destroy(this);
    }

    Object LoadData(string path)
    {
        return Zenmetor.AssetBundles.AssetBundles.Load(path);
    }
}

using UnityEngine;

/// <summary>
/// Asset that describes a combined skinned actor; _skinnedObjDataPath of ACBasicConfig points at
/// one. _basePrefabPath is the model prefab the actor is built on.
/// </summary>
public class ACAssetData : ScriptableObject
{
    [ObjectToPath(typeof(GameObject))]
    public string _basePrefabPath;
    /// <summary>
    /// What the actor's Animator plays with when the model brings none.
    /// </summary>
    public Avatar _avatar;
    public RuntimeAnimatorController _animatorCtrl;
}

/*
 * Armor that adds a skinned body level and skinned-object data paths to the base armor fields.
 */
using Pathfinding.Util;
using UnityEngine;


public class EWSkinnedArmor : EWArmor
{
    public int _skinnedBodyLevel = 0;
    [ObjectToPath(typeof(SkinnedObjectData), false)]
    public string[] _skinnedObjDataList;

    [ObjectToPath(typeof(SkinnedObjectData), false)]
    public string _skinnedBodyObjData;  
}

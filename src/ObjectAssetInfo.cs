/*
 * Pairs a Unity asset object with a path string.
 */
using UnityEngine;


public class ObjectAssetInfo
{
    public Object _asset;
    public string _assetPath;
    
    public ObjectAssetInfo()
    {
    }    
}

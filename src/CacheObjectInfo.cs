/*
 * Wraps one pooled Unity object and tracks whether it is handed out. Init stores the object and
 * its owning pool, then despawns it at once, so every wrapper starts inactive. Spawn and DeSpawn
 * flip the live flag, and DeSpawn also runs the Reset hook. The GameObject subtype also toggles
 * the object's activity and moves it between the scene root and the pool's node.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CacheObjectInfo
{
    public UnityEngine.Object _cachedObject;
    public Dictionary<string, ObjectAssetInfo> _assetInfoDict;
    public bool _active; //是否存活
    protected CacheObjectPool _pool;
    
    public virtual void Init(UnityEngine.Object obj, CacheObjectPool pool)
    {
        _cachedObject = obj;
        _pool = pool;
        // Must run after _pool is assigned, because the GameObject override reparents the object
        // under _pool._poolNode.
        DeSpawn();
    }
    
    public virtual void ProcessInstance(bool spawnNow)
    {
    }
    
    public virtual void ProcessPrefab()
    {
    }
    
    public virtual void Reset()
    {
    }
    
    public virtual void Spawn()
    {
        _active = true;
    }
    
    public virtual void DeSpawn()
    {
        _active = false;
        Reset();
    }
    
    public virtual void Destroy()
    {
        LoggerSingleton<CacheObjectPoolManager.Logger>.Debug("destroy object: " + _cachedObject.name);
        UnityEngine.Object.Destroy(_cachedObject);
    }
}

public class CacheGameObjectInfo : CacheObjectInfo
{
    public GameObject _cachedGameObject
    {
        get
        {
            return _cachedObject as GameObject;
        }
    }
    
    public override void Spawn()
    {
        base.Spawn();
        this._cachedGameObject.SetActive(true);
        this._cachedGameObject.transform.parent = null;
    }
    
    public override void DeSpawn()
    {
        base.DeSpawn();
        this._cachedGameObject.SetActive(false);
        // Parked copies sit under the pool node at its local origin until they are spawned again.
        this._cachedGameObject.transform.parent = _pool._poolNode.transform;
        this._cachedGameObject.transform.localPosition = Vector3.zero;
    }
}

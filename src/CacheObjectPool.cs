/*
 * Keeps instantiated copies of one prefab and hands out inactive ones. Init wraps the prefab in a
 * base wrapper of type T, makes count copies through CreateCacheObject, then runs ProcessPrefab on
 * the base. Both the prefab and its copies survive scene loads. With a count of zero no copies
 * exist, and the prefab object itself is handed out and returned. Lookups match wrappers by their
 * _active flag or by object reference.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class CacheObjectPool
{
    public string _objectTypeName;
    public int _cacheCount;
    public CacheObjectInfo _baseObjInfo;
    public Transform _poolNode;
    /// <summary>
    /// Holds only the copies; the prefab wrapper is kept separately in _baseObjInfo.
    /// </summary>
    protected List<CacheObjectInfo> _cachedObjectList;
    
    public virtual void Init<T>(string typeName, int count, UnityEngine.Object obj, Transform node) where T : CacheObjectInfo, new()
    {
        LoggerSingleton<CacheObjectPoolManager.Logger>.Debug("init pool " + typeName + " using prefab: " + obj.name);
        _objectTypeName = typeName;
        _cacheCount = count;
        _poolNode = node;
        _baseObjInfo = Activator.CreateInstance<T>();
        _baseObjInfo.Init(obj, this);
        UnityEngine.Object.DontDestroyOnLoad(_baseObjInfo._cachedObject);
        _cachedObjectList = new List<CacheObjectInfo>();
        for (int i = 0; i < _cacheCount; i++)
        {
            CreateCacheObject<T>(false);
        }
        // Runs after all initial copies exist, so the copies are cloned from the prefab before
        // this hook touches it.
        _baseObjInfo.ProcessPrefab();
    }
    
    protected virtual T CreateCacheObject<T>(bool spawnNow) where T : CacheObjectInfo, new()
    {
        UnityEngine.Object obj = null;
        // Clones the prefab wrapper's object; every copy is wrapped in a new T, which Init leaves
        // despawned.
        obj = UnityEngine.Object.Instantiate(_baseObjInfo._cachedObject);
        LoggerSingleton<CacheObjectPoolManager.Logger>.Debug("create instance: " + obj.name);
        UnityEngine.Object.DontDestroyOnLoad(obj);
        T objInfo = Activator.CreateInstance<T>();
        objInfo.Init(obj, this);
        objInfo.ProcessInstance(spawnNow);
        _cachedObjectList.Add(objInfo);
        return objInfo;
    }
    
    public virtual void Destroy()
    {
        foreach (CacheObjectInfo i in _cachedObjectList)
        {
            i.Destroy();
        }
        UnityEngine.Object.Destroy(_baseObjInfo._cachedObject);
        // After this the pool cannot be reused, since later calls reach the nulled list or
        // wrapper.
        _cachedObjectList = null;
        _baseObjInfo = null;
    }
    
    public virtual T GetOneFromPool<T>() where T : CacheObjectInfo, new()
    {
        T result = null;
        // Zero-copy mode returns the prefab wrapper every time, even while it is already in use.
        if (_cacheCount == 0)
        {
            result = _baseObjInfo as T;
        }
        else
        {
            // Picks the first inactive copy. This method does not call Spawn, so the wrapper's
            // state stays as it was found.
            foreach (CacheObjectInfo i in _cachedObjectList)
            {
                if (!i._active)
                {
                    result = i as T;
                    break;
                }
            }
            if (result == null)
            {
                // Grows the pool on demand. For example, with 3 copies all active, a fourth is
                // created and kept in the list.
                result = CreateCacheObject<T>(true);
            }
        }
        return result;
    }
    
    public virtual void AddCacheObjectInfo<T>(int addCount) where T : CacheObjectInfo, new()
    {
        for (int i = 0; i < addCount; i++)
        {
            CreateCacheObject<T>(false);
        }
    }
    
    public virtual void ReturnOneBackToPool(UnityEngine.Object obj)
    {
        if (_cacheCount == 0)
        {
            if (_baseObjInfo._cachedObject == obj)
            {
                _baseObjInfo.DeSpawn();
            }
        }
        else
        {
            // Matches by reference; an object that did not come from this pool is ignored without
            // error.
            foreach (CacheObjectInfo i in _cachedObjectList)
            {
                if (i._cachedObject == obj)
                {
                    i.DeSpawn();
                    break;
                }
            }
        }
    }
    
    public void ReturnAllBackToPool()
    {
        if (_cacheCount == 0)
        {
            if (_baseObjInfo._active)
            {
                _baseObjInfo.DeSpawn();
            }
        }
        else
        {
            foreach (CacheObjectInfo i in _cachedObjectList)
            {
                if (i._active)
                {
                    i.DeSpawn();
                }
            }
        }
    }
}

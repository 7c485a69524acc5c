/*
 * Keeps a list of object pools, each found by its type-name string through a linear scan. Awake
 * publishes the instance through Inst and creates the list, so every other call depends on Awake
 * having run. CreatePoolForObject builds a pool on first use and puts its objects under one shared
 * node that is created lazily and survives scene loads; a later call for the same name can only
 * grow a pool. Get, return and destroy calls for an unknown name do nothing, and Get then returns
 * null. DestroyAllPool destroys every pool and the shared node.
 */
#define UNITY_EDITOR
using UnityEngine;
using System.Collections.Generic;

public class CacheObjectPoolManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; if several managers wake, the last one is the one
	/// Inst returns.
	/// </summary>
	private static CacheObjectPoolManager _inst;

    private List<CacheObjectPool> _poolList;

    private Transform _objectPoolNode;
    public static CacheObjectPoolManager Inst { get { return _inst; }} 

    public class Logger : LoggerSingleton<Logger>
    {
        public Logger() { SetLoggerName("Pool"); }
    }

    // Use this for initialization
    void Awake ()
    {
        _inst = this;
        _poolList = new List<CacheObjectPool>();
	}
    
    void OnDestroy ()
    {        
        _poolList = null;
        _inst = null;
    }

    /// <summary>
    /// Returns the first pool whose name matches exactly, or null, which the public methods treat
    /// as "no such pool".
    /// </summary>
    private CacheObjectPool GetPool(string typeName)
    {
        CacheObjectPool ret = null;
        for(int i = 0; i < _poolList.Count; i++)
        {
            CacheObjectPool pool = _poolList[i];
            if(pool._objectTypeName == typeName)
            {
                ret = pool;
                break;
            }
        }

        return ret;
    }

	//Warning: all game object added to a CacheObjectPool will be move to _objectPoolNode.
    public void CreatePoolForObject<T>(string objTypeName, int count, Object obj)
        where T : CacheObjectInfo, new()
    {
        Logger.Debug("create object pool " + objTypeName+ " " + count);
        // try find one
        CacheObjectPool pool = GetPool(objTypeName);
        if(pool == null)
        {   
            pool = new CacheObjectPool();
            if(_objectPoolNode == null)
            {
                GameObject poolNode = new GameObject("objectpool");
                // Vector3.one * 1000f places the node at (1000, 1000, 1000).
                poolNode.transform.localPosition = Vector3.one * 1000f; // set to other usless position
                DontDestroyOnLoad(poolNode);
                _objectPoolNode = poolNode.transform;
            }                        
            pool.Init<T>(objTypeName, count, obj, _objectPoolNode);
            _poolList.Add(pool);

            Logger.Debug("new object pool created for " + objTypeName);
        }
        else
        {
            Logger.Debug("object pool " + objTypeName + " already exist");
            // if cache count < count            
            if(pool._cacheCount > 0 && pool._cacheCount < count)
            {
                int addCount = count - pool._cacheCount;
                pool.AddCacheObjectInfo<T>(addCount);
                pool._cacheCount = count;

                Logger.Debug("object pool " + objTypeName + " add cache object count: " + addCount);
            }
        }        
    }

    public bool CheckHasPool(string objTypeName)
    {
        bool ret = false;
        CacheObjectPool pool = GetPool(objTypeName);
        if(pool != null)
        {
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// Returns null when the pool is missing or hands back no entry; otherwise the entry is spawned
    /// before its object is returned.
    /// </summary>
    public Object GetOneObjectFromPool<T>(string objTypeName)
        where T : CacheObjectInfo, new()
    {
        Object ret = null;
        CacheObjectPool pool = GetPool(objTypeName);
        if(pool != null)
        {
            T info = pool.GetOneFromPool<T>();
            if(info != null)
            {
                info.Spawn();
                ret = info._cachedObject;
            }
        }
        
        return ret;
    }

    public void ReturnOneBackToPool(string objTypeName, Object obj)
    {
        CacheObjectPool pool = GetPool(objTypeName);
        if(pool != null)
        {
            Logger.Debug("return one to pool: " + objTypeName);
            pool.ReturnOneBackToPool(obj);
        }        
    }

    public void ReturnAllBackToPool(string objTypeName)
    {
        CacheObjectPool pool = GetPool(objTypeName);
        if(pool != null)
        {
            Logger.Debug("return all to pool: " + objTypeName);
            pool.ReturnAllBackToPool();
        }        
    }

    public void ReturnAllBackToPool(List<string> objTypeNameList)
    {
        for(int i = 0; i < objTypeNameList.Count; i++)
        {
            ReturnAllBackToPool(objTypeNameList[i]);
        }
    }

    public void DestroyPool(string objTypeName)
    {        
        CacheObjectPool pool = GetPool(objTypeName);
        if(pool != null)
        {
            Logger.Debug("destroy pool: " + objTypeName);
            pool.Destroy();
            // The pool is destroyed before it leaves the list, so its objects are released even
            // though the manager forgets it.
            _poolList.Remove(pool);
        }    
    }

    public void DestroyPool(List<string> objTypeNameList)
    {
        for(int i = 0; i < objTypeNameList.Count; i++)
        {
            DestroyPool(objTypeNameList[i]);
        }
    }

    public void DestroyAllPool()
    {
        Logger.Debug("destroy all pool");
        // go thru all pool
        for(int i = 0; i < _poolList.Count; i++)
        {
            CacheObjectPool pool = _poolList[i];
            pool.Destroy();
        }

        // The list is cleared once after the loop, because removing entries during the index loop
        // would skip pools.
        _poolList.Clear();

        if(_objectPoolNode != null)
        {
            Destroy(_objectPoolNode.gameObject);
        }

        // Nulling the node makes the next CreatePoolForObject build a fresh one.
        _objectPoolNode = null;

    }
}

/*
 * Wraps a pooled game object that carries an ActionController and drives that controller through
 * the pool's life cycle. Init reads the controller from the cached game object and despawns it at
 * once, so new entries start hidden and disabled. ProcessInstance gives each spawned copy its own
 * configuration cloned from the pool's base object, builds its cache and enables it. ProcessPrefab
 * builds the cache only while the pool's cache count is zero and leaves the controller disabled.
 */
using UnityEngine;


// cache with action controller info
public class CacheACInfo : CacheGameObjectInfo
{  
    public ActionController _ac;
    

    public CacheACInfo()
    {
    }
    
    public override void Init(Object obj, CacheObjectPool pool)
    {
        _cachedObject = obj;
        _pool = pool;

        // get action controller
        _ac = _cachedGameObject.GetComponent<ActionController>();
        
        // start de-spawn
        DeSpawn();
    }

    public override void ProcessInstance(bool spawnNow)
    {
        GameObject poolObject = _pool._baseObjInfo._cachedObject as GameObject;
        ActionController acInPool = poolObject.GetComponent<ActionController>();
        // Instantiate clones the base object's config, so setup on this instance leaves the pooled
        // original unchanged; the next line then points the clone at the base object's skill list,
        // so every instance shares that one list.
        _ac.ACDataConfig = Object.Instantiate(acInPool.ACDataConfig) as ACDataConfig;
        _ac.ACDataConfig._skillDataList = acInPool.ACDataConfig._skillDataList;
        _ac.ACDataConfig.Init();
        _ac.ACDataConfig._isPrefab = false;        

        _ac.ACCreateCache();

        // The spawn flag is stored before ACEnable(true) runs, so enabling sees the caller's
        // choice.
        _ac.ACSpawnConfig._spawnInStart = spawnNow;

        _ac.ACEnable(true);
    }

    public override void ProcessPrefab()
    {
        if(_pool._cacheCount == 0)
        {
            _ac.ACCreateCache();            
        }            

        _ac.ACEnable(false);
    }
    
    public override void DeSpawn()
    {
        // set not visible
        base.DeSpawn();
        
        // disable ac
        _ac.ACEnable(false);
    }

    public override void Reset()
    {
        _ac.ResetObject();
    }    
}

/*
 * Wraps a pooled object that carries a VisualGhost component. Init fetches the component and
 * despawns the object at once. ProcessInstance copies the material type and the type name (with
 * "_inst" appended) from the ghost of the pool's base entry and then initialises the ghost.
 * ProcessPrefab does nothing, Spawn and DeSpawn defer to the base class, and Reset resets the
 * ghost.
 */
using UnityEngine;


// cache with visual ghost info
public class CacheVGInfo : CacheGameObjectInfo
{  
    
    public VisualGhost _vg;

    public CacheVGInfo()
    {
    }
    
    public override void Init(Object obj, CacheObjectPool pool)
    {
        _cachedObject = obj;
        _pool = pool;

        _vg = _cachedGameObject.GetComponent<VisualGhost>();

        // disable
        DeSpawn();
    }

    public override void ProcessInstance(bool spawnNow)
    {
        CacheVGInfo poolObject = _pool._baseObjInfo as CacheVGInfo;

        // A base type name of "ghost" becomes "ghost_inst".
        _vg._typeName = poolObject._vg._typeName + "_inst";
        _vg._matType = poolObject._vg._matType;
        _vg.Init();
    }

    public override void ProcessPrefab()
    {
        // do nothing
    }

    public override void Spawn()
    {
        base.Spawn();
    }
    
    public override void DeSpawn()
    {
        // set not visible
        base.DeSpawn();
    }

    public override void Reset()
    {
        _vg.Reset();
    }
}

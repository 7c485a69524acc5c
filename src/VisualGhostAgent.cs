/*
 * Manages the afterimage ghosts of one ActionController. CreateGhost clones the owner and strips
 * the clone's behaviours, colliders, rigidbodies and nav agents. It then adds a VisualGhost and,
 * after one frame, builds a pool keyed by the owner's type name plus "_ghost". The activate
 * methods take objects from that pool, start them with configs of the matching type and track them
 * in _activeGhostList. DeActivateDelayGhost and OnDestroy stop them. InitAgent must run before
 * CreateGhost, and ActivateDelayGhostAtStart waits for _ghostReady, which only CreateGhost sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VisualGhostAgent : MonoBehaviour, EWAgent {

    public bool _visualGhostEnabled;
    public VisualGhostConfig[] _visualGhostConfigArray;
    /// <summary>
    /// When set, Start launches a coroutine that activates the delay ghosts once the pool exists.
    /// </summary>
    public bool _activateDelayAtStart;
    public MAT_TYPE _ghostMatType;

    private ActionController _owner;
    private string _ghostTypeName;
    public string GhostTypeName { get { return _ghostTypeName; } }

    /// <summary>
    /// Ghosts this agent has started. DELAY ghosts leave the list when deactivated; ANIMEVENT
    /// ghosts stay listed until ResetAgent clears it.
    /// </summary>
    List<VisualGhost> _activeGhostList;

    bool _ghostReady;
    bool _delayGhostActivated;

    CacheObjectPoolManager ghostPoolMgr { get { return CacheObjectPoolManager.Inst; } }

    /// <summary>
    /// Forgets the tracked ghosts without deactivating them and clears both flags.
    /// </summary>
    public void ResetAgent()
    {
        _activeGhostList.Clear();

        _ghostReady = false;
        _delayGhostActivated = false;
    }

    public void InitAgent( EWObject owner ) 
    {
        _owner = owner as ActionController;
        // This name keys the pool, and VisualGhost reads it back through GhostTypeName when
        // returning itself.
        _ghostTypeName = _owner.ACDataConfig.typeName + "_ghost";
    }

    void Awake()
    {
        _activeGhostList = new List<VisualGhost>();
    }

    /// <summary>
    /// Deactivates the tracked ghosts immediately, each returning itself to the pool, then returns
    /// every object under this type name.
    /// </summary>
    void OnDestroy()
    {
        if ( _owner != null && _activeGhostList != null )
        {
            for ( int i = 0; i < _activeGhostList.Count; i ++ )
            {
                VisualGhost thisGhost = _activeGhostList[i];
                if ( thisGhost != null )
                    thisGhost.DeActivate( true );
            }
        }
        _activeGhostList = null;

        if ( ghostPoolMgr != null )
        {
            ghostPoolMgr.ReturnAllBackToPool( _ghostTypeName );
        }
    }

    void Start()
    {
        if ( _activateDelayAtStart )
            StartCoroutine( ActivateDelayGhostAtStart() );
    }

    void Update()
    {
        
    }

    void LateUpdate()
    {
        
    }

    public IEnumerator CreateGhost()
    {
        // Cloning the owner's object gives the ghost the same meshes and hierarchy. The steps
        // below strip the clone down to its visuals.
        GameObject ghostPrefab = GameObject.Instantiate( _owner.ThisObject ) as GameObject;
        
        Animator animator = ghostPrefab.GetComponent<Animator>();
        
        if ( animator == null ) 
        {
            //add animator
            animator = ghostPrefab.AddComponent<Animator>();
            //Set avatar
            animator.avatar = _owner.ACConfigAssetData._avatar;
            //Set animator controller
            animator.runtimeAnimatorController = _owner.ACConfigAssetData._animatorCtrl;
        }
        
        ghostPrefab.name = _ghostTypeName;
        
        ActionController ac = ghostPrefab.GetComponent<ActionController>();
        Destroy( ac._agent );

        Transform nodeOthers = ghostPrefab.transform.FindChild("node_others(Clone)");
        if ( nodeOthers != null )
            Destroy( nodeOthers.gameObject );

        // These calls cover only the root. The later GetComponentsInChildren passes also reach
        // inactive children and may list root components again, since they include the root.
        // Destroy is deferred, so every component listed here still exists while the loops run.
        MonoBehaviour[] monoBehaviours = ghostPrefab.GetComponents<MonoBehaviour>();
        foreach ( MonoBehaviour mono in monoBehaviours )
        {
            Destroy( mono );
        }
        
        Collider[] colliders = ghostPrefab.GetComponents<Collider>();
        foreach ( Collider collider in colliders )
        {
            Destroy( collider );
        }
        
        Rigidbody[] rigidBodies = ghostPrefab.GetComponents<Rigidbody>();
        foreach ( Rigidbody rigidBody in rigidBodies )
        {
            Destroy( rigidBody );
        }
        
        NavMeshAgent[] agents = ghostPrefab.GetComponents<NavMeshAgent>();
        foreach ( NavMeshAgent agent in agents )
        {
            Destroy( agent );
        } 
        
        monoBehaviours = ghostPrefab.GetComponentsInChildren<MonoBehaviour>(true);
        foreach ( MonoBehaviour mono in monoBehaviours )
        {
            Destroy( mono );
        }
        
        colliders = ghostPrefab.GetComponentsInChildren<Collider>(true);
        foreach ( Collider collider in colliders )
        {
            Destroy( collider );
        }

        // Added after every strip loop has collected its list, so this new VisualGhost is not
        // destroyed by them.
        VisualGhost prefab = ghostPrefab.AddComponent<VisualGhost>();
        // The material key uses LogName, while the pool key uses the config type name.
        prefab._typeName = _owner.LogName + "_ghost";
        prefab._matType = _ghostMatType;
        prefab.Init();

	    // After this one-frame wait, the deferred Destroy calls have taken effect, so the pool is
	    // built from the stripped clone.
	    yield return null;
        
        // The pool size equals the total number of configs of both types.
        ghostPoolMgr.CreatePoolForObject<CacheVGInfo>(_ghostTypeName, _visualGhostConfigArray.Length, ghostPrefab);

        _ghostReady = true;
    }

    IEnumerator ActivateDelayGhostAtStart()
    {
        // Polls once per frame. It keeps waiting if CreateGhost never completes.
        while ( !_ghostReady )
            yield return null;
        ActivateDelayGhost();
    }

    public void ActivateDelayGhost()
    {
        // The flag stops repeated calls from taking more ghosts. Each call takes one pooled ghost
        // per DELAY config.
        if ( _delayGhostActivated ) return;
        
        for ( int i = 0; i < _visualGhostConfigArray.Length; i ++ )
        {
            VisualGhostConfig thisConfig = _visualGhostConfigArray[i];
            if ( thisConfig._type == GHOST_TYPE.DELAY )
            {
                GameObject ghostObj = ghostPoolMgr.GetOneObjectFromPool<CacheVGInfo>( _ghostTypeName ) as GameObject;
                VisualGhost ghost = ghostObj.GetComponent<VisualGhost>();
                if ( ghost != null )
                {
                    ghost.Activate( _owner, thisConfig );
                    _activeGhostList.Add( ghost );
                }
            }
        }

        _delayGhostActivated = true;
    }

    public void DeActivateDelayGhost( bool immediate )
    {
        if ( !_delayGhostActivated ) return;

        for ( int i = 0; i < _activeGhostList.Count; i ++ )
        {
            VisualGhost ghost = _activeGhostList[i];
            if ( ghost.IsActive && ghost._config._type == GHOST_TYPE.DELAY )
            {
                ghost.DeActivate( immediate );
                // Removing an entry shifts the later ones down, so i steps back to revisit the
                // same index. A ghost deactivated without immediate keeps fading until its next
                // interval but is no longer tracked.
                _activeGhostList.Remove( ghost );
                i --;
            }
        }

        _delayGhostActivated = false;
    }

    /// <summary>
    /// Starts at most one ghost per call, using the first ANIMEVENT config. There is no activated
    /// flag here, so every call takes another pooled object.
    /// </summary>
    public void ActivateAnimEventGhost()
    {
        for ( int i = 0; i < _visualGhostConfigArray.Length; i ++ )
        {
            VisualGhostConfig thisConfig = _visualGhostConfigArray[i];
            if ( thisConfig._type == GHOST_TYPE.ANIMEVENT )
            {
                GameObject ghostObj = ghostPoolMgr.GetOneObjectFromPool<CacheVGInfo>( _ghostTypeName ) as GameObject;
                VisualGhost ghost = ghostObj.GetComponent<VisualGhost>();
                if ( ghost != null )
                {
                    ghost.Activate( _owner, thisConfig );
                    _activeGhostList.Add( ghost );
                }
                // Stops at the first ANIMEVENT config even if more follow.
                break;
            }
        }
    }
}

/// <summary>
/// Times are in seconds. _delay, _updateInterval, _startColor and _visibleThreshold drive DELAY
/// ghosts, and _animPlaySpeed and _matMod drive ANIMEVENT ghosts. _alphaAttenTime is the fade time
/// for DELAY and the lifetime for ANIMEVENT.
/// </summary>
[System.Serializable]
public class VisualGhostConfig
{
    public string _name;
    public GHOST_TYPE _type;
    public float _delay;
    public float _updateInterval        = 0.5f;
    public Color _startColor            = new Color(1f,1f,1f,0.3f);
    public float _animPlaySpeed         = 1f;
    public float _alphaAttenTime        = 0.5f;
    public float _visibleThreshold      = 0.5f;

    public MaterialModConfig _matMod;
}

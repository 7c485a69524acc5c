/*
 * Pools and plays visual effects for the whole game from one component that survives scene loads.
 * A request either comes by quick id, which a lazily loaded HitEffectList table maps to one or
 * more EW_EFFECT_IDs, or comes by EW_EFFECT_ID directly. Each request then reaches the
 * four-argument PlayEffect, which takes an inactive instance from the pool for that id's name
 * hash, or makes or steals one, and then places, activates and starts it and adds it to the living
 * list. Update counts each living effect's life and dead time down and returns it to the pool when
 * both run out. StopEffect cuts a life short, and the camera methods send messages and schedule
 * the stop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GlobalEffectManager : MonoBehaviour
{
    class FXPool
    {
        public int _hash;
        public List<EffectInstance> _poolList = new List<EffectInstance>();
    }
    #region Singleton

    static GlobalEffectManager _inst;
    public static GlobalEffectManager Instance
    {
        get { return _inst; }
    }

    private List<FXPool> _allFXList = null;

    private Transform _myRoot;

    void Awake()
    {
        // A second manager destroys only its own component and returns before building pools, so
        // the first instance's state stays in use; OnDestroy clears the static field only if it
        // still points to this one.
        if (_inst != null)
        {
            LoggerSingleton<AppLogger>.Error("GlobalEffectManager: detected singleton instance has existed. Destroy this one " + gameObject.name);
            Destroy(this);
            return;
        }

        InstantiatePool();
        _inst = this;
    }

    void OnDestroy()
    {
        DestroyPool();
        if (_inst == this)
            _inst = null;
    }
    #endregion

    private List<EffectInstance> _livingEffects;


    protected string _hitEffectListPath = "Assets/Data/Effect/HitEffectList.asset";
    protected HitEffectList _hitEffectList;
    protected Dictionary<EW_EFFECT_QUICK_ID, EW_EFFECT_ID[]> _quickEffectTable;

    public GlobalEffectManager()
    {

    }

    void InstantiatePool()
    {

        // The root survives scene loads, so pooled objects parented under it persist until
        // OnLevelWasLoaded destroys them.
        _myRoot = new GameObject("EWEffectRoot").transform;
        DontDestroyOnLoad(_myRoot.gameObject);

        _livingEffects = new List<EffectInstance>();
        _allFXList = new List<FXPool>();
    }

    #region Effect Pool
    /// <summary>
    /// Linear search by hash, returning null when no pool exists so callers can create one; two
    /// names with equal string hashes share one pool.
    /// </summary>
    FXPool GetFXList(int hash)
    {
        FXPool list = null;
        for (int i = 0; i < _allFXList.Count; i++)
        {
            FXPool _curList = _allFXList[i];
            if (_curList._hash == hash)
            {
                list = _curList;
                break;
            }
        }
        return list;
    }
    #endregion
    /// <summary>
    /// Empties every pool list without destroying its GameObjects and drops the living list
    /// reference; the pool entries stay in _allFXList.
    /// </summary>
    public void DestroyPool()
    {
        _livingEffects = null;
        for (int i = 0; i < _allFXList.Count; i++)
        {
            _allFXList[i]._poolList.Clear();
        }
    }
    /// <summary>
    /// Plays every effect mapped to the quick id at the anchor; a quick id missing from the table
    /// does nothing.
    /// </summary>
    public void PlayEffect(EW_EFFECT_QUICK_ID effId, Transform effAnchor, float lifeTime = -1f)
    {
        if (!EWCheat._playEffect || GraphicQualityManager.graphicQuality == GraphicsQuality.Low)
            return;
      
        EW_EFFECT_ID[] _table;
        if (_quickEffectTable.TryGetValue(effId, out _table))
        {
            for(int i = 0; i < _table.Length; i++)
            {
                EW_EFFECT_ID tempId = _table[i];
                PlayEffect(tempId, effAnchor, lifeTime);
            }
            
        }
    }
    public void PlayEffect(EW_EFFECT_QUICK_ID effId, Vector3 effPos, float lifeTime = -1f)
    {
        if (!EWCheat._playEffect || GraphicQualityManager.graphicQuality == GraphicsQuality.Low)
            return;

        // The table is built once, on first use: each HitEffectList entry maps its quick id to its
        // effect id array, and a repeated quick id would make Dictionary.Add throw.
        if (_hitEffectList == null)
        {
            _hitEffectList = EWDataManager.Instance.LoadData(_hitEffectListPath) as HitEffectList;
            _quickEffectTable = new Dictionary<EW_EFFECT_QUICK_ID, EW_EFFECT_ID[]>();
            for (int i = 0; i < _hitEffectList._effectQuickIDTable.Length; i++)
            {
                HitEffectList.EffectList _list = _hitEffectList._effectQuickIDTable[i];
                _quickEffectTable.Add(_list._effectQuickID, _list._effectID);
            }
        }
        EW_EFFECT_ID[] _table;
        if (_quickEffectTable.TryGetValue(effId, out _table))
        {
            for (int i = 0; i < _table.Length; i++)
            {
                EW_EFFECT_ID tempId = _table[i];
                PlayEffect(tempId, effPos, lifeTime);
            }

        }
    }
    public EW_EFFECT_ID PlayEffect(EW_EFFECT_ID effId, Vector3 effPos, float lifeTime = -1f)
    {
        if (!EWCheat._playEffect || GraphicQualityManager.graphicQuality == GraphicsQuality.Low)
            return null;
        // Uses identity rotation and returns the pooled instance's own ID rather than effId, so
        // the caller can later stop that particular instance.
        EffectInstance _effect = PlayEffect(effId, effPos, Quaternion.identity, lifeTime);
        return _effect != null ? _effect.ID : null;
    }
    public EW_EFFECT_ID PlayEffect(EW_EFFECT_ID effId, Transform effAnchor, float lifeTime = -1f)
    {
        if (!EWCheat._playEffect || GraphicQualityManager.graphicQuality == GraphicsQuality.Low)
            return null;
        EffectInstance _effect = PlayEffect(effId, effAnchor.position, Quaternion.identity, lifeTime);
        if (_effect != null)
        { 
            // Spawned at the anchor's world position, then parented to it with a zeroed local pose
            // so it follows the anchor; Update moves it back under the root when it recycles.
            _effect.myTransform.parent = effAnchor;
            _effect.myTransform.localPosition = Vector3.zero;
            _effect.myTransform.localRotation = Quaternion.identity;
        }
        return _effect != null ? _effect.ID : null;
    }

    /// <summary>
    /// Sorts by lifeTick in ascending order; equal ticks give -1, so the result is never 0.
    /// </summary>
    static int Compare(EffectInstance a, EffectInstance b)
    {
        EffectInstance _a = a;
        EffectInstance _b = b;
        if (_a.lifeTick > _b.lifeTick)
            return 1;
        else
            return -1;
    }
    /// <summary>
    /// Destroys every pooled GameObject and forgets all pools and living effects; later PlayEffect
    /// or AddFXPool calls rebuild pools as needed.
    /// </summary>
    public void OnLevelWasLoaded(int level)
    {
        for (int i = 0; i < _allFXList.Count; i++)
        {
            for (int j = 0; j < _allFXList[i]._poolList.Count; j++)
            {
                if (_allFXList[i]._poolList[j] != null)
                {
                    Destroy(_allFXList[i]._poolList[j].gameObject);
                }
            }
            _allFXList[i]._poolList.Clear();
        }
        _livingEffects.Clear();
        _allFXList.Clear();
    }
    /// <summary>
    /// Prewarms a new pool with up to two inactive instances, only when no pool for this name
    /// exists yet; the pool is registered first, so a failed prefab load leaves it short or empty.
    /// </summary>
    public void AddFXPool(EW_EFFECT_ID effId)
    {
        FXPool fxList = GetFXList(effId.SelfHashCode);

        if(fxList == null)
        {
            fxList = new FXPool();
            fxList._hash = effId.SelfHashCode;
            _allFXList.Add(fxList);
            for (int i = 0; i < 2; i++)
            {
                EffectInstance _create = null;
                {
                    GameObject _go = AddEffectToPool(effId);
                    if (_go == null)
                        break;
                    _create = _go.GetComponent<EffectInstance>();
                    _create.ID = EW_EFFECT_ID.CreateInstance();

                    fxList._poolList.Add(_create);
                }
            }
        }

    }
    /// <summary>
    /// 起一个特效
    /// </summary>
    /// <param name="effId">特效ID</param>
    /// <param name="effPos">特效位置（世界坐标）</param>
    /// <param name="effRot">特效旋转</param>
    /// <param name="lifeTime">特效生命时间，小于0为特效默认时间。特效生命时间 = 播放时间 + 余光时间</param>
    public EffectInstance PlayEffect(EW_EFFECT_ID effId,
                                     Vector3 effPos,
                                     Quaternion effRot,
                                     float lifeTime)
    {
        EffectInstance inst = null;
        bool hasNull = false;

        // InstanceID -1 marks a template id naming a prefab, for which a pooled instance is taken
        // or made; any other id names one existing pooled instance, which is replayed in place.
        if (effId.InstanceID == -1)
        {
            FXPool fxList = GetFXList(effId.SelfHashCode);
            if(fxList == null)
            {
                fxList = new FXPool();
                fxList._hash = effId.SelfHashCode;
                _allFXList.Add(fxList);
            }
            List<EffectInstance> _effectPool = fxList._poolList;
            if (_effectPool.Count > 0)
            {
                for (int i = 0; i < _effectPool.Count; i++)
                {
                    EffectInstance _curInst = _effectPool[i];
                    // A null entry is a pooled object destroyed elsewhere, caught by Unity's
                    // overloaded null check; it is skipped, and all pools are purged after the
                    // scan.
                    if (_curInst == null)
                    {
                        hasNull = true;
                        continue;
                    }
                    // Inactive means free, because new instances start inactive and recycling
                    // deactivates them.
                    if (!_curInst.gameObject.activeSelf)
                    {
                        inst = _curInst;
                        break;
                    }
                }
            }
            if (hasNull)
                ClearEmpty();
            if (inst == null)
            {
                // Pools are capped at 50. With all 50 busy, the 51st request force-finishes entry
                // 0, resets it to its full life and reuses it even though it is still playing;
                // below the cap a new instance is appended.
                if (_effectPool.Count == 50)
                {
                    EffectInstance _finst = _effectPool[0];
                    EffectInstance _fEffInst = _finst;
                    if (_fEffInst != null)
                    {
                        _fEffInst.lifeTick = _fEffInst._lifeTime;
                        _fEffInst.FinishEffect(true);
                        _finst.gameObject.SetActive(false);
                        inst = _finst;
                    }
                }
                else
                {
                    GameObject _go = AddEffectToPool(effId);
                    inst = _go.GetComponent<EffectInstance>();
                    // Each new instance gets its own counter id; PlayEffect hands that id back to
                    // callers, and StopEffect matches it.
                    inst.ID = EW_EFFECT_ID.CreateInstance();
                    _effectPool.Add(inst);
                }
            }
        }
        else
        {
            FXPool _curPool = GetFXList(effId.SelfHashCode);
            List<EffectInstance> _curPoolList = _curPool != null ? _curPool._poolList : new List<EffectInstance>();
            for (int i = 0; i < _curPoolList.Count; i++)
            {
                EffectInstance _curInst = _curPoolList[i];
                if (_curInst == null)
                {
                    hasNull = true;
                    continue;
                }
                // Reference comparison, so only the exact EW_EFFECT_ID object assigned to the
                // instance matches.
                if (_curInst.ID == effId)
                {
                    inst = _curInst;
                    break;
                }
            }
            if (hasNull)
                ClearEmpty();
            if (inst == null)
            {
                Debug.LogError("Wrong instance id of effect!");
                return null;
            }
        }

        // Only a positive lifeTime overrides; otherwise lifeTick keeps its value, which recycling
        // resets to _lifeTime.
        if (lifeTime > 0)
        {
            inst.lifeTick = lifeTime;
        }
        inst.myObject.SetActive(true);

        Transform tf = inst.myTransform;
        tf.position = effPos;
        tf.rotation = effRot;
        // Contains stops an instance from being listed twice when a still-living one is replayed
        // by instance id or stolen at the cap.
        if (!_livingEffects.Contains(inst))
            _livingEffects.Add(inst);
        inst.BeginEffect();

        return inst;

    }
    /// <summary>
    /// 清除无效的特效缓存
    /// </summary>
    void ClearEmpty()
    {
        // Purges Unity-null entries from every pool, not only the one just scanned.
        for (int i = 0; i < _allFXList.Count; i++)
        {
            List<EffectInstance> _temp = _allFXList[i]._poolList;
            if (_temp != null)
                _temp.RemoveAll(e => e == null);
        }
    }
    /// <summary>
    /// 起一个固定scale的特效
    /// </summary>
    public EffectInstance PlayEffect(EW_EFFECT_ID effId,
                                     Vector3 effPos,
                                     Quaternion effRot,
                                     Vector3 scale,
                                     float lifeTime = -1)
    {
        // Scale is set after the effect has started; ParticleSystemInstance.FinishEffect restores
        // _localScale when the effect ends.
        EffectInstance inst = PlayEffect(effId, effPos, effRot, lifeTime);
        if (inst != null)
            inst.myTransform.localScale = scale;
        return inst;
    }

    GameObject AddEffectToPool(EW_EFFECT_ID effId)
    {

        GameObject _outGo = null;
        // If the root is gone, a new one is made before parenting.
        if (_myRoot == null)
        {
            _myRoot = Utils.NewGameObjectWithParent("Global_Effect_Root");
        }

        // The effect name is passed to EWDataManager as a path; a missing or non-GameObject asset
        // logs an error and makes this return null.
        GameObject _go = EWDataManager.Instance.LoadData(effId._effectName) as GameObject;
        if (_go != null)
        {
            _outGo = GameObject.Instantiate(_go) as GameObject;
            _outGo.transform.parent = _myRoot;
            _outGo.transform.localPosition = Vector3.zero;
            _outGo.transform.localRotation = Quaternion.identity;
            // Starting inactive is what marks a new instance as free for the pool scan.
            _outGo.SetActive(false);
        }
        else
        {
            Debug.LogError("fx: " + effId._effectName + " not found");
        }

        return _outGo;

    }

    // Use this for initialization
    void Start()
    {
    }

    void Update()
    {
        // Each effect goes through three phases: lifeTick counts down, then DeadTick counts down
        // while its point light updates, then it is recycled. For example, lifeTick 1.0 at 0.5 s
        // per frame reaches 0 after two frames, a DeadTick of 0.5 takes a third, and the fourth
        // frame recycles it.
        for (int i = 0; i < _livingEffects.Count; i++)
        {

            EffectInstance living = _livingEffects[i];
            if (living != null)
            {
                //	Check living time
                if (living.lifeTick > 0)
                {
                    living.lifeTick -= Time.deltaTime;
                }
                else if (living.DeadTick > 0)
                {
                    living.DeadTick -= Time.deltaTime;
                    living.UpdatePointLight();
                }
                else
                {
                    // Both ticks are reset before deactivation so the next reuse starts a full
                    // life, and the effect returns under the root in case it was attached to an
                    // anchor.
                    living.lifeTick = living._lifeTime;
                    living.DeadTick = living._deadTime;
                    living.myTransform.parent = _myRoot;
                    living.FinishEffect(true);
                    living.myObject.SetActive(false);
                    _livingEffects.Remove(living);
                }
            }
        }
    }


    /// <summary>
    /// Ignores null and template ids and matches living effects by reference. A lifeTick of -1
    /// sends the effect into Update's dead phase, a positive deadTime replaces its fade time, and
    /// FinishEffect(false) is a soft stop that a subclass may ignore.
    /// </summary>
    public void StopEffect(EW_EFFECT_ID effid, float deadTime)
    {
        if (effid == null || effid.InstanceID == -1)
            return;
        
        for (int i = 0; i < _livingEffects.Count; i++)
        {
            EffectInstance living = _livingEffects[i];
            if (living.ID == effid)
            {
                if (living != null)
                {
                    living.lifeTick = -1;
                    if (deadTime > 0)
                        living.DeadTick = deadTime;
                    living.FinishEffect(false);
                }
            }
        }
    }
    /// <summary>
    /// Applies the same deadTime to each id in turn; null ids are skipped by the single-id
    /// overload.
    /// </summary>
    public void StopEffect(List<EW_EFFECT_ID> effids, float deadTime)
    {
        for (int i = 0; i < effids.Count; i++)
        {
            EW_EFFECT_ID curId = effids[i];
            StopEffect(curId, deadTime);
        }
    }
    /// <summary>
    /// Sends the trigger name with either the player-inclusive or the plain slots, and always
    /// schedules StopCamera after _lastTime seconds.
    /// </summary>
    public void PlayCameraEffect(MMediaEffectInfoCemara info)
    {
        ManagerEventDispatcher.SendCommonMsg("CAMERA_BOSS", info._triggerCameraInfo._cameraTriggerName, info._triggerCameraInfo._targetWithPlayer ? info.SlotsWithPlayer : info.Slots);
        StartCoroutine(WaitForCallCameraStop(info));
    }

    /// <summary>
    /// Only a positive _lastTime schedules a stop here.
    /// </summary>
    public void PlayShakeCameraEffect(MMediaEffectInfoCemara info)
    {
        ManagerEventDispatcher.SendCommonMsg("CAMERA_BOSS", null, null, info._cameraAnimation);
        if (info._lastTime > 0)
        {
            StartCoroutine(WaitForCallCameraStop(info));
        }
    }

    public void PlayCurveCameraEffect(MMediaEffectInfoCemara info)
    {
        ManagerEventDispatcher.SendCommonMsg("CAMERA_BOSS", info._pathCurveName);
        if (info._lastTime > 0)
        {
            StartCoroutine(WaitForCallCameraStop(info));
        }
    }

    public void StopCameraEffect(MMediaEffectInfoCemara info)
    {
        ManagerEventDispatcher.SendCommonMsg("CAMERA_BOSS_OVER", ActionControllerManager.Instance.GetSelfPlayer().ThisTransform, info.Owner.ThisTransform, null, info._onlyStopWhenPlay);
    }

    public void StopShakeCameraEffect(MMediaEffectInfoCemara info)
    {
        ManagerEventDispatcher.SendCommonMsg("CAMERA_BOSS_OVER", null, null, info._cameraAnimation, info._onlyStopWhenPlay);
    }

    public void StopCurveCameraEffect(MMediaEffectInfoCemara info)
    {
        ManagerEventDispatcher.SendCommonMsg("CAMERA_BOSS_OVER", info._pathCurveName);
    }

    /// <summary>
    /// Runs on this component, so if the manager is destroyed before _lastTime seconds pass,
    /// StopCamera is never called.
    /// </summary>
    IEnumerator WaitForCallCameraStop(MMediaEffectInfoCemara info)
    {
        yield return new WaitForSeconds(info._lastTime);
        info.StopCamera();
    }
}

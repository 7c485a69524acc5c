/*
 * Groups configured media effects by kind and plays them on action events. MMediaEffectAC owns the
 * camera, sound and sight group arrays. Its PlayEffect filters groups by event position, kind and
 * fire port, then plays each one at once or after a delay through FunctionManager. PlayFX and
 * StopFX reach a single group by name. Each group passes play, stop and pool calls to its entries,
 * and the camera and sight groups first bind those entries to the owning ActionController.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region BASE
/// <summary>
/// A named group of entries. _effectPos picks the event that plays it, a _startDelayTime above
/// 0.001 defers it, and _firePortName filters fire-bullet events. The base methods do nothing.
/// </summary>
[Serializable]
public class MMediaEffect_BASE
{
    public string _name;
    public EW_EFFECT_EVENT_POS _effectPos;//特效的的播放时间
    protected MMediaEffectInfoAll[] _allMMEffects;

    public float _startDelayTime = -1;//开始延时播放
    public string _firePortName = string.Empty;

    //播放特效
    public virtual void PlayEffects<T>(T owner, bool forceRefresh = false)
    {

    }

    //停止
    public virtual void StopEffects()
    {
    }

    public virtual void AddFXPool()
    {
    }
}
#endregion

#region //子类
//子类：音效
[Serializable]
public class MMediaEffect_SFXALL : MMediaEffect_BASE
{
    public MMediaEffectInfoSfx[] _effectInfosSfx;
    /// <summary>
    /// owner is not used; each entry gets Init and then PlayEffect.
    /// </summary>
    public override void PlayEffects<T>(T owner, bool forceRefresh = false)
    {
        foreach (MMediaEffectInfoSfx item in _effectInfosSfx)
        {
            item.Init();
            item.PlayEffect();
        }
    }

    public override void StopEffects()
    {
        foreach (MMediaEffectInfoSfx item in _effectInfosSfx)
        {
            item.StopEffect();
        }
    }

    public override void AddFXPool()
    {
        foreach (MMediaEffectInfoSfx item in _effectInfosSfx)
        {
            item.AddFXPool();
        }
    }
}

[Serializable]
public class MMediaEffect_CAMALL : MMediaEffect_BASE
{
    public MMediaEffectInfoCemara[] _effectInfosCamera;
    /// <summary>
    /// The whole group is skipped when the owner is a player other than the local one. Non-player
    /// owners pass, and so does an owner that is not an ActionController, which reaches Init as
    /// null.
    /// </summary>
    public override void PlayEffects<T>(T owner, bool forceRefresh = false)
    {
        ActionController t = owner as ActionController;
        if (t != null)
        {
            if (t.IsPlayer)
            {
                if (!t.IsLocalPlayer)
                {
                    return;
                }
            }
        }

        foreach (MMediaEffectInfoCemara item in _effectInfosCamera)
        {
            item.Init(t);
            item.PlayEffect();
        }
    }

    public override void StopEffects()
    {
        foreach (MMediaEffectInfoCemara item in _effectInfosCamera)
        {
            item.StopEffect();
        }
    }

    public override void AddFXPool()
    {
        foreach (MMediaEffectInfoCemara item in _effectInfosCamera)
        {
            item.AddFXPool();
        }
    }
}

//子类：场景特效（包含绑定特效等）
[Serializable]
public class MMediaEffect_SIGHTALL : MMediaEffect_BASE
{
    public MMediaEffectInfoSight[] _effectInfosSight;
    protected ActionController _owner;

    //播放特效
    // 贴图、动画等
    public override void PlayEffects<T>(T owner, bool forceRefresh = false)
    {
        // t must be a non-null ActionController, because its transform is read for every entry.
        ActionController t = owner as ActionController;
        foreach (MMediaEffectInfoSight item in _effectInfosSight)
        {
            if (item._anchorNode != EnumEquipSlot.MAX)
            {
                // The anchor is resolved once and cached on the entry. forceRefresh, which PlayFX
                // passes as true, resolves it again.
                if (item._anchor == null || forceRefresh)
                {
                    item._anchor = t.agtGear.GetSlotNode(item._anchorNode);
                }
            }
            // Unanchored entries play at _effectPosition plus the owner's local position. Anchored
            // entries ignore this offset.
            item.BaseOffset = t.ThisTransform.localPosition;
            item.Init();
            item.PlayEffect();
        }
    }

    public override void StopEffects()
    {
        foreach (MMediaEffectInfoSight item in _effectInfosSight)
        {
            item.StopEffect();
        }
    }

    public override void AddFXPool()
    {
        foreach (MMediaEffectInfoSight item in _effectInfosSight)
        {
            item.AddFXPool();
        }
    }
}
#endregion

/// <summary>
/// Holds all camera, sound and sight groups for one action. It lazily flattens them into one list
/// (cameras, then sounds, then sights) and a name index.
/// </summary>
[Serializable]
public class MMediaEffectAC
{
    public MMediaEffect_CAMALL[] _cameras;
    public MMediaEffect_SFXALL[] _sfxs;
    public MMediaEffect_SIGHTALL[] _sights;

    protected List<MMediaEffect_BASE> _alleffectLists;
    protected Dictionary<string, MMediaEffect_BASE> _fxDict;//字符串索引

    /// <summary>
    /// Backing flags for the switch properties: index 0 camera, 1 sound, 2 sight.
    /// </summary>
    protected bool[] _switchs = new bool[3];     //控制只能播放其中一个
    //开关
    public bool CAM_SWITCH
    {
        get
        {
            return _switchs[0];
        }
        set
        {

            _switchs[0] = value;
        }
    }

    public bool SFX_SWITCH
    {
        get
        {
            return _switchs[1];
        }
        set
        {
            _switchs[1] = value;
        }
    }

    public bool SIGHT_SWITCH
    {
        get
        {
            return _switchs[2];
        }
        set
        {
            _switchs[2] = value;
        }
    }

    protected float _currentCountTime = -1;
    public void PlayEffect(EW_EFFECT_EVENT_POS eeep, string effectName)
    {
        
    }

    //播放特效
    public void PlayEffect(EW_EFFECT_EVENT_POS eeep, ActionController ac, float currentTime,string firePortName="")
    {
        // Every group is checked, and only those whose _effectPos equals eeep and that pass the
        // kind and port filters are played.
        CheckCreateFXList();

        foreach (MMediaEffect_BASE item in _alleffectLists)
        {
            // Camera events reach only camera groups, and camera groups answer only camera events.
            // Particle events reach only sight groups, so a sound group set to AT_PARTICLE_EVENT
            // is still skipped.
            if (eeep == EW_EFFECT_EVENT_POS.AT_CAMERA_EVENT && !(item is MMediaEffect_CAMALL))
            {
                continue;
            }

            if (eeep != EW_EFFECT_EVENT_POS.AT_CAMERA_EVENT && item is MMediaEffect_CAMALL)
            {
                continue;
            }

            if (eeep == EW_EFFECT_EVENT_POS.AT_PARTICLE_EVENT && !(item is MMediaEffect_SIGHTALL))
            {
                continue;
            }

            if (item._effectPos == eeep)
            {
                // For fire-bullet events a non-empty port name must equal the group's port. An
                // empty one plays every fire-bullet group.
                if (eeep == EW_EFFECT_EVENT_POS.AT_FIREBULLET && firePortName != string.Empty && firePortName != item._firePortName)
                {
                    continue;
                }
                // A delay of 0.5 is registered with FunctionManager and its key kept, so
                // StopEffect can cancel it. A delay of 0 or the default -1 plays at once.
                if (item._startDelayTime > 0.001f)
                {
                    _delayKeys.Add(FunctionManager.Instance.RegisterFunc(item.PlayEffects<ParamCallBack>,ac,null, item._startDelayTime));
                }
                else
                {
                    item.PlayEffects<ActionController>(ac);
                }
            }
        }
        _currentCountTime = currentTime;
    }

    protected List<uint> _delayKeys = new List<uint>();
    public void StopEffect()
    {
        CheckCreateFXList();

        // Pending delayed plays are unregistered before the groups stop, so none fire after this
        // stop.
        FunctionManager.Instance.UnRegisterFunc(_delayKeys);

        //停止特效
        for (int i = 0; i < _alleffectLists.Count; i++)
        {
            _alleffectLists[i].StopEffects();
        }
    }

    /// <summary>
    /// Builds the lists as CheckCreateFXList does when needed, then passes AddFXPool to every
    /// group. Sight entries hand their bound effect ID to GlobalEffectManager.
    /// </summary>
    public void AddFXPool()
    {
        if (_alleffectLists == null)
        {
            _alleffectLists = new List<MMediaEffect_BASE>();
            _alleffectLists.AddRange(_cameras);
            _alleffectLists.AddRange(_sfxs);
            _alleffectLists.AddRange(_sights);

            _fxDict = new Dictionary<string, MMediaEffect_BASE>();
            foreach (MMediaEffect_BASE item in _alleffectLists)
            {
                if (!_fxDict.ContainsKey(item._name))
                {
                    _fxDict[item._name] = item;
                }
            }
        }

        for (int i = 0; i < _alleffectLists.Count; i++)
        {
            _alleffectLists[i].AddFXPool();
        }
    }

    /// <summary>
    /// _cameras, _sfxs and _sights must all be non-null, since List.AddRange throws on null. When
    /// names repeat, the first group in camera-sound-sight order is the one PlayFX and StopFX
    /// reach.
    /// </summary>
    private void CheckCreateFXList()
    {
        if (_alleffectLists == null)
        {
            _alleffectLists = new List<MMediaEffect_BASE>();
            _alleffectLists.AddRange(_cameras);
            _alleffectLists.AddRange(_sfxs);
            _alleffectLists.AddRange(_sights);

            _fxDict = new Dictionary<string, MMediaEffect_BASE>();
            foreach (MMediaEffect_BASE item in _alleffectLists)
            {
                if (!_fxDict.ContainsKey(item._name))
                {
                    _fxDict[item._name] = item;
                }
            }
        }
    }

    /// <summary>
    /// Plays one group by name with forceRefresh set, skipping event, delay and port checks.
    /// Unknown names do nothing.
    /// </summary>
    public void PlayFX(string name, ActionController ac)
    {
        CheckCreateFXList();

        if (_fxDict.ContainsKey(name))
        {
            _fxDict[name].PlayEffects<ActionController>(ac, true);
        }
    }


    /// <summary>
    /// Stops only the named group. Delayed plays registered by PlayEffect stay pending.
    /// </summary>
    public void StopFX(string name)
    {
        CheckCreateFXList();

        if (_fxDict.ContainsKey(name))
        {
            _fxDict[name].StopEffects();
        }
    }
}

/*
 * Plays one particle effect, either at _effectPosition shifted by BaseOffset or attached to the
 * anchor transform. Every returned ID is kept so StopEffect can stop them together. Repeated plays
 * before a stop add more IDs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MMediaEffectInfoSight : MMediaEffectInfoAll
{
    public EW_EFFECT_ID _bindEffect;//绑定的特效的ID

    public Vector3 _effectPosition = Vector3.zero;//特效在当前对象坐标系下的相对位置

    //特效是否绑定了锚点
    public EnumEquipSlot _anchorNode = EnumEquipSlot.MAX;
    private Vector3 _baseOffset;
    public Vector3 BaseOffset
    {
        get
        {
            return _baseOffset;
        }
        set
        {
            _baseOffset = value;
        }
    }

    public Transform _anchor;
    protected List<EW_EFFECT_ID> _effectIDs = new List<EW_EFFECT_ID>();

    public override void PlayEffect()
    {
        if (_anchor == null)
        {
            _effectIDs.Add(GlobalEffectManager.Instance.PlayEffect(_bindEffect, _effectPosition + BaseOffset, _lastTime));
        }
        else
        {
            _effectIDs.Add(GlobalEffectManager.Instance.PlayEffect(_bindEffect, _anchor, _lastTime));
        }
    }

    public override void StopEffect()
    {
        if (_needForceEnd && GlobalEffectManager.Instance != null)
        {
            GlobalEffectManager.Instance.StopEffect(_effectIDs, -1f);
        }
        // The list is cleared even when no stop was sent because _needForceEnd is false or the
        // manager instance is null.
        _effectIDs.Clear();
    }

    public override void AddFXPool()
    {
        GlobalEffectManager.Instance.AddFXPool(_bindEffect);
    }

}

/*
 * Describes one camera effect bound to an ActionController and routes its start and stop to
 * GlobalEffectManager. Init resolves the owner's equip-slot transforms into Slots, plus a second
 * array with the local player's transform in front. PlayEffect starts at most one kind of effect:
 * a named trigger first, then a shake animation, then a path curve. StopCamera acts only while the
 * playing flag is set and sends the matching stop calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trigger settings: a non-empty trigger name selects the trigger-driven effect, and the slot list
/// is what Init turns into transforms.
/// </summary>
[Serializable]
public class TriggerCameraInfo
{
    public bool _targetWithPlayer = false;
    public string _cameraTriggerName = string.Empty;
    public List<EnumEquipSlot> _equipSlotList = new List<EnumEquipSlot>();
}

[Serializable]
public class MMediaEffectInfoCemara : MMediaEffectInfoAll
{
    public bool _onlyStopWhenPlay = false;
    public TriggerCameraInfo _triggerCameraInfo = null;//配置触发相机抖动的方式
    public CameraController.EnumCameraAnimation _cameraAnimation;//相机震动方式
    public string _pathCurveName;//相机通过路径移动方式 

    private ActionController _owner;
    public ActionController Owner
    {
        get
        {
            return _owner;
        }
    }

    private Transform[] _slots;
    public Transform[] Slots
    {
        get
        {
            return _slots;
        }
    }
    private Transform[] _slotsWithPlayer;
    public Transform[] SlotsWithPlayer
    {
        get
        {
            return _slotsWithPlayer;
        }
    }

    /// <summary>
    /// Requires _triggerCameraInfo to be non-null, since its slot list is read without a check.
    /// </summary>
    public void Init(ActionController owner)
    {
        _owner = owner;
        List<Transform> slotTmp = new List<Transform>();
        foreach (var item in _triggerCameraInfo._equipSlotList)
        {
            slotTmp.Add(_owner.agtGear.GetSlotNode(item));
        }
        _slots = slotTmp.ToArray();

        // _slots was already copied, so only SlotsWithPlayer gets the player. With two slots and a
        // local player, Slots has 2 entries and SlotsWithPlayer has 3, player first. With no local
        // player, both arrays hold the same transforms.
        if (ActionControllerManager.Instance.GetSelfPlayer() != null)
        {
            slotTmp.Insert(0, ActionControllerManager.Instance.GetSelfPlayer().ThisTransform);
        }
        _slotsWithPlayer = slotTmp.ToArray();
        slotTmp = null;
    }

    public override void PlayEffect()
    {
        _isPlaying = true;
        // _isPlaying was just set to true, so StopCamera here always runs its stop calls before
        // the new start.
        if (_onlyStopWhenPlay)
        {
            StopCamera();
        }
        // Order decides the kind. A trigger name wins even if a shake animation or curve name is
        // also set. A shake plays only when its value is neither empty nor count.
        if (_triggerCameraInfo != null && !string.IsNullOrEmpty(_triggerCameraInfo._cameraTriggerName))
        {
            GlobalEffectManager.Instance.PlayCameraEffect(this);
        }
        else if (_cameraAnimation != CameraController.EnumCameraAnimation.empty && _cameraAnimation != CameraController.EnumCameraAnimation.count)
        {
            GlobalEffectManager.Instance.PlayShakeCameraEffect(this);
        }
        else if (_pathCurveName != string.Empty)
        {
            GlobalEffectManager.Instance.PlayCurveCameraEffect(this);
        }
    }

    /// <summary>
    /// Without _needForceEnd, nothing is stopped and _isPlaying stays as it was.
    /// </summary>
    public override void StopEffect()
    {
        if (_needForceEnd)
        {
            StopCamera();
        }
    }

    /// <summary>
    /// Trigger and _onlyStopWhenPlay entries stop through StopCameraEffect, otherwise a real shake
    /// value stops the shake. The curve check is separate, so one call can send two stops.
    /// </summary>
    public void StopCamera()
    {
        if (_isPlaying)
        {
            _isPlaying = false;
            if (_onlyStopWhenPlay || (_triggerCameraInfo != null && !string.IsNullOrEmpty(_triggerCameraInfo._cameraTriggerName)))
            {
                GlobalEffectManager.Instance.StopCameraEffect(this);
            }
            else if (_cameraAnimation != CameraController.EnumCameraAnimation.empty && _cameraAnimation != CameraController.EnumCameraAnimation.count)
            {
                GlobalEffectManager.Instance.StopShakeCameraEffect(this);
            }

            if (_pathCurveName != string.Empty)
            {
                GlobalEffectManager.Instance.StopCurveCameraEffect(this);
            }
        }

    }
}

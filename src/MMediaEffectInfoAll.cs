/*
 * Base for one configured media effect entry. PlayEffect only sets the playing flag, and Init,
 * StopEffect and AddFXPool do nothing until a subclass replaces them.
 */
using System;
using UnityEngine;

[Serializable]
public class MMediaEffectInfoAll
{
    protected bool _isPlaying;

    public bool _needForceEnd = true;

    public float _lastTime = -1f;

    public bool IsPlaying
    {
        get
        {
            return _isPlaying;
        }
    }

    public void Init()
    {

    }

    public virtual void PlayEffect()
    {
        _isPlaying = true;
    }

    public virtual void StopEffect()
    {

    }

    public virtual void AddFXPool()
    {

    }

}

/*
 * Two serializable settings classes, one for delayed birth and one for delayed death, hold plain
 * fields; only the birth class has logic, drawing a random delay between its two bounds.
 */
using UnityEngine;
using System;

[Serializable]
public class DelayBornConfig
{
    public bool _faceTargetWhenBorn;
    [AnimationList("")]
    public string _animBeforeBorn = string.Empty;
    public float _animNormalTime;
    public float _distToBorn = 1f;
    public float _delayMin;
    public float _delayMax;
    public float _animBornPlayTime;

    public float GetRandomDelay()
    {
        // Unity's float Random.Range can return either bound, so _delayMin 0.5 and _delayMax 2
        // give any delay from 0.5 to 2.
        return UnityEngine.Random.Range(_delayMin, _delayMax);
    }
}

[Serializable]
public class DelayDeadConfig
{
    public bool _alwaysEnabled;

    public float _deadStateDuration = 3.0f;
    public bool _explodeFX;

    public string _defaultBulletFirePortName = "dead";
    public float _bulletDelay;
    public bool _disappearWhenBulletFire;
}

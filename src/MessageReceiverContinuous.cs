/*
 * Fires OnHitSomeOne repeatedly while colliders stay inside the trigger, throttled by
 * _detectStayCD. In shared mode a single timer covers all targets. Otherwise each target has its
 * own timer in _stayCDACDict, keyed by its ActionController's LogName; the timer is added on
 * enter, counted down in Update and removed on exit.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessageReceiverContinuous : MessageReciever
{
    /// <summary>
    /// Remaining cooldown per target LogName. Zero or below means the next stay event may hit that
    /// target.
    /// </summary>
    protected Dictionary<string, float> _stayCDACDict = new Dictionary<string, float>();

    // 当碰到持续检测得tag时
    void OnTriggerStay(Collider other)
    {
        ActionController AC = ActionControllerManager.Instance.GetACByCollider(other);

        if (_detectStay)
        {
            // In shared mode, whichever collider reports first after the timer expires is hit, and
            // the others wait for the next cooldown.
            if (_detectStayCDShare)
            {
                if (_detectStayCDShareTimer <= 0)
                {
                    OnHitSomeOne(other);
                    _detectStayCDShareTimer = _detectStayCD;
                }
            }
            else if (_stayCDACDict.ContainsKey(AC.LogName) && _stayCDACDict[AC.LogName] <= 0)
            {
                OnHitSomeOne(other);
                _stayCDACDict[AC.LogName] = _detectStayCD;
            }
        }
    }

    // 当碰到持续检测得tag时
    void OnTriggerEnter(Collider other)
    {
        if (_detectStay)
        {
            ActionController AC = ActionControllerManager.Instance.GetACByCollider(other);

            // New targets start at zero, so their first stay event hits immediately. Targets that
            // are never recorded here are never hit in per-target mode.
            if (!_stayCDACDict.ContainsKey(AC.LogName))
            {
                _stayCDACDict[AC.LogName] = 0;
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (_detectStay)
        {
            ActionController AC = ActionControllerManager.Instance.GetACByCollider(other);

            if (_stayCDACDict.ContainsKey(AC.LogName))
            {
                _stayCDACDict.Remove(AC.LogName);
            }
        }
    }

    void Update()
    {
        if (_detectStay)
        {
            if (_detectStayCDShare)
            {
                if (_detectStayCDShareTimer > 0)
                {
                    _detectStayCDShareTimer -= Time.deltaTime;
                }
            }
            else
            {
                // The keys are copied to an array so values can be written while looping.
                string[] keys = new string[_stayCDACDict.Keys.Count];
                _stayCDACDict.Keys.CopyTo(keys, 0);

                foreach (string log in keys)
                {
                    if (_stayCDACDict[log] > 0)
                    {
                        _stayCDACDict[log] -= Time.deltaTime;
                    }
                }
            }
        }
    }
}

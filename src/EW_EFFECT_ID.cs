/*
 * Identifies an effect by a prefab path name: the name's string hash selects a pool, and
 * InstanceID stays -1 unless CreateInstance assigned it to mark one pooled instance.
 */
using UnityEngine;
using System;

[Serializable]
public class EW_EFFECT_ID
{
    static int _idCounter = 0;
    [ObjectToPath(typeof(GameObject), false)]
    public string _effectName;

    private int _hashCode = -1;
    private int _instanceID = -1;

    public EW_EFFECT_ID()
    {
        if (_effectName != null && _effectName != string.Empty)
        {
            _hashCode = _effectName.GetHashCode();
        }
    }

    public int SelfHashCode
    {
        get
        {
            // The hash is computed lazily on first read and cached.
            if (_hashCode == -1)
                _hashCode = _effectName.GetHashCode();
            return _hashCode;
        }
    }

    public int InstanceID { get { return _instanceID; } }

    public static EW_EFFECT_ID CreateInstance()
    {
        EW_EFFECT_ID id = new EW_EFFECT_ID();
        // One static counter serves every id, counting up from 0.
        id._instanceID = _idCounter++;
        return id;
    }
}

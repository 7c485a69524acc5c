/*
 * Maps hit types to lists of effect names and plays or stops them through an MMediaEffectAC
 * config. Both PlayHurtFX and StopHurtFX look up the list for the hit type, then pass each
 * non-empty name to _mmFXConfig.
 */
using UnityEngine;

[System.Serializable]
public class HitTypeFXMap {
    public EW_HIT_TYPE _hitType;
    public string[] _fxList;
}

public class HitTypeFXMapConfig : ScriptableObject {
    public HitTypeFXMap[] _fxMappings;
    
    public MMediaEffectAC _mmFXConfig;

    /// <summary>
    /// Returns the list from the first mapping whose hit type matches, so duplicates after it are
    /// ignored; returns null when no mapping matches.
    /// </summary>
    private string[] GetFXList(EW_HIT_TYPE hitType)
    {
        string[] fxLst = null;
        foreach(HitTypeFXMap map in _fxMappings) {
            if(map._hitType == hitType) {
                fxLst = map._fxList;
                break;
            }
        }
        return fxLst;
    }
    
    public void PlayHurtFX(EW_HIT_TYPE hitType, ActionController ac)
    {
        string[] fxLst = GetFXList(hitType);
        if(fxLst == null) {
            return;
        }
        for(int i=0; i<fxLst.Length; ++i) {
            string curFX = fxLst[i];
            if(!string.IsNullOrEmpty(curFX)) {
                _mmFXConfig.PlayFX(curFX, ac);
            }
        }
    }
    
    public void StopHurtFX(EW_HIT_TYPE hitType)
    {
        string[] fxLst = GetFXList(hitType);
        if(fxLst == null) {
            return;
        }
        for(int i=0; i<fxLst.Length; ++i) {
            string curFX = fxLst[i];
            if(!string.IsNullOrEmpty(curFX)) {
                _mmFXConfig.StopFX(curFX);
            }
        }
    }
}

/*
 * Serializable holder for an array of EWSkillConfig skill configuration entries.
 */
using UnityEngine;

[System.Serializable]
public class EWSkillMap {
    public EWSkillMap() {
    }


    public EWSkillConfig[] _skillConfigs;
}

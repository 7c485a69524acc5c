/*
 * Serializable holder for an array of passive skill name strings.
 */
using UnityEngine;

[System.Serializable]
public class EWPassiveSkillMap {
    public EWPassiveSkillMap() {
    }


    public string[] _skillNameList;
}

/*
 * Attack step that can take its invulnerability time from the skill's level config.
 */
using UnityEngine;

public class AttackNormalGodTime : AttackNormal {
    public override bool InitSkillData(SkillData skillData, AIAgent owner)
    {
        if (base.InitSkillData(skillData, owner))
        {
            // A positive first parameter replaces _godTime. Otherwise the existing value stays. If
            // base setup fails, the method returns false and nothing is changed.
            if (skillData.CurLevelConfig._para1Value > 0)
            {
                _godTime = skillData.CurLevelConfig._para1Value;
            }
            return true;
        }
        return false;
    }
}

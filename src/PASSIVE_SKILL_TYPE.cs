/// <summary>
/// Effect of a passive skill (EWPassiveSkillConfig).
/// </summary>
public enum PASSIVE_SKILL_TYPE
{
    HPUP_WHENATTACK = 0,
    HPUP_WHENDYING,
    ATTACKUP_WHENTARGETHPLESS,
    ATTACKUP_COMBO_RAGE,
}

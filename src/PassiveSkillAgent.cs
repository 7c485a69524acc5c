/*
 * Builds one list of passive skill configs for each skill map, and answers lookups by passive type
 * against the currently selected map. InitAgent stores the owner and initialises every config in
 * _skills. Data can come from cached JSON, with the level taken from the owner's role profile, and
 * each config also receives the PassiveSkillBase components found on _skillAgent. Each frame,
 * Update ticks every config in _skills, not only those in the current map. An empty _skillsMaps
 * disables the agent in Awake, and after that initialisation, updating and lookups all return
 * early.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PassiveSkillAgent : MonoBehaviour, EWAgent
{
    public class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("AI.PsvSkill");
        }
    }

    public EWPassiveSkillConfig[] _skills;
    public EWPassiveSkillMap[] _skillsMaps;
    /// <summary>
    /// Parallel to _skillsMaps by index; CurSkillMapIndex picks the list GetConfig searches, so
    /// callers must keep it below _skillsMaps.Length.
    /// </summary>
    private List<EWPassiveSkillConfig>[] _skillMapList;
    private int _curSkillMapIndex = 0;
    public GameObject _skillAgent = null;
    protected ActionController _owner = null;
    protected PassiveSkillBase[] _moduleList = null;
    public bool _enabled = true;

    public int CurSkillMapIndex
    {
        get { return _curSkillMapIndex; }
        set { _curSkillMapIndex = value; }
    }

    void Awake()
    {
        // Returning here leaves _skillMapList null, so the _enabled guards in later methods must
        // stay ahead of any use of it.
        if (_skillsMaps.Length <= 0)
        {
            _enabled = false;
            return;
        }
        _skillMapList = new List<EWPassiveSkillConfig>[_skillsMaps.Length];
        for(int i = 0;i < _skillsMaps.Length;++i)
        {
            _skillMapList[i] = new List<EWPassiveSkillConfig>();
            for (int j = 0; j < _skillsMaps[i]._skillNameList.Length; ++j)
            {
                // Names with no matching config are skipped and Contains drops repeats, so names
                // ["A","B","A"] give two entries.
                EWPassiveSkillConfig r = GetSkill(_skillsMaps[i]._skillNameList[j]);
                if((r != null) && (!_skillMapList[i].Contains(r)))
                    _skillMapList[i].Add(r);           
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdateSkills();
    }

    public void ResetAgent()
    {

    }

    public void InitAgent(EWObject owner)
    {
        _owner = owner as ActionController;
        InitSkillData();
    }

    /// <summary>
    /// Linear search that returns the first config whose _skillID equals skillName, or null when
    /// none does.
    /// </summary>
    public EWPassiveSkillConfig GetSkill(string skillName)
    {
        EWPassiveSkillConfig res = null;
        for(int i = 0;i < _skills.Length;++i)
        {
            EWPassiveSkillConfig res1 = _skills[i];
            if(res1._skillID == skillName)
            {
                res = res1;
                break;
            }
        }
        return res;
    }

    public void InitSkillData()
    {
        if (!_enabled)
            return;

        // Fetched once and shared by every config, so _skillAgent must be assigned whenever the
        // agent is enabled.
        _moduleList = _skillAgent.GetComponents<PassiveSkillBase>();

        foreach (EWPassiveSkillConfig skillConfig in _skills)
        {
            SkillData skillData = null;
            // With JSON init off, skillData stays null and each config is initialised with null.
            if (EWSkill._initDataFromJson)
            {
                SkillDataList dl = EWDataManager.Instance.GetDataFromCache<SkillDataList>("JsonData/SkillData");

                skillData = dl.GetSkillData(skillConfig._skillID);
                if (skillData != null)
                {
                    RoleInfo.SkillInfo skillInfo = _owner.ACDataConfig.GetSkillData(skillData._skillId);
                    if (skillInfo != null)
                    { //skill exist in role profile
                        // The profile level is set before Init so that Init works from the role's
                        // level rather than the JSON default.
                        skillData.CurLevel = skillInfo.skillLv;
                    }
                    else
                    {
                        Logger.Debug(skillData._skillId + " not available in current role profile");
                    }

                    skillData.Init();
                }
                else
                {
                    Logger.Debug(skillConfig._skillID + " not found in skill json data");
                }
            }
            // Reached even when the JSON lookup failed, in which case skillData is null.
            skillConfig.InitSkillData(skillData, _owner, _moduleList);
        }
    }

    void UpdateSkills()
    {
        if (!_enabled)
            return;

        for (int i = 0; i < _skills.Length; ++i)
        {
            EWPassiveSkillConfig skill = _skills[i];
            skill.Update();
        }
    }

    public EWPassiveSkillConfig GetConfig(PASSIVE_SKILL_TYPE type)
    {
        if (!_enabled)
            return null;

        EWPassiveSkillConfig res = null;
        // Only the current map is searched, and the first config of the requested type wins.
        List<EWPassiveSkillConfig> valid_list = _skillMapList[_curSkillMapIndex];
        for (int i = 0; i < valid_list.Count;++i )
        {
            EWPassiveSkillConfig effect = valid_list[i];
            if(effect._type == type)
            {
                res = effect;
                break;
            }
        }
        return res;
    }

    public bool CheckSkillValid(PASSIVE_SKILL_TYPE type)
    {
        if (!_enabled)
            return false;

        // False when disabled or when the current map has no config of this type; otherwise the
        // config's Valid flag.
        bool res = false;
        EWPassiveSkillConfig effect = GetConfig(type);
        if(effect != null)
        {
            res = effect.Valid;
        }
        return res;
    }
}

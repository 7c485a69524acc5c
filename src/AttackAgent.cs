using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The skills of an actor. A skill map (one per AI level) lists the skills by index (the skill ID);
/// the attacks of a skill are the AttackBase components under the child named after the skill, in
/// order: the hits of its combo.
/// </summary>
public class AttackAgent : MonoBehaviour, EWAgent
{
	public EWSkillMap[] _skillMaps = new EWSkillMap[0];

	protected ActionController _owner;
	protected Dictionary<string, EWSkill> _skills = new Dictionary<string, EWSkill>();

	public void ResetAgent()
	{
		foreach (EWSkill skill in _skills.Values)
		{
			skill.ClearCoolDown();
		}
		foreach (EWSkillMap map in _skillMaps)
		{
			if (map == null || map._skillConfigs == null)
			{
				continue;
			}
			foreach (EWSkillConfig config in map._skillConfigs)
			{
				config.ComboHitValue = 0;
			}
		}
	}

	public void InitAgent(EWObject owner)
	{
		_owner = owner as ActionController;
		_skills.Clear();
		foreach (EWSkillMap map in _skillMaps)
		{
			if (map == null || map._skillConfigs == null)
			{
				continue;
			}
			foreach (EWSkillConfig config in map._skillConfigs)
			{
				EWSkill skill;
				if (!_skills.TryGetValue(config._skillName, out skill))
				{
					skill = new EWSkill(config._skillName);
					Transform node = transform.Find(config._skillName);
					if (node != null)
					{
						skill._attacks.AddRange(node.GetComponentsInChildren<AttackBase>(true));
					}
					InitSkillData(skill);
					_skills[config._skillName] = skill;
				}
				config.SkillModule = skill;
			}
		}
		ResetAgent();
	}

	/// <summary>
	/// In a level (skill data from the JSON tables), hands each attack of the skill the row of the
	/// skill level table at the owner's level of that skill, as PassiveSkillAgent does for passives.
	/// </summary>
	protected void InitSkillData(EWSkill skill)
	{
		if (!EWSkill._initDataFromJson)
		{
			return;
		}
		SkillData skillData = EWDataManager.Instance.GetDataFromCache<SkillDataList>("JsonData/SkillData").GetSkillData(skill._skillName);
		if (skillData == null)
		{
			return;
		}
		RoleInfo.SkillInfo skillInfo = _owner.ACDataConfig.GetSkillData(skillData._skillId);
		if (skillInfo != null)
		{
			skillData.CurLevel = skillInfo.skillLv;
		}
		skillData.Init();
		foreach (AttackBase attack in skill._attacks)
		{
			attack.InitSkillData(skillData, _owner.agtAI);
		}
	}

	public EWSkill GetSkill(string skillName)
	{
		EWSkill skill;
		_skills.TryGetValue(skillName, out skill);
		return skill;
	}

	/// <summary>
	/// The config of the skill in the first map that has it; null when no map has it.
	/// </summary>
	public EWSkillConfig GetSkillConfig(string skillName)
	{
		foreach (EWSkillMap map in _skillMaps)
		{
			if (map == null || map._skillConfigs == null)
			{
				continue;
			}
			foreach (EWSkillConfig config in map._skillConfigs)
			{
				if (config._skillName == skillName)
				{
					return config;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The config of skill skillID in the map of level; null when out of range.
	/// </summary>
	public EWSkillConfig GetSkillConfig(int skillID, int level)
	{
		if (level < 0 || level >= _skillMaps.Length || _skillMaps[level] == null || _skillMaps[level]._skillConfigs == null)
		{
			return null;
		}
		EWSkillConfig[] configs = _skillMaps[level]._skillConfigs;
		return (skillID >= 0 && skillID < configs.Length) ? configs[skillID] : null;
	}

	public EWSkillConfig[] GetSkillConfigs(int level)
	{
		if (level < 0 || level >= _skillMaps.Length || _skillMaps[level] == null || _skillMaps[level]._skillConfigs == null)
		{
			return new EWSkillConfig[0];
		}
		return _skillMaps[level]._skillConfigs;
	}

	public int GetComboCount(int skillID, int level)
	{
		EWSkillConfig config = GetSkillConfig(skillID, level);
		return (config != null && config.SkillModule != null) ? config.SkillModule._attacks.Count : 0;
	}

	/// <summary>
	/// Hit comboID of the skill; null when the skill or the hit is missing.
	/// </summary>
	public AttackBase GetAttack(int skillID, int level, int comboID = 0)
	{
		EWSkillConfig config = GetSkillConfig(skillID, level);
		if (config == null || config.SkillModule == null)
		{
			return null;
		}
		List<AttackBase> attacks = config.SkillModule._attacks;
		return (comboID >= 0 && comboID < attacks.Count) ? attacks[comboID] : null;
	}

	/// <summary>
	/// The combo goes on after attack: the index of the next hit (kept in ComboHitValue), or -1 when
	/// attack was the last.
	/// </summary>
	public int IncreaseAttackCount(int skillID, int level, AttackBase attack)
	{
		EWSkillConfig config = GetSkillConfig(skillID, level);
		if (config == null || config.SkillModule == null)
		{
			return -1;
		}
		int idx = config.SkillModule._attacks.IndexOf(attack);
		int next = idx + 1;
		if (idx < 0 || next >= config.SkillModule._attacks.Count)
		{
			config.ComboHitValue = 0;
			return -1;
		}
		config.ComboHitValue = next;
		return next;
	}

	protected virtual void Update()
	{
		float dt = Time.deltaTime;
		foreach (EWSkill skill in _skills.Values)
		{
			skill.UpdateCoolDown(dt);
		}
	}
}

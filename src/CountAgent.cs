using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Picks the skills an AI uses: the skill map in use (AttackLevel), the skill running (CurSkillID)
/// and the one to go on with (NextSkillID), by index in that map. Run picks the next skill among
/// those out of cool down.
/// </summary>
public class CountAgent : MonoBehaviour, EWAgent
{
	protected ActionController _owner;
	protected int _attackLevel;
	protected int _curSkillID = -1;
	protected int _nextSkillID = -1;
	protected bool _inPause;

	public int AttackLevel
	{
		get { return _attackLevel; }
		set { _attackLevel = value; }
	}

	public int CurSkillID
	{
		get { return _curSkillID; }
		set { _curSkillID = value; }
	}

	public int NextSkillID
	{
		get { return _nextSkillID; }
		set { _nextSkillID = value; }
	}

	/// <summary>
	/// The hit the running skill's combo goes on with (0: from the start).
	/// </summary>
	public int NextCurSkillComboID
	{
		get
		{
			EWSkillConfig config = GetSkill(_curSkillID);
			return (config != null && config.ComboHitValue > 0) ? config.ComboHitValue : 0;
		}
	}

	/// <summary>
	/// A skill was picked and waits to be used; Run picks again.
	/// </summary>
	public bool InPause
	{
		get { return _inPause; }
	}

	public void ResetAgent()
	{
		_curSkillID = -1;
		_nextSkillID = -1;
		_inPause = false;
	}

	/// <summary>
	/// owner is the actor or its AI.
	/// </summary>
	public void InitAgent(EWObject owner)
	{
		_owner = owner as ActionController;
		if (_owner == null && owner is AIAgent)
		{
			_owner = (owner as AIAgent).ACOwner;
		}
		_attackLevel = 0;
		ResetAgent();
	}

	protected AttackAgent Attacks
	{
		get { return _owner != null ? _owner.agtAttack : null; }
	}

	/// <summary>
	/// The config of skill skillID in the current map; null when there is none.
	/// </summary>
	public EWSkillConfig GetSkill(int skillID)
	{
		return Attacks != null ? Attacks.GetSkillConfig(skillID, _attackLevel) : null;
	}

	/// <summary>
	/// Starts (inCD) or ends the cool down of skill skillID of the current map.
	/// </summary>
	public void SetSkillCD(int skillID, bool inCD)
	{
		EWSkillConfig config = GetSkill(skillID);
		if (config == null || config.SkillModule == null)
		{
			return;
		}
		if (inCD)
		{
			config.SkillModule.StartCoolDown();
		}
		else
		{
			config.SkillModule.ClearCoolDown();
		}
	}

	public bool SkillIsInMap(string skillName)
	{
		return IndexInMap(skillName) >= 0;
	}

	/// <summary>
	/// The skill is out of cool down (ready to use).
	/// </summary>
	public bool SkillIsCD(string skillName)
	{
		EWSkill skill = Attacks != null ? Attacks.GetSkill(skillName) : null;
		return skill != null && !skill.InCoolDown;
	}

	protected int IndexInMap(string skillName)
	{
		if (Attacks == null)
		{
			return -1;
		}
		EWSkillConfig[] configs = Attacks.GetSkillConfigs(_attackLevel);
		for (int i = 0; i < configs.Length; i++)
		{
			if (configs[i]._skillName == skillName)
			{
				return i;
			}
		}
		return -1;
	}

	protected List<int> ReadySkills()
	{
		List<int> ready = new List<int>();
		if (Attacks == null)
		{
			return ready;
		}
		EWSkillConfig[] configs = Attacks.GetSkillConfigs(_attackLevel);
		for (int i = 0; i < configs.Length; i++)
		{
			if (configs[i].SkillModule != null && !configs[i].SkillModule.InCoolDown && configs[i].SkillModule._attacks.Count > 0)
			{
				ready.Add(i);
			}
		}
		return ready;
	}

	/// <summary>
	/// Picks the next skill at random among the ready ones (NextSkillID, -1 when none is ready).
	/// </summary>
	public void Run()
	{
		List<int> ready = ReadySkills();
		if (ready.Count == 0)
		{
			_nextSkillID = -1;
			_inPause = false;
			return;
		}
		_nextSkillID = ready[Random.Range(0, ready.Count)];
		_inPause = true;
	}

	/// <summary>
	/// An epic boss's skill by where it stands: the ready skills of the map are spread along x, the
	/// left half from the first of them, the right half from the last. Empty when none is ready.
	/// </summary>
	public string GetSkillOfEpic(float x)
	{
		List<int> ready = ReadySkills();
		if (ready.Count == 0)
		{
			return string.Empty;
		}
		int half = (ready.Count + 1) / 2;
		int idx = x < 0f ? Random.Range(0, half) : Random.Range(ready.Count - half, ready.Count);
		return Attacks.GetSkillConfigs(_attackLevel)[ready[idx]]._skillName;
	}
}

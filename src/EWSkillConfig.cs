using UnityEngine;

/// <summary>
/// One skill of a skill map: its name (the key of its SkillData), the key it is bound to (1-based,
/// NONE for skills the AI starts itself) and, while it is used, the state of its combo. SkillModule
/// is the skill's module (cool down, kind of skill), set by the AttackAgent that owns the map.
/// </summary>
[System.Serializable]
public class EWSkillConfig
{
	public string _skillName = string.Empty;
	public EW_KEY_BIND _keyBind = EW_KEY_BIND.NONE;
	/// <summary>
	/// The skill ends in the DEFY state instead of going back to idle.
	/// </summary>
	public bool _withDefy = false;

	protected EWSkill _skillModule;
	protected int _comboHitValue;
	protected bool _finalAttackIsHitTarget;
	protected bool _isBoomSkill;

	public EWSkill SkillModule
	{
		get { return _skillModule; }
		set { _skillModule = value; }
	}

	/// <summary>
	/// Index of the hit the combo goes on with; 0 or less when no combo is waiting.
	/// </summary>
	public int ComboHitValue
	{
		get { return _comboHitValue; }
		set { _comboHitValue = value; }
	}

	public bool WithDefy
	{
		get { return _withDefy; }
	}

	/// <summary>
	/// Leaving this skill kills its user (PassiveBoom sets it).
	/// </summary>
	public bool IsBoomSkill
	{
		get { return _isBoomSkill; }
		set { _isBoomSkill = value; }
	}

	/// <summary>
	/// The last hit of the skill hit a target (set by the attack, read when the skill ends).
	/// </summary>
	public bool FinalAttackIsHitTarget
	{
		get { return _finalAttackIsHitTarget; }
		set { _finalAttackIsHitTarget = value; }
	}
}

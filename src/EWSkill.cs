using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One skill of an actor (EWSkillConfig.SkillModule): the attacks of its combo, in order, and its
/// cool down.
/// </summary>
public class EWSkill
{
	/// <summary>
	/// Skill data comes from the JSON tables (set when a level starts).
	/// </summary>
	public static bool _initDataFromJson = false;

	public string _skillName = string.Empty;
	public float _coolDownTimeMax = 0f;
	/// <summary>
	/// The plain attack: always learnt.
	/// </summary>
	public bool _isNormalSkill = false;
	/// <summary>
	/// A key pressed during the last hit is kept for the next combo.
	/// </summary>
	public bool _canCacheCombo = false;
	public List<AttackBase> _attacks = new List<AttackBase>();

	protected float _coolDownTimer = 0f;

	public EWSkill(string skillName)
	{
		_skillName = skillName;
	}

	public bool InCoolDown
	{
		get { return _coolDownTimer > 0f; }
	}

	public void StartCoolDown()
	{
		_coolDownTimer = _coolDownTimeMax;
	}

	public void ClearCoolDown()
	{
		_coolDownTimer = 0f;
	}

	public void UpdateCoolDown(float deltaTime)
	{
		if (_coolDownTimer > 0f)
		{
			_coolDownTimer = Mathf.Max(0f, _coolDownTimer - deltaTime);
		}
	}
}

using UnityEngine;

/// <summary>
/// Armor on a body part that absorbs damage until it breaks. It has up to two levels: while a
/// level stands, hits on it lose the share DamageAbsorb of their damage and wear the armor down
/// by the damage times the attack's destroy scale; when the wear reaches the armor's value the
/// top level breaks. An immortal armor never breaks. A broken armor comes back with Revive, or
/// by itself after the recover time (a negative time never).
/// </summary>
public class SuperArmor
{
	protected AIAgent _owner;
	protected int _maxValue;
	protected float _absorbValue;
	protected float _recoverTime = -1f;
	protected float _recoverTimer;
	protected int _maxLevel;
	protected int _activeLevel;
	protected bool _immortal;
	protected float _brokenValue;

	public AIAgent Owner
	{
		get { return _owner; }
	}

	public void Init(AIAgent owner)
	{
		_owner = owner;
		_maxValue = 0;
		_absorbValue = 0f;
		_recoverTime = -1f;
		_recoverTimer = 0f;
		_maxLevel = 0;
		_activeLevel = 0;
		_immortal = false;
		_brokenValue = 0f;
	}

	/// <summary>
	/// Puts up armor of the given level: it breaks after maxValue of wear, absorbs the share
	/// absorbValue (0..1) of each hit, and comes back recoverTime seconds after it broke.
	/// </summary>
	public void CreateArmor(int maxValue, float absorbValue, float recoverTime, int level, bool immortal)
	{
		_maxValue = maxValue;
		_absorbValue = Mathf.Clamp01(absorbValue);
		_recoverTime = recoverTime;
		_maxLevel = level;
		_activeLevel = level;
		_immortal = immortal;
		_brokenValue = 0f;
		_recoverTimer = 0f;
	}

	/// <summary>
	/// Sets the wear taken so far (0 makes the armor as new).
	/// </summary>
	public void BreakArmor(int brokenValue)
	{
		_brokenValue = brokenValue;
	}

	/// <summary>
	/// The level that stands now; 0 when no armor stands.
	/// </summary>
	public int ActiveArmor()
	{
		return _activeLevel;
	}

	public bool ArmorIsBroken(int level)
	{
		return _activeLevel < level;
	}

	/// <summary>
	/// Share of the damage that the armor takes away while the level stands.
	/// </summary>
	public float DamageAbsorb(int level)
	{
		return _activeLevel >= level ? _absorbValue : 0f;
	}

	/// <summary>
	/// A hit of hitType with damage: the damage shrinks by the absorbed share. Returns 0 when no
	/// armor stands (a plain hit), -1 when the armor held, or the level that broke.
	/// </summary>
	public int TryToHit(EW_HIT_TYPE hitType, ref int damage, float destroyScale)
	{
		if (_activeLevel <= 0)
		{
			return 0;
		}
		int fullDamage = damage;
		if (_absorbValue > 0f)
		{
			damage = Mathf.RoundToInt(damage * (1f - _absorbValue));
		}
		if (_immortal)
		{
			return -1;
		}
		_brokenValue += fullDamage * destroyScale;
		if (_brokenValue < _maxValue)
		{
			return -1;
		}
		int brokenLevel = _activeLevel;
		_activeLevel--;
		_brokenValue = 0f;
		_recoverTimer = _recoverTime;
		return brokenLevel;
	}

	/// <summary>
	/// Stands the armor up again at level (not above the level it was made with).
	/// </summary>
	public void Revive(int level)
	{
		_activeLevel = Mathf.Clamp(level, 0, _maxLevel);
		_brokenValue = 0f;
		_recoverTimer = 0f;
	}

	/// <summary>
	/// Counts down the recover time of a broken armor.
	/// </summary>
	public void Update(float deltaTime)
	{
		if (_activeLevel < _maxLevel && _recoverTime >= 0f && _recoverTimer > 0f)
		{
			_recoverTimer -= deltaTime;
			if (_recoverTimer <= 0f)
			{
				Revive(_maxLevel);
			}
		}
	}
}

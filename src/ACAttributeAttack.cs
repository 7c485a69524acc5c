/*
 * Integer attack stat: base damage is the encrypted config attack plus level attack, and the
 * default adds the passive damage bonus, with range 0 to 100000.
 */
using UnityEngine;

public class ACAttributeAttack : ACAttributeInt
{
	float _baseDamage;

	public ACAttributeAttack( string name, ActionController ac )
	{
		_attrName = name;
		_owner = ac;
	}

	public float BaseDamage
	{
		get
		{
			return _baseDamage;
		}
	}
	public override void Init()
	{
		base.Init();

		_baseDamage = (float)_attrConfig._attackEncryted + _attrConfig._levelAttrConfig._attack;
		_defaultCurValue = _baseDamage + _attrConfig._passiveDamage;

		_defaultMinValue = 0;
		_defaultMaxValue = 100000f; // 无上限

		ResetAllValue();
	}
	
	public override void Sync()
	{
		_baseDamage = (float)_attrConfig._attackEncryted + _attrConfig._levelAttrConfig._attack;
		_defaultCurValue = _baseDamage + _attrConfig._passiveDamage;
		// Sync writes the field directly, so there is no clamp and no UI message; only factor 0
		// scales the refreshed default.
		_curValue = _defaultCurValue * _curFactor0;
	}
}

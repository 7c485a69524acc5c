/*
 * Integer defense stat whose default sums the encrypted config defense, level defense and passive
 * armor, with range 0 to 100000.
 */
using UnityEngine;

public class ACAttributeDefense : ACAttributeInt
{
	public ACAttributeDefense( string name, ActionController ac )
	{
		_attrName = name;
		_owner = ac;
	}
	
	public override void Init()
	{
		base.Init();
		
		_defaultCurValue = (float)_attrConfig._defenseEncryted + _attrConfig._levelAttrConfig._defense + _attrConfig._passiveArmor;

		_defaultMinValue = 0;
		_defaultMaxValue = 100000; // 无上限
		
		ResetAllValue();
	}
	
	public override void Sync()
	{
		_defaultCurValue = (float)_attrConfig._defenseEncryted + _attrConfig._levelAttrConfig._defense + _attrConfig._passiveArmor;
		// Writes the field directly, scaled by factor 0 only, with no clamp or UI message.
		_curValue = _defaultCurValue * _curFactor0;
	}
}

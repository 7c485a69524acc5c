/*
 * Integer HP stat that starts full. Its max is the encrypted config HP plus level HP and passive
 * HP, with min 0, and it sends AC_HP_CHANGE whenever current is set through the setter.
 */
using UnityEngine;

public class ACAttributeHP : ACAttributeInt
{
	public ACAttributeHP( string name, ActionController ac )
	{
		_attrName = name;
		_owner = ac;
	}
	
	public override void Init()
	{
		base.Init();

		_msgChange = MSGTYPE_UI.AC_HP_CHANGE;
		_defaultMaxValue = (int)_attrConfig._hitPointEncryted + _attrConfig._levelAttrConfig._hp + _attrConfig._passiveHP;

		_defaultMinValue = 0;
		_defaultCurValue = _defaultMaxValue;
		
		ResetAllValue();
	}

	public override void Sync()
	{
		_defaultMaxValue = (int)_attrConfig._hitPointEncryted + _attrConfig._levelAttrConfig._hp + _attrConfig._passiveHP;
		_defaultMinValue = 0;
		_defaultCurValue = _defaultMaxValue;

		// Keeps the fill fraction: 50 of a max of 100 with a new default max of 200 becomes 100.
		// The current max itself is not changed here.
		_curValue = _defaultMaxValue * Percentage;
	}
}

/*
 * Float move speed whose default is the config's _speed plus _passiveSpeed, within 0 to 10000.
 */
using UnityEngine;

public class ACAttributeMoveSpeed : ACAttributeFloat
{
	public ACAttributeMoveSpeed( string name, ActionController ac )
	{
		_attrName = name;
		_owner = ac;
	}
	
	public override void Init()
	{
		base.Init();

		_defaultMaxValue = 10000f;

		_defaultMinValue = 0;
		_defaultCurValue = _attrConfig._speed + _attrConfig._passiveSpeed;
		
		ResetAllValue();
	}
}

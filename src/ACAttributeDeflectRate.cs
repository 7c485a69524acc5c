/*
 * Float stat starting from the config's _deflectRate, bounded to 0 through 1, and reset by Init.
 */
using UnityEngine;

public class ACAttributeDeflectRate : ACAttributeFloat
{
	public ACAttributeDeflectRate( string name, ActionController ac )
	{
		_attrName = name;
		_owner = ac;
	}
	
	public override void Init()
	{
		base.Init();

		_defaultCurValue = _attrConfig._deflectRate;

		_defaultMinValue = 0;
		_defaultMaxValue = 1.0f;
		
		ResetAllValue();
	}
}

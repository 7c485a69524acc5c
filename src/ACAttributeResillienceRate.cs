/*
 * Float stat starting from the config's _resillienceRate, bounded to 0 through 1, and reset by
 * Init.
 */
using UnityEngine;

public class ACAttributeResillienceRate : ACAttributeFloat
{
	public ACAttributeResillienceRate( string name, ActionController ac )
	{
		_attrName = name;
		_owner = ac;
	}
	
	public override void Init()
	{
		base.Init();

		_defaultCurValue = _attrConfig._resillienceRate;

		_defaultMinValue = 0;
		_defaultMaxValue = 1.0f;
		
		ResetAllValue();
	}
}

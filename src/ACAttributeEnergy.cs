/*
 * Integer stat that starts full: its max and its current default both come from the config's
 * _energy, with min 0.
 */
using UnityEngine;

public class ACAttributeEnergy : ACAttributeInt
{
	public ACAttributeEnergy( string name, ActionController ac )
	{
		_attrName = name;
		_owner = ac;
	}
	
	public override void Init()
	{
		base.Init();

		_defaultMaxValue = _attrConfig._energy;

		_defaultMinValue = 0;
		_defaultCurValue = _defaultMaxValue;
		
		ResetAllValue();
	}
}

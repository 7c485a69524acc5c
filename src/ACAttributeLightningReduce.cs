/*
 * Float stat starting from the config's _lightningReduce, bounded to 0 through 100000, and reset
 * by Init.
 */
using UnityEngine;

public class ACAttributeLightningReduce : ACAttributeFloat
{
	public ACAttributeLightningReduce( string name, ActionController ac )
	{
		_attrName = name;
		_owner = ac;
	}
	
	public override void Init()
	{
		base.Init();

		_defaultCurValue = _attrConfig._lightningReduce;

		_defaultMinValue = 0;
		_defaultMaxValue = 100000.0f; // 无上限
		
		ResetAllValue();
	}
}

/*
 * Float stat with its max taken from the config's _changeFormPointMax; it starts empty at 0 and
 * reports changes, full and empty through the CFP UI messages.
 */
using UnityEngine;

public class ACAttributeChangeFormPoint : ACAttributeFloat
{
	public ACAttributeChangeFormPoint( string name, ActionController ac )
	{
		_attrName = name;
		_owner = ac;
	}
	
	public override void Init()
	{
		base.Init();
		
		_msgChange = MSGTYPE_UI.AC_CFP_CHANGE;
		_msgFull = MSGTYPE_UI.AC_CFP_FULL;
		_msgEmpty = MSGTYPE_UI.AC_CFP_EMPTY;

		_defaultMaxValue = _attrConfig._changeFormPointMax;

		_defaultMinValue = 0;
		_defaultCurValue = _defaultMinValue;
		
		ResetAllValue();
	}

}

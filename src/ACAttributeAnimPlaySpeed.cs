/// <summary>
/// Float multiplier attribute whose Init sets current to 1.0 within a 0 to 10000 range.
/// </summary>
public class ACAttributeAnimPlaySpeed : ACAttributeFloat
{
	public ACAttributeAnimPlaySpeed( string name, ActionController ac )
	{
		_attrName = name;
		_owner = ac;
	}
	
	public override void Init()
	{
		base.Init();

		_defaultMaxValue = 10000f;

		_defaultMinValue = 0;
		_defaultCurValue = 1.0f;
		
		ResetAllValue();
	}
}

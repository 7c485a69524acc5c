/*
 * Float-typed attribute that exposes the base class's float fields unchanged. Its setters pass
 * through the base's internal setters, so every write gets clamping and factor bookkeeping, and
 * current writes also get UI messages.
 */
using UnityEngine;

public class ACAttributeFloat : ACAttribute<float>
{
	public ACAttributeFloat()
	{
	}
	
	public override float CurValue
	{
		get
		{
			return _curValue;
		}
		set
		{
			// Going through CurValueInternal applies the always-full rule, the clamp, the base
			// update and the messages.
			CurValueInternal = value;
		}
	}
	
	public override float CurMinValue
	{
		get
		{
			return _curMinValue;
		}
		set
		{
			CurMinValueInternal = value;
		}
	}
	
	public override float CurMaxValue
	{
		get
		{
			return _curMaxValue;
		}
		set
		{
			CurMaxValueInternal = value;
		}
	}
	
	public override float DefaultCurValue
	{
		get
		{
			return _defaultCurValue;
		}
	}
	
	public override float DefaultMinValue
	{
		get
		{
			return _defaultMinValue;
		}
	}
	
	public override float DefaultMaxValue
	{
		get
		{
			return _defaultMaxValue;
		}
	}
}

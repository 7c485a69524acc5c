/*
 * Generic typed face over ACAttributeBase: the defaults read as default(T), and current, min and
 * max are plain auto-properties unless a subclass such as ACAttributeFloat or ACAttributeInt
 * overrides them.
 */
using UnityEngine;

public class ACAttribute<T> : ACAttributeBase
{	
	public ACAttribute()
	{
	}

	public virtual T DefaultCurValue
	{
		get
		{
			return default(T);
		}
	}
	
	public virtual T DefaultMinValue
	{
		get
		{
			return default(T);
		}
	}
	
	public virtual T DefaultMaxValue
	{
		get
		{
			return default(T);
		}
	}
	
	public virtual T CurValue
	{
		get;set;
	}
	
	public virtual T CurMinValue
	{
		get;set;
	}
	
	public virtual T CurMaxValue
	{
		get;set;
	}
}

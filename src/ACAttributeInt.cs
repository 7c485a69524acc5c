/*
 * Integer-typed attribute over the base class's float fields. Getters round to the nearest integer
 * and setters store the int as a float through the clamping internal setters, so fractional values
 * from factors survive until they are read.
 */
using UnityEngine;

public class ACAttributeInt : ACAttribute<int>
{
	public ACAttributeInt()
	{
	}
	
	public override int CurValue
	{
		get
		{
			// Mathf.RoundToInt sends halves to the even integer, so 2.5 reads as 2 and 3.5 reads
			// as 4.
			return Mathf.RoundToInt(_curValue);
		}
		set
		{
			CurValueInternal = value;
		}
	}
	
	public override int CurMinValue
	{
		get
		{
			return Mathf.RoundToInt(_curMinValue);
		}
		set
		{
			CurMinValueInternal = value;
		}
	}
	
	public override int CurMaxValue
	{
		get
		{
			return Mathf.RoundToInt(_curMaxValue);
		}
		set
		{
			CurMaxValueInternal = value;
		}
	}
	
	public override int DefaultCurValue
	{
		get
		{
			return Mathf.RoundToInt(_defaultCurValue);
		}
	}

	public override int DefaultMinValue
	{
		get
		{
			return Mathf.RoundToInt(_defaultMinValue);
		}
	}

	public override int DefaultMaxValue
	{
		get
		{
			return Mathf.RoundToInt(_defaultMaxValue);
		}
	}
}

/*
 * Applies a gradual change to an attribute's current value. Init binds the attribute and, when no
 * per-second rate is set, derives one from _delta and _duration. Start arms the timer. Update,
 * called each frame, keeps changing the value while Valid holds for the chosen end condition.
 */
using UnityEngine;

public class ACAttributeDOTConfig
{
	public ACAttributeBase _attribute;

	public float _delta;

	public float _duration;
	public float _deltaPerSec;
	protected float _timer;
	
	public int _totalCount;
	public float _deltaEachTime;
	protected int _count;

	public ACAttributeDOTEndCondition _endCondition;

	public ACAttributeDOTUpdateType _updateType;

	public bool DataValid
	{
		get
		{
			return (_attribute != null && _deltaPerSec != 0);
		}
	}

	public bool Valid
	{
		get
		{
			if (_endCondition == ACAttributeDOTEndCondition.TIME)
			{
				return (_timer > 0);
			}
			else if (_endCondition == ACAttributeDOTEndCondition.COUNT)
			{
				return (_count < _totalCount);
			}
			else if (_endCondition == ACAttributeDOTEndCondition.VALUE)
			{
				if (_deltaPerSec > 0)
				{
					return !_attribute.Full;
				}
				else
				{
					return !_attribute.Empty;
				}
			}
			
			return false;
		}
	}

	public void Init(ACAttributeBase attribute)
	{
		_attribute = attribute;

		if (!DataValid)
		{
			if (_delta != 0 && _duration != 0)
			{
				// For example, a _delta of 10 over a _duration of 2 gives 5 per second.
				_deltaPerSec = _delta / _duration;
			}
		}
	}

	public void Start()
	{
		_timer = _duration;
	}

	public void Update()
	{
		if (Valid)
		{
			if (_endCondition == ACAttributeDOTEndCondition.TIME)
			{
				_timer -= Time.deltaTime;
			}

			if (_endCondition == ACAttributeDOTEndCondition.COUNT)
			{
				// COUNT mode adds a fixed step on each Update call, not scaled by frame time.
				_attribute.CurValueInternal += _deltaEachTime;
				_count++;
			}
			else
			{
				_attribute.CurValueInternal += _deltaPerSec * Time.deltaTime;
			}
		}
	}
}

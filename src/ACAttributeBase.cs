/*
 * Keeps one named numeric stat as floats: current, min and max values, their defaults, and two
 * multiplicative factors. Current-value setters clamp into [min, max], keep a base value equal to
 * current divided by the factor product, and send UI change, full and empty messages when a
 * message type is set. Subclasses call base.Init, which pulls the owner's config, then set their
 * defaults and call ResetAllValue. DOT configs are attached with AddDOT and ticked by Update until
 * they turn invalid. Logging needs both a matching name in the name list and an owner with logging
 * on.
 */
#define LOGGING_LEVEL_ERROR
using UnityEngine;
using System;
using System.Collections.Generic;

using Zenmetor.RuntimeDataProtection;

public class ACAttributeBase : ObjectLog
{
	/// <summary>
	/// Taken from the owner in Init, so it is null until Init runs.
	/// </summary>
	protected ACAttributeConfig _attrConfig;

	private bool _logEnabled = false;
	/// <summary>
	/// With this list empty, CheckLogEnabled always leaves logging off.
	/// </summary>
	static string[] _logNameArray = new string[]{
	};
	protected void CheckLogEnabled()
	{
		_logEnabled = false;
		foreach(string name in _logNameArray)
		{
			if(_attrName == name)
			{
				_logEnabled = true;
			}
		}
	}
	public bool LogEnabled
	{
		get
		{
			// A null owner short-circuits to false before owner.LogEnabled is read.
			return _logEnabled && _owner != null && _owner.LogEnabled;
		}
	}
	public string LogName
	{
		get
		{
			// Reads through _owner, so it needs a non-null owner.
			return _owner.LogName;
		}
	}
	public void LogDebug( string format, params object[] args )
	{
		if( LogEnabled )
		{
			Logger.Debug( format, args );
		}
	}
	
	public void LogInfo( string format, params object[] args )
	{
		if( LogEnabled )
		{
			Logger.Info( format, args );
		}
	}
	
	public void LogWarn( string format, params object[] args )
	{
		if( LogEnabled )
		{
			Logger.Warn( format, args );
		}
	}
	
	public void LogError( string format, params object[] args )
	{
		if( LogEnabled )
		{
			Logger.Error( format, args );
		}
	}
	private class Logger : LoggerSingleton< Logger >
	{
		public Logger()
		{
			SetLoggerName( "AI.Attribute" );
		}
	}
	
	protected bool _logChecked = false;
	protected ActionController _owner;

	protected string _attrName;
	public string AttrName
	{
		get{ return _attrName; }
	}
	
	protected MSGTYPE_UI _msgChange;
	protected MSGTYPE_UI _msgFull;
	protected MSGTYPE_UI _msgEmpty;

	protected bool _alwaysFull;
	
	protected float _defaultCurValue;
	protected float _defaultMinValue;
	protected float _defaultMaxValue;

	protected float _curValue;
	protected float _curMinValue;
	protected float _curMaxValue;
	
	/// <summary>
	/// The current value with both factors divided out; factor setters rebuild current from it or
	/// rescale against it.
	/// </summary>
	protected float _curBaseValue;
	/// <summary>
	/// Both factors start at 1, so the total factor starts at 1.
	/// </summary>
	protected float _curFactor0 = 1;
	protected float _curFactor1 = 1;	

	protected List<ACAttributeDOTConfig> _dotList;
	/// <summary>
	/// Cached size of _dotList, updated on every add and removal.
	/// </summary>
	protected int _dotListCount;

	public ACAttributeBase()
	{
	}

	public ACAttributeBase( string name, ActionController ac )
	{
		_attrName = name;
		_owner = ac;
	}
	
	public virtual void Init()
	{
		_attrConfig = _owner.ACAttrConfig;

		// The name check runs once per instance, even if Init is called again.
		if( ! _logChecked )
		{
			CheckLogEnabled();
			_logChecked = true;
		}
		// Init replaces the list, so any DOTs attached before a re-Init are dropped.
		_dotList = new List<ACAttributeDOTConfig>();
		_dotListCount = _dotList.Count;
	}
	
	public virtual void Destroy()
	{
		// Init must run again before AddDOT is used after this.
		_dotList = null;
	}
	
	public bool AlwaysFull
	{
		get
		{
			return _alwaysFull;
		}
		set
		{
			_alwaysFull = value;

			// Turning it on snaps current to max directly, with no clamp and no messages.
			if( _alwaysFull )
				_curValue = _curMaxValue;
		}
	}
	
	public bool Full
	{
		get
		{
			return (_curValue >= _curMaxValue);
		}
	}
	
	public bool Empty
	{
		get
		{
			return (_curValue <= _curMinValue);
		}
	}
	
	public float Percentage
	{
		get
		{
			// For example 30 of 120 gives 0.25; a max of 0 gives a float infinity or NaN.
			return ( _curValue / _curMaxValue );	
		}
	}
	
	public float CurValueInternal
	{
		get
		{
			return _curValue;
		}

		set
		{
			// Order matters: always-full override, clamp, base recompute, then messages. With min
			// 0 and max 100, setting 150 from 40 clamps to 100, sends change(40, 100), then full
			// because 40 was below max; setting 100 again sends only change.
			float oldVal = _curValue;
			_curValue = value;
			if( _alwaysFull )
				_curValue = _curMaxValue;

			ClampCurValue();
			// A zero factor product keeps the previous base, so it can be restored when the factor
			// comes back.
			_curBaseValue = CurTotalFactor > 0.0f ? _curValue / CurTotalFactor : _curBaseValue;
			
			if( MSGTYPE_UI.NULL != _msgChange )
			{
				ManagerEventDispatcher.SendUIMsg( _msgChange, _owner, oldVal, _curValue );
			}

			if( Full && oldVal < _curMaxValue )
			{
				if( MSGTYPE_UI.NULL != _msgFull )
				{
					ManagerEventDispatcher.SendUIMsg( _msgFull, _owner, oldVal, _curValue );
				}
			}
			else if( Empty && oldVal > _curMinValue )
			{
				if( MSGTYPE_UI.NULL != _msgEmpty )
				{
					ManagerEventDispatcher.SendUIMsg( _msgEmpty, _owner, oldVal, _curValue );
				}
			}
		}
	}
	
	protected float CurMinValueInternal
	{
		get
		{
			return _curMinValue;
		}
		
		set
		{
			// Moving a bound reclamps current but sends no message and leaves the base value
			// unchanged.
			_curMinValue = value;
			ClampCurValue();
		}
	}
	
	public float CurMaxValueInternal
	{
		get
		{
			return _curMaxValue;
		}
		
		set
		{
			_curMaxValue = value;
			ClampCurValue();
		}
	}
	
	public float CurFactorValue
	{
		set
		{
			// Current becomes base times both factors, through the clamping setter; base 10 with
			// factors 2 and 1.5 gives 30.
			_curBaseValue = value;
			CurValueInternal = _curBaseValue * CurTotalFactor;
		}
	}
	
	public float CurTotalFactor
	{
		get
		{
			return (_curFactor0 * _curFactor1);
		}
	}
	
	public float CurFactor0
	{
		get
		{
			return _curFactor0;
		}
		
		set
		{
			float oldValue = _curFactor0;
			_curFactor0 = Mathf.Max( value, 0.0f);
			// Rescales current by the new/old ratio: 50 going from factor 1 to 2 becomes 100, and
			// going to 0 gives 0; going from 0 leaves current as it is. Negative input is treated
			// as 0.
			CurValueInternal = (oldValue > 0.0f) ? _curValue * _curFactor0 / oldValue : _curValue;
			_curBaseValue = CurTotalFactor > 0.0f ? _curValue / CurTotalFactor : _curBaseValue;
			
		}
	}
	
	public float CurFactor0Default
	{
		set
		{
			_curFactor0 = Mathf.Max(value, 0.0f);
			// Rebuilds current from the default instead of rescaling: default 20 with factors 3
			// and 1 gives 60.
			CurValueInternal = _defaultCurValue * CurTotalFactor;
			_curBaseValue = CurTotalFactor > 0.0f ? _curValue / CurTotalFactor : _curBaseValue;
		}
	}
	
	public float CurFactor1
	{
		get
		{
			return _curFactor1;
		}
		
		set
		{
			float oldValue = _curFactor1;
			_curFactor1 = Mathf.Max( value, 0.0f);
			// Same ratio rescale as CurFactor0, applied to the second factor.
			CurValueInternal = (oldValue > 0.0f)?( _curValue * _curFactor1 / oldValue ) : _curValue;
			_curBaseValue = CurTotalFactor > 0.0f ? _curValue / CurTotalFactor : _curBaseValue;
			
		}
	}
	
	public float CurFactor1Default
	{
		set
		{
			_curFactor1 = Mathf.Max(value, 0.0f);
			CurValueInternal = _defaultCurValue * CurTotalFactor;
			_curBaseValue = CurTotalFactor != 0.0f ? _curValue / CurTotalFactor : _curBaseValue;
		}
	}
	
	protected void ClampCurValue()
	{
		_curValue = Mathf.Clamp( _curValue, _curMinValue, _curMaxValue );
	}

	public void ResetCurValue()
	{
		CurValueInternal = _defaultCurValue;
	}
	
	public void SetToFull()
	{
		// Skips clamping, messages and the base update.
		_curValue = _curMaxValue;
	}
	
	public void ResetMinValue()
	{
		CurMinValueInternal = _defaultMinValue;
	}
	
	public void ResetMaxValue()
	{
		CurMaxValueInternal = _defaultMaxValue;
	}
	
	public void ResetCurFactor()
	{
		CurFactor0 = 1;
		CurFactor1 = 1;
	}
	
	public void ResetAllValue()
	{
		// Bounds are reset first so later clamps use the new range. Factors then go to 1, and
		// current to its default; with a product of 1, the base equals current.
		ResetMaxValue();
		ResetMinValue();
		ResetCurFactor();
		ResetCurValue();

		_curBaseValue = _curValue;
	}
	
	public void AddDOT( ACAttributeDOTConfig config )
	{
		// The DOT is initialised against this attribute before it is stored, and started only
		// after it is in the list.
		config.Init( this );
 		_dotList.Add( config );
		_dotListCount = _dotList.Count;
		
		config.Start();
	}
	
	public void Update()
	{
		if( _dotListCount <= 0 )
			return;
		
		// Ticks each valid DOT; any DOT no longer valid is removed and the cached count is
		// refreshed.
		for( int i = 0; i < _dotListCount; ++i )
		{
			ACAttributeDOTConfig dot = _dotList[i];
			if( dot.Valid )
			{
				dot.Update();
			}
			else
			{
                _dotList.Remove(dot);
                _dotListCount = _dotList.Count;
			}
		}
	}
	
	/// <summary>
	/// Does nothing here; stat subclasses override it to re-derive values from the config.
	/// </summary>
	public virtual void Sync()
	{
		
	}
}

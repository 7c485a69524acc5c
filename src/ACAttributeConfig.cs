/*
 * ScriptableObject holding a character's combat stats. ParseData fills the plain fields from a
 * Hashtable keyed by table column names, wraps hit points, attack and defense in Encrypted copies,
 * and replaces a zero angle speed. Attribute classes read these fields, the encrypted copies, the
 * level data and the passive bonuses in their Init and Sync. Copy clones the asset and gives the
 * clone its own buff array.
 */
using UnityEngine;
using System.Collections;
using Zenmetor.RuntimeDataProtection;
using System;

public class ACAttributeConfig : ScriptableObject
{
	public float _speed;
	public float _angleSpeed;
	public int _hitPoint;
	/// <summary>
	/// Null until InitEncryptedConfig wraps _hitPoint; HP Init and Sync read this copy, not the
	/// plain field.
	/// </summary>
	public Encrypted<int> _hitPointEncryted = null;
	
	public int _hpBarNumber;
	public int _energy;
	
	public int _level;
	
	public int _superArmorPoint;
	public float _superArmorDamageReduce;
	
	public float _attack;
	public Encrypted<float> _attackEncryted = null;
	public float _defense;
	public Encrypted<float> _defenseEncryted = null;

	public float _fireBoost;
	public float _fireReduce;
	
	public float _poisonBoost;
	public float _poisonReduce;
	
	public float _lightningBoost;
	public float _lightningReduce;
	
	public float _iceBoost;
	public float _iceReduce;
	
	public float _totalBoost;
	public float _totalReduce;
	
	public float _criticalRate;
	public float _criticalValue;
	
	public float _deflectRate;
	public float _deflectValue;
	
	public float _resillienceRate;
	public float _resillienceValue;
	
	public float _preciseRate;
	
	/// <summary>
	/// Attack, defense and HP attributes add this level data's values on top of the encrypted base
	/// values.
	/// </summary>
	public PLevelData _levelAttrConfig = new PLevelData();

	public float _idleTimeMin;
	public float _idleTimeMax;

	public int _passiveHP;

	public int _passiveArmor;

	public int _passiveDamage;

	public float _passiveEnergyGain;

	public float _passiveSpeed;

	public float _passiveCritDamage;

	public float _exp_add;

	public float _sc_add;

	public float _item_find;

	public float _reduce_energy;

	public float _changeFormPointMax;
	public float _changeFormPointReduceSpeed;
	public float _CFPGetHit;

	/// <summary>
	/// Starts empty; Copy gives each clone a new one-element array.
	/// </summary>
	private float[] _buffData = new float[0];
	public float[] BuffData
	{
		get
		{
			return _buffData;
		}
	}

	public void ParseData( Hashtable attrTable )
	{
		// A missing key reads as null from the Hashtable, and Convert maps null to 0, so absent
		// columns become 0. Fields this method does not read, such as _energy and the passive
		// bonuses, keep their earlier values.
		_level = System.Convert.ToInt32( attrTable["Level"] );
		
		_angleSpeed = (float)System.Convert.ToDouble( attrTable["AngleSpeed"] );
		
		_speed = (float)System.Convert.ToDouble( attrTable["RunSpeed"] );
		
		_hitPoint = System.Convert.ToInt32( attrTable["Hp"] );
		
		_hpBarNumber = System.Convert.ToInt32( attrTable["HpNum"] );

		_superArmorPoint = System.Convert.ToInt32( attrTable["SuperArmorMax"] );
		_superArmorDamageReduce = System.Convert.ToInt32( attrTable["SuperArmorDamageReduceScale"] );

		_changeFormPointMax = (float)System.Convert.ToDouble( attrTable["RageMax"] );
		_changeFormPointReduceSpeed = (float)System.Convert.ToDouble( attrTable["RageDecreaseSpeed"] );
		_CFPGetHit = (float)System.Convert.ToDouble( attrTable["Enrage"] );
		
		_attack = (float)System.Convert.ToDouble( attrTable["Attack"] );
		_defense = (float)System.Convert.ToDouble( attrTable["Defence"] );
		
		_fireBoost = (float)System.Convert.ToDouble( attrTable["FireDamageBoost"] );
		_fireReduce = (float)System.Convert.ToDouble( attrTable["FireDamageReduce"] );

		_iceBoost = (float)System.Convert.ToDouble( attrTable["IceDamageBoost"] );
		_iceReduce = (float)System.Convert.ToDouble( attrTable["IceDamageReduce"] );
		
		_lightningBoost = (float)System.Convert.ToDouble( attrTable["LightingDamageBoost"] );
		_lightningReduce = (float)System.Convert.ToDouble( attrTable["LightingDamageReduce"] );
		
		_poisonBoost = (float)System.Convert.ToDouble( attrTable["PoisonDamageBoost"] );
		_poisonReduce = (float)System.Convert.ToDouble( attrTable["PoisonDamageReduce"] );
		
		_totalBoost = (float)System.Convert.ToDouble( attrTable["TotalDamageBoost"] );
		_totalReduce = (float)System.Convert.ToDouble( attrTable["TotalDamageReduce"] );
		
		_deflectRate = (float)System.Convert.ToDouble( attrTable["DeflectRate"] );
		_deflectValue = (float)System.Convert.ToDouble( attrTable["DeflectValue"] );
		
		_resillienceRate = (float)System.Convert.ToDouble( attrTable["ResilienceRate"] );
		_resillienceValue = (float)System.Convert.ToDouble( attrTable["ResilienceValue"] );
		
		_preciseRate = (float)System.Convert.ToDouble( attrTable["PreciseRate"] );

		_idleTimeMin = (float)System.Convert.ToDouble( attrTable["IdleMin"] );
		_idleTimeMax = (float)System.Convert.ToDouble( attrTable["IdleMax"] );
		
		_criticalValue = (float)System.Convert.ToDouble( attrTable["CritValue"] );
		_criticalRate = (float)System.Convert.ToDouble( attrTable["CritRate"] );

		// Must run after the plain values are parsed, because it wraps their current values.
		InitEncryptedConfig();

		CheckDataValid();
	}

	public void InitEncryptedConfig()
	{
		_hitPointEncryted = new Encrypted<int>(_hitPoint);
		_attackEncryted = new Encrypted<float>(_attack);
		_defenseEncryted = new Encrypted<float>(_defense);
	}

	public void CheckDataValid()
	{
		// A zero angle speed, including one from a missing AngleSpeed column, becomes 720.
		if( _angleSpeed == 0 )
		{
			_angleSpeed = 720;
		}
	}
	
	public PLevelData GetCurrentClassLevelData( int level )
	{
		return new PLevelData();
	}
	
	public ACAttributeConfig Copy()
	{
		// The clone gets a new one-element _buffData array, so the source's array is not shared
		// with it.
		ACAttributeConfig copy = Utils.Clone( this ) as ACAttributeConfig;
		copy._buffData = new float[1];

		return copy;
	}
}

/*
 * Serializable bundle of one attack's settings (range limits, energy cost, enable and first-attack
 * flags) plus an animator hash.
 */
using System;
[Serializable]
public class AttackBaseInfo
{
	protected bool _enabled;

	public string _name;

	public bool Enabled
	{
		get
		{
			return _enabled;
		}
		set
		{
			_enabled = value;
		}
	}

	public float _attackDistanceMin;

	public float _attackDistanceMax;

	public int _energyCost;

	public bool _isFirstAttack;

	/// <summary>
	/// Starts at -1 and stays so until a caller sets AttackHashCode.
	/// </summary>
	protected int _attackHashCode = -1;

	public int AttackHashCode
	{
		get
		{
			return _attackHashCode;
		}
		set
		{
			_attackHashCode = value;
		}
	}
}

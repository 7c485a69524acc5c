using UnityEngine;

/// <summary>
/// An effect over time.
/// </summary>
[System.Serializable]
public class Eot
{
	public enum EOT_TYPE
	{
		DEBUFF_OF_TIME,
	}

	public EOT_TYPE _type = EOT_TYPE.DEBUFF_OF_TIME;
	/// <summary>
	/// Damage at each tick (EotAgent).
	/// </summary>
	public int _damage = 0;
	/// <summary>
	/// Damage taken at once when the effect lands.
	/// </summary>
	public int _damageOnAdd = 0;
	public float _lastTime = 0f;
	public float _interval = 1f;
}

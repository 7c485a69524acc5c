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
}

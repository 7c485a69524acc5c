using UnityEngine;

/// <summary>
/// When an attack goes on to the next one.
/// </summary>
[System.Serializable]
public class AttackConditions
{
	public enum ATTACK_JUMP_CONDITIONS
	{
		TO_END,
	}

	public ATTACK_JUMP_CONDITIONS _attCon;
}

using UnityEngine;

/// <summary>
/// Something that deals a hit (a weapon or a bullet): who it belongs to, what kind of attacker it
/// is (bullets count less for rage) and the effects over time it carries. The hurt agent gets it
/// with every hit (EWHurtAgent.HandleHit).
/// </summary>
public interface AttackUnit
{
	EW_OBJECT_TYPE GetObjType();

	ActionController GetOwner();

	EW_OBJECT_TYPE GetAttackerType();

	Eot[] GetEots();
}

using UnityEngine;

/// <summary>
/// An attack that throws its target into the air: a hit target starts a levitate combo with
/// _hitConfig (see HurtAgentNormal).
/// </summary>
public class AttackLevitate : AttackNormal
{
	public LevitateHitConfig _hitConfig;
}

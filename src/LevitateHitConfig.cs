using UnityEngine;

/// <summary>
/// How a levitating (juggle) hit lifts its target; bullets and levitate attacks carry one.
/// </summary>
[System.Serializable]
public class LevitateHitConfig
{
	/// <summary>
	/// Change of the lift's fall-off for each further juggle hit.
	/// </summary>
	public float _hitUpAttenCorrect = 0f;
}

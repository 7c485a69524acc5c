using UnityEngine;

/// <summary>
/// AI of a melee or ranged fighter: searches a target, runs to it and attacks with its skill map.
/// </summary>
public class AINormalWarrior : AIAgent
{
}

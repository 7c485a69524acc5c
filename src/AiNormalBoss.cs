using UnityEngine;

/// <summary>
/// AI of a normal boss.
/// </summary>
public class AiNormalBoss : AINormalWarrior
{
}

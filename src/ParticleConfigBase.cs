using UnityEngine;

/// <summary>
/// Config of a particle effect.
/// </summary>
public class ParticleConfigBase : ScriptableObject
{
}

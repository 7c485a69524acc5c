using UnityEngine;

/// <summary>
/// Camera at a fixed translation from its target.
/// </summary>
public class EW2Camera : EWCamera
{
}

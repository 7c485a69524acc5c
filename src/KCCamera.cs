using UnityEngine;

/// <summary>
/// Camera that keeps hero and enemy in view.
/// </summary>
public class KCCamera : EWCamera
{
}

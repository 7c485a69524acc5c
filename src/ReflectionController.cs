using UnityEngine;

/// <summary>
/// Reflection of the camera.
/// </summary>
public class ReflectionController : MonoBehaviour
{
}

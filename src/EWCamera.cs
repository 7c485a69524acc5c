using UnityEngine;

/// <summary>
/// A camera setting that CameraController can push.
/// </summary>
public class EWCamera : MonoBehaviour
{
}

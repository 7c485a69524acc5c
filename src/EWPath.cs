using UnityEngine;

/// <summary>
/// A path of points.
/// </summary>
public class EWPath : MonoBehaviour
{
}

using UnityEngine;

/// <summary>
/// Spline through points.
/// </summary>
public class CubicRNSpline : MonoBehaviour
{
}

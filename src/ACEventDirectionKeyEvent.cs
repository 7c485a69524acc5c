using UnityEngine;

/// <summary>
/// The direction key moved; true when it was used.
/// </summary>
public delegate bool ACEventDirectionKeyEvent(Vector3 direction, bool isPress);

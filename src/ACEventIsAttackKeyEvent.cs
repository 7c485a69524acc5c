using UnityEngine;

/// <summary>
/// A skill key went down or up; true when it was used.
/// </summary>
public delegate bool ACEventIsAttackKeyEvent(EW_KEY_BIND ekb, bool isPress);

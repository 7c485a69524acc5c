// Stand-in for NGUI's UIWidgetContainer (small working replacement): common base of the UI
// scripts that hold or drive widgets (buttons, toggles, bars, grids, tables).
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}

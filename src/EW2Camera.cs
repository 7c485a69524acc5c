using System.Collections;
using UnityEngine;

/// <summary>
/// Camera at a fixed translation from target 0, looking at it (raised by focusHeight). The
/// translation is scaled by _camTranslationFactor, shared by all of them.
/// </summary>
public class EW2Camera : EWCamera
{
	public static float _camTranslationFactor = 1f;

	public Vector3 _translation = new Vector3(10, 10, -10);

	/// <summary>
	/// Without a target 0 the current position and focus are kept.
	/// </summary>
	public override void UpdatePositionAndFocus(float deltaTime, Vector3 curPos, Vector3 curFocus, Transform[] targets, out Vector3 pos, out Vector3 focus)
	{
		Transform target = targets != null && targets.Length > 0 ? targets[0] : null;
		if (target == null)
		{
			pos = curPos;
			focus = curFocus;
			return;
		}
		focus = target.position + Vector3.up * focusHeight;
		pos = target.position + _translation * _camTranslationFactor;
	}

	public override Hashtable Export()
	{
		var table = base.Export();
		table.Add("translation", Vector3ToArrayList(_translation));
		return table;
	}

	public override void Import(Hashtable table)
	{
		base.Import(table);
		if (table.ContainsKey("translation"))
			_translation = ArrayListToVector3(table["translation"]);
	}
}

using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A camera setting that CameraController can push. The base camera stays at its own transform and
/// looks at target 0 (raised by focusHeight), or along its forward without one. It blends in from
/// beginWeight to 1 over duration seconds.
/// </summary>
public class EWCamera : MonoBehaviour
{
	public float fieldOfView = 40;
	public float focusHeight = 0;
	public float duration = 1;
	public float beginWeight = 0;

	public virtual float FOV()
	{
		return fieldOfView;
	}

	/// <summary>
	/// Moves the weight toward 1 by deltaTime / duration. A duration of 0 or less gives 1 at once.
	/// </summary>
	public virtual float UpdateWeight(float weight, float deltaTime)
	{
		if (duration <= 0)
			return 1;
		return Mathf.Clamp01(weight + deltaTime / duration);
	}

	/// <summary>
	/// Gives the position and focus this camera wants, from the current ones and the targets.
	/// </summary>
	public virtual void UpdatePositionAndFocus(float deltaTime, Vector3 curPos, Vector3 curFocus, Transform[] targets, out Vector3 pos, out Vector3 focus)
	{
		pos = transform.position;
		Transform target = targets != null && targets.Length > 0 ? targets[0] : null;
		if (target != null)
			focus = target.position + Vector3.up * focusHeight;
		else
			focus = pos + transform.forward;
	}

	/// <summary>
	/// The table names the component type under "type", so Import can add the same kind back. The
	/// placement belongs to the object that carries the camera and is not in it.
	/// </summary>
	public virtual Hashtable Export()
	{
		var table = new Hashtable();
		table.Add("type", GetType().Name);
		table.Add("fov", fieldOfView);
		table.Add("focusHeight", focusHeight);
		table.Add("duration", duration);
		table.Add("beginWeight", beginWeight);
		return table;
	}

	/// <summary>
	/// Keys missing from the table keep their current values.
	/// </summary>
	public virtual void Import(Hashtable table)
	{
		fieldOfView = ReadFloat(table, "fov", fieldOfView);
		focusHeight = ReadFloat(table, "focusHeight", focusHeight);
		duration = ReadFloat(table, "duration", duration);
		beginWeight = ReadFloat(table, "beginWeight", beginWeight);
	}

	protected static float ReadFloat(Hashtable table, string key, float defaultValue)
	{
		if (table.ContainsKey(key))
			return Convert.ToSingle(table[key]);
		return defaultValue;
	}

	public static ArrayList Vector3ToArrayList(Vector3 v)
	{
		var list = new ArrayList();
		list.Add((double)v.x);
		list.Add((double)v.y);
		list.Add((double)v.z);
		return list;
	}

	public static ArrayList QuaternionToArrayList(Quaternion q)
	{
		var list = new ArrayList();
		list.Add((double)q.x);
		list.Add((double)q.y);
		list.Add((double)q.z);
		list.Add((double)q.w);
		return list;
	}

	/// <summary>
	/// Reads x, y and z from a list of numbers (as decoded from JSON).
	/// </summary>
	public static Vector3 ArrayListToVector3(object obj)
	{
		var list = (ArrayList)obj;
		return new Vector3(Convert.ToSingle(list[0]), Convert.ToSingle(list[1]), Convert.ToSingle(list[2]));
	}

	/// <summary>
	/// Reads x, y, z and w from a list of numbers (as decoded from JSON).
	/// </summary>
	public static Quaternion ArrayListToQuaternion(object obj)
	{
		var list = (ArrayList)obj;
		return new Quaternion(Convert.ToSingle(list[0]), Convert.ToSingle(list[1]), Convert.ToSingle(list[2]), Convert.ToSingle(list[3]));
	}
}

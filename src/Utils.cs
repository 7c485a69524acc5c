using UnityEngine;

/// <summary>
/// Static helpers for scene nodes: finding a named node under a root, making or instantiating an
/// object under a parent, copying an asset.
/// </summary>
public class Utils
{
	/// <summary>
	/// A copy of the object with all its fields (Unity's Instantiate).
	/// </summary>
	public static Object Clone(Object obj)
	{
		if (obj == null)
		{
			return null;
		}
		return Object.Instantiate(obj);
	}

	/// <summary>
	/// The first node named nodeName at or under root, searched depth first; null when there is none.
	/// </summary>
	public static Transform FindTransformByNodeName(Transform root, string nodeName)
	{
		if (root == null || string.IsNullOrEmpty(nodeName))
		{
			return null;
		}
		if (root.name == nodeName)
		{
			return root;
		}
		for (int i = 0; i < root.childCount; ++i)
		{
			Transform found = FindTransformByNodeName(root.GetChild(i), nodeName);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// The object of the node named nodeName at or under root; null when there is none.
	/// </summary>
	public static GameObject GetNode(string nodeName, GameObject root)
	{
		if (root == null)
		{
			return null;
		}
		Transform node = FindTransformByNodeName(root.transform, nodeName);
		return node != null ? node.gameObject : null;
	}

	/// <summary>
	/// A new empty object placed at the origin of parent (or of the scene when parent is null).
	/// </summary>
	public static Transform NewGameObjectWithParent(string name, Transform parent = null)
	{
		Transform t = new GameObject(name).transform;
		AttachTo(t, parent);
		return t;
	}

	/// <summary>
	/// A copy of prefab placed at the origin of parent, keeping the prefab's local scale.
	/// </summary>
	public static Transform InstantiateGameObjectWithParent(GameObject prefab, Transform parent)
	{
		if (prefab == null)
		{
			return null;
		}
		GameObject go = Object.Instantiate(prefab) as GameObject;
		Vector3 scale = prefab.transform.localScale;
		AttachTo(go.transform, parent);
		go.transform.localScale = scale;
		return go.transform;
	}

	static void AttachTo(Transform t, Transform parent)
	{
		t.parent = parent;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}
}

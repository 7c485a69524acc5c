// Stand-in for NGUI's UIRect (small working replacement): the base of widgets and panels, with
// an alpha and four side anchors that follow a target's edges.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>
	/// One side's anchor: a point between the target's two edges (relative 0..1) plus pixels.
	/// </summary>
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}

		public void Set(Transform target, float relative, float absolute)
		{
			this.target = target;
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	public GameObject cachedGameObject { get { return gameObject; } }

	public UIRoot root { get { return NGUITools.FindInParents<UIRoot>(gameObject); } }

	public bool isAnchored
	{
		get { return leftAnchor.target || rightAnchor.target || bottomAnchor.target || topAnchor.target; }
	}

	/// <summary>
	/// Corners of this rectangle in world space: bottom-left, top-left, top-right, bottom-right.
	/// </summary>
	public abstract Vector3[] worldCorners { get; }

	protected virtual void Update()
	{
		if (isAnchored) UpdateAnchors();
	}

	/// <summary>
	/// Moves the anchored sides onto their targets now.
	/// </summary>
	public void UpdateAnchors()
	{
		if (!isAnchored) return;
		Transform space = SpaceForAnchors();
		float? left = Side(leftAnchor, space, true);
		float? right = Side(rightAnchor, space, true);
		float? bottom = Side(bottomAnchor, space, false);
		float? top = Side(topAnchor, space, false);
		OnAnchor(left, right, bottom, top);
	}

	/// <summary>
	/// Space in which the anchored sides are given to OnAnchor.
	/// </summary>
	protected abstract Transform SpaceForAnchors();

	/// <summary>
	/// Applies the anchored sides (null: that side is free).
	/// </summary>
	protected abstract void OnAnchor(float? left, float? right, float? bottom, float? top);

	static float? Side(AnchorPoint ap, Transform space, bool horizontal)
	{
		if (!ap.target) return null;
		float lo, hi;
		UIRect rect = ap.target.GetComponent<UIRect>();
		if (rect != null)
		{
			Vector3[] wc = rect.worldCorners;
			lo = float.MaxValue;
			hi = float.MinValue;
			foreach (Vector3 w in wc)
			{
				Vector3 p = space != null ? space.InverseTransformPoint(w) : w;
				float v = horizontal ? p.x : p.y;
				lo = Mathf.Min(lo, v);
				hi = Mathf.Max(hi, v);
			}
		}
		else
		{
			Vector3 p = space != null ? space.InverseTransformPoint(ap.target.position) : ap.target.position;
			lo = hi = horizontal ? p.x : p.y;
		}
		return Mathf.LerpUnclamped(lo, hi, ap.relative) + ap.absolute;
	}
}

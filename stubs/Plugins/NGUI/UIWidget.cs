// Stand-in for NGUI's UIWidget (small working replacement): a rectangle with a size, a pivot, a
// color and alpha and a depth. It draws nothing.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public delegate void OnDimensionsChanged();

	public OnDimensionsChanged onChange;
	public bool autoResizeBoxCollider = false;

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public virtual int width
	{
		get { return mWidth; }
		set { SetDimensions(value, mHeight); }
	}

	public virtual int height
	{
		get { return mHeight; }
		set { SetDimensions(mWidth, value); }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			// The widget keeps its place on screen: the transform moves with the pivot.
			Vector3[] before = localCorners;
			mPivot = value;
			Vector3[] after = localCorners;
			Transform t = transform;
			Vector3 pos = t.localPosition;
			Vector3 scale = t.localScale;
			pos.x += (before[0].x - after[0].x) * scale.x;
			pos.y += (before[0].y - after[0].y) * scale.y;
			t.localPosition = pos;
		}
	}

	/// <summary>
	/// The pivot as a fraction of the size: x 0 left, 1 right; y 0 bottom, 1 top.
	/// </summary>
	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

	public virtual Texture mainTexture { get { return null; } set { } }
	public virtual Material material { get; set; }
	public virtual Shader shader { get; set; }

	public void SetDimensions(int w, int h)
	{
		w = Mathf.Max(w, 2);
		h = Mathf.Max(h, 2);
		if (w == mWidth && h == mHeight) return;
		mWidth = w;
		mHeight = h;
		if (autoResizeBoxCollider) ResizeCollider();
		if (onChange != null) onChange();
	}

	/// <summary>
	/// Corners in the widget's own space: bottom-left, top-left, top-right, bottom-right.
	/// </summary>
	public Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth;
			float y0 = -po.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			Transform t = transform;
			for (int i = 0; i < 4; ++i) c[i] = t.TransformPoint(c[i]);
			return c;
		}
	}

	public Vector3 localCenter
	{
		get
		{
			Vector3[] c = localCorners;
			return Vector3.Lerp(c[0], c[2], 0.5f);
		}
	}

	public Vector3 worldCenter { get { return transform.TransformPoint(localCenter); } }

	/// <summary>
	/// Fits the box collider on this object to the widget's rectangle.
	/// </summary>
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		box.center = localCenter;
		box.size = new Vector3(mWidth, mHeight, box.size.z);
	}

	/// <summary>
	/// Marks the widget for redrawing; nothing is drawn here, so nothing to do.
	/// </summary>
	public void SetDirty()
	{
	}

	/// <summary>
	/// Puts the widget on whole pixels.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
		Transform t = transform;
		Vector3 pos = t.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		pos.z = Mathf.Round(pos.z);
		t.localPosition = pos;
	}

	protected override Transform SpaceForAnchors()
	{
		return transform.parent;
	}

	protected override void OnAnchor(float? left, float? right, float? bottom, float? top)
	{
		Transform t = transform;
		Vector3 pos = t.localPosition;
		Vector2 po = pivotOffset;
		int w = mWidth;
		int h = mHeight;
		if (left.HasValue && right.HasValue)
		{
			w = Mathf.RoundToInt(right.Value - left.Value);
			pos.x = left.Value + po.x * w;
		}
		else if (left.HasValue) pos.x = left.Value + po.x * w;
		else if (right.HasValue) pos.x = right.Value - (1f - po.x) * w;

		if (bottom.HasValue && top.HasValue)
		{
			h = Mathf.RoundToInt(top.Value - bottom.Value);
			pos.y = bottom.Value + po.y * h;
		}
		else if (bottom.HasValue) pos.y = bottom.Value + po.y * h;
		else if (top.HasValue) pos.y = top.Value - (1f - po.y) * h;

		t.localPosition = pos;
		SetDimensions(w, h);
	}
}

// Stand-in for NGUI's UIPanel (small working replacement): a container of widgets with an alpha,
// a depth and a clip region that scroll views move through clipOffset. It draws nothing.
using UnityEngine;

public class UIPanel : UIRect
{
	public enum Clipping
	{
		None,
		SoftClip,
	}

	public delegate void OnClippingMoved(UIPanel panel);

	public OnClippingMoved onClipMove;

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] Clipping mClipping = Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	/// <summary>
	/// Alpha times the alpha of the panels above this one.
	/// </summary>
	public float finalAlpha
	{
		get
		{
			Transform p = transform.parent;
			UIPanel parentPanel = p != null ? NGUITools.FindInParents<UIPanel>(p.gameObject) : null;
			return parentPanel != null ? mAlpha * parentPanel.finalAlpha : mAlpha;
		}
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	/// <summary>
	/// Clip region before the offset: center x, y and size z, w, in the panel's space.
	/// </summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	/// <summary>
	/// How far the clip region has been moved; scroll views move the panel one way and this the other.
	/// </summary>
	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set
		{
			if (Mathf.Abs(mClipOffset.x - value.x) > 0.001f || Mathf.Abs(mClipOffset.y - value.y) > 0.001f)
			{
				mClipOffset = value;
				if (onClipMove != null) onClipMove(this);
			}
		}
	}

	/// <summary>
	/// The region seen: the clip region moved by the offset, or the whole screen in UI units when
	/// the panel does not clip.
	/// </summary>
	public Vector4 finalClipRegion
	{
		get
		{
			if (mClipping != Clipping.None)
				return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
			Vector2 size = ScreenSizeInUnits();
			return new Vector4(mClipOffset.x, mClipOffset.y, size.x, size.y);
		}
	}

	public float width { get { return GetViewSize().x; } }
	public float height { get { return GetViewSize().y; } }

	/// <summary>
	/// Size of the visible area, less the soft edges when clipping.
	/// </summary>
	public Vector2 GetViewSize()
	{
		if (mClipping != Clipping.None)
			return new Vector2(mClipRange.z - mClipSoftness.x * 2f, mClipRange.w - mClipSoftness.y * 2f);
		return ScreenSizeInUnits();
	}

	Vector2 ScreenSizeInUnits()
	{
		UIRoot rt = root;
		float adj = rt != null ? rt.pixelSizeAdjustment : 1f;
		return NGUITools.screenSize * adj;
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector4 cr = finalClipRegion;
			float hx = cr.z * 0.5f, hy = cr.w * 0.5f;
			Transform t = transform;
			return new Vector3[]
			{
				t.TransformPoint(new Vector3(cr.x - hx, cr.y - hy, 0f)),
				t.TransformPoint(new Vector3(cr.x - hx, cr.y + hy, 0f)),
				t.TransformPoint(new Vector3(cr.x + hx, cr.y + hy, 0f)),
				t.TransformPoint(new Vector3(cr.x + hx, cr.y - hy, 0f)),
			};
		}
	}

	/// <summary>
	/// Offset that brings content spanning min..max (panel space) inside the visible area: content
	/// smaller than the area is moved fully inside, larger content so that it leaves no gap.
	/// </summary>
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 cr = finalClipRegion;
		Vector2 size = GetViewSize();
		Vector2 areaMin = new Vector2(cr.x - size.x * 0.5f, cr.y - size.y * 0.5f);
		Vector2 areaMax = new Vector2(cr.x + size.x * 0.5f, cr.y + size.y * 0.5f);
		return new Vector3(
			ConstrainAxis(min.x, max.x, areaMin.x, areaMax.x, true),
			ConstrainAxis(min.y, max.y, areaMin.y, areaMax.y, false), 0f);
	}

	static float ConstrainAxis(float min, float max, float areaMin, float areaMax, bool startAtLow)
	{
		if (max - min <= areaMax - areaMin)
		{
			if (min < areaMin) return areaMin - min;
			if (max > areaMax) return areaMax - max;
			return 0f;
		}
		// Larger than the area: horizontal content keeps its left edge, vertical its top edge.
		if (startAtLow)
		{
			if (min > areaMin) return areaMin - min;
			if (max < areaMax) return areaMax - max;
		}
		else
		{
			if (max < areaMax) return areaMax - max;
			if (min > areaMin) return areaMin - min;
		}
		return 0f;
	}

	/// <summary>
	/// Marks the panel for a rebuild of its draw calls; nothing is drawn here, so nothing to do.
	/// </summary>
	public void SetDirty()
	{
	}

	protected override Transform SpaceForAnchors()
	{
		return transform;
	}

	protected override void OnAnchor(float? left, float? right, float? bottom, float? top)
	{
		Vector4 cr = finalClipRegion;
		float l = left ?? cr.x - cr.z * 0.5f;
		float r = right ?? cr.x + cr.z * 0.5f;
		float b = bottom ?? cr.y - cr.w * 0.5f;
		float tp = top ?? cr.y + cr.w * 0.5f;
		mClipRange = new Vector4((l + r) * 0.5f - mClipOffset.x, (b + tp) * 0.5f - mClipOffset.y, r - l, tp - b);
	}
}

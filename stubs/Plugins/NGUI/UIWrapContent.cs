// Stand-in for NGUI's UIWrapContent (small working replacement): reuses a few children as rows of
// a long scrolled list. Children sit itemSize apart; one that scrolls out past an end moves to the
// other end, and onInitializeItem hears its new real index (x / itemSize across, -y / itemSize
// down is negated: rows going down have indices 0, -1, -2, ...).
using System.Collections.Generic;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	/// <summary>
	/// Range of real indices that may be shown; equal values mean no limit.
	/// </summary>
	public int minIndex = 0;
	public int maxIndex = 0;
	public OnInitializeItem onInitializeItem;

	UIScrollView mScroll;
	UIPanel mPanel;
	bool mHorizontal = false;
	readonly List<Transform> mChildren = new List<Transform>();
	readonly Dictionary<Transform, int> mShown = new Dictionary<Transform, int>();

	void Start()
	{
		SortBasedOnScrollMovement();
	}

	bool CacheScrollView()
	{
		if (mScroll == null) mScroll = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (mScroll == null) return false;
		mPanel = mScroll.panel;
		if (mPanel == null) return false;
		mPanel.onClipMove = OnMove;
		mHorizontal = mScroll.movement == UIScrollView.Movement.Horizontal;
		return true;
	}

	void OnMove(UIPanel panel)
	{
		WrapContent();
	}

	/// <summary>
	/// Takes the children in their order along the scroll axis, lines them up from the start and
	/// fills them in.
	/// </summary>
	public void SortBasedOnScrollMovement()
	{
		if (!CacheScrollView()) return;
		mChildren.Clear();
		Transform trans = transform;
		for (int i = 0; i < trans.childCount; ++i) mChildren.Add(trans.GetChild(i));
		List<Transform> order = new List<Transform>(mChildren);
		if (mHorizontal) mChildren.Sort((a, b) => Compare(a.localPosition.x.CompareTo(b.localPosition.x), a, b, order));
		else mChildren.Sort((a, b) => Compare(b.localPosition.y.CompareTo(a.localPosition.y), a, b, order));
		ResetChildPositions();
	}

	static int Compare(int c, Transform a, Transform b, List<Transform> order)
	{
		return c != 0 ? c : order.IndexOf(a).CompareTo(order.IndexOf(b));
	}

	void ResetChildPositions()
	{
		mShown.Clear();
		for (int i = 0; i < mChildren.Count; ++i)
		{
			Transform t = mChildren[i];
			t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
		}
		WrapContent();
	}

	/// <summary>
	/// Moves the children that left the visible span to the other end and fills in the ones whose
	/// real index changed.
	/// </summary>
	public void WrapContent()
	{
		if (mPanel == null && !CacheScrollView()) return;
		int count = mChildren.Count;
		if (count == 0) return;
		float extents = itemSize * count * 0.5f;
		Vector3[] corners = mPanel.worldCorners;
		Transform trans = transform;
		Vector3 center = Vector3.Lerp(trans.InverseTransformPoint(corners[0]), trans.InverseTransformPoint(corners[2]), 0.5f);
		bool limited = minIndex != maxIndex;

		for (int i = 0; i < count; ++i)
		{
			Transform t = mChildren[i];
			Vector3 pos = t.localPosition;
			float distance = mHorizontal ? pos.x - center.x : pos.y - center.y;
			float shift = 0f;
			if (distance < -extents) shift = extents * 2f;
			else if (distance > extents) shift = -extents * 2f;
			if (shift != 0f)
			{
				Vector3 moved = pos;
				if (mHorizontal) moved.x += shift;
				else moved.y += shift;
				int movedIndex = RealIndex(moved);
				if (!limited || (movedIndex >= minIndex && movedIndex <= maxIndex))
				{
					t.localPosition = moved;
					pos = moved;
				}
			}
			int real = RealIndex(pos);
			int shown;
			if (!mShown.TryGetValue(t, out shown) || shown != real)
			{
				mShown[t] = real;
				if (onInitializeItem != null) onInitializeItem(t.gameObject, i, real);
			}
		}
	}

	int RealIndex(Vector3 pos)
	{
		return mHorizontal ? Mathf.RoundToInt(pos.x / itemSize) : Mathf.RoundToInt(pos.y / itemSize);
	}
}

// Stand-in for NGUI's UIGrid (small working replacement): lays its children out in cells of
// cellWidth x cellHeight, maxPerLine to a row (Horizontal) or column (Vertical).
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
		Custom,
	}

	public delegate void OnReposition();

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	/// <summary>
	/// Cells to a line, 0 for one line.
	/// </summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool keepWithinPanel = false;
	public OnReposition onReposition;
	public System.Comparison<Transform> onCustomSort;

	/// <summary>
	/// Set to lay the children out in the next Update.
	/// </summary>
	public bool repositionNow = false;

	protected virtual void Start()
	{
		Reposition();
	}

	protected virtual void Update()
	{
		if (repositionNow) Reposition();
	}

	/// <summary>
	/// The children in layout order (active ones only when hideInactive).
	/// </summary>
	public BetterList<Transform> GetChildList()
	{
		BetterList<Transform> result = new BetterList<Transform>();
		foreach (Transform t in ChildList(transform, hideInactive, sorting, onCustomSort)) result.Add(t);
		return result;
	}

	/// <summary>
	/// The children of parent in layout order (active ones only when hideInactive); UITable's too.
	/// </summary>
	internal static List<Transform> ChildList(Transform parent, bool hideInactive, Sorting sorting, System.Comparison<Transform> onCustomSort)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform t = parent.GetChild(i);
			if (!hideInactive || (t != null && t.gameObject.activeSelf)) list.Add(t);
		}
		// A stable sort keeps the hierarchy order among equals.
		System.Comparison<Transform> cmp = null;
		switch (sorting)
		{
			case Sorting.Alphabetic: cmp = (a, b) => string.CompareOrdinal(a.name, b.name); break;
			case Sorting.Horizontal: cmp = (a, b) => a.localPosition.x.CompareTo(b.localPosition.x); break;
			case Sorting.Vertical: cmp = (a, b) => b.localPosition.y.CompareTo(a.localPosition.y); break;
			case Sorting.Custom: cmp = onCustomSort; break;
		}
		if (cmp == null) return list;
		List<KeyValuePair<int, Transform>> keyed = new List<KeyValuePair<int, Transform>>();
		for (int i = 0; i < list.Count; ++i) keyed.Add(new KeyValuePair<int, Transform>(i, list[i]));
		keyed.Sort((a, b) =>
		{
			int c = cmp(a.Value, b.Value);
			return c != 0 ? c : a.Key.CompareTo(b.Key);
		});
		for (int i = 0; i < list.Count; ++i) list[i] = keyed[i].Value;
		return list;
	}

	public Transform GetChild(int index)
	{
		BetterList<Transform> list = GetChildList();
		return (index >= 0 && index < list.size) ? list[index] : null;
	}

	public int GetIndex(Transform trans)
	{
		return GetChildList().IndexOf(trans);
	}

	/// <summary>
	/// Places the children in their cells now.
	/// </summary>
	public virtual void Reposition()
	{
		repositionNow = false;
		BetterList<Transform> list = GetChildList();
		int x = 0, y = 0, maxX = 0, maxY = 0;
		for (int i = 0; i < list.size; ++i)
		{
			Transform t = list[i];
			Vector3 pos = t.localPosition;
			float depth = pos.z;
			pos = (arrangement == Arrangement.Horizontal)
				? new Vector3(cellWidth * x, -cellHeight * y, depth)
				: new Vector3(cellWidth * y, -cellHeight * x, depth);
			t.localPosition = pos;
			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}

		if (pivot != UIWidget.Pivot.TopLeft)
		{
			Vector2 po = NGUIMath.GetPivotOffset(pivot);
			float spanX, spanY;
			if (arrangement == Arrangement.Horizontal)
			{
				spanX = maxX * cellWidth;
				spanY = maxY * cellHeight;
			}
			else
			{
				spanX = maxY * cellWidth;
				spanY = maxX * cellHeight;
			}
			float fx = Mathf.Lerp(0f, spanX, po.x);
			float fy = Mathf.Lerp(-spanY, 0f, po.y);
			for (int i = 0; i < list.size; ++i)
			{
				Transform t = list[i];
				Vector3 pos = t.localPosition;
				pos.x -= fx;
				pos.y -= fy;
				t.localPosition = pos;
			}
		}

		if (keepWithinPanel)
		{
			UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
			if (sv != null) sv.RestrictWithinBounds(true);
		}
		if (onReposition != null) onReposition();
	}
}

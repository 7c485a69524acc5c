// Stand-in for NGUI's UITable (small working replacement): lays its children out in rows of
// `columns` (0: one row); each column is as wide and each row as tall as its largest child's
// widgets, plus padding on every side.
using System.Collections.Generic;
using UnityEngine;

public class UITable : UIWidgetContainer
{
	public enum Direction
	{
		Down,
		Up,
	}

	public delegate void OnReposition();

	public int columns = 0;
	public Direction direction = Direction.Down;
	public UIGrid.Sorting sorting = UIGrid.Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public bool hideInactive = true;
	public bool keepWithinPanel = false;
	public Vector2 padding = Vector2.zero;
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
	public List<Transform> GetChildList()
	{
		return UIGrid.ChildList(transform, hideInactive, sorting, onCustomSort);
	}

	/// <summary>
	/// Places the children now.
	/// </summary>
	public virtual void Reposition()
	{
		repositionNow = false;
		List<Transform> list = GetChildList();
		int count = list.Count;
		if (count == 0)
		{
			if (onReposition != null) onReposition();
			return;
		}
		int cols = columns > 0 ? columns : count;
		int rows = (count + cols - 1) / cols;
		Vector3[] mins = new Vector3[count];
		Vector3[] maxs = new Vector3[count];
		float[] colW = new float[cols];
		float[] rowH = new float[rows];
		for (int i = 0; i < count; ++i)
		{
			// Each child's widgets, measured in the child's space and scaled as the table sees them.
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(list[i], list[i]);
			Vector3 scale = list[i].localScale;
			mins[i] = Vector3.Scale(b.min, scale);
			maxs[i] = Vector3.Scale(b.max, scale);
			colW[i % cols] = Mathf.Max(colW[i % cols], maxs[i].x - mins[i].x + padding.x * 2f);
			rowH[i / cols] = Mathf.Max(rowH[i / cols], maxs[i].y - mins[i].y + padding.y * 2f);
		}

		float totalW = 0f, totalH = 0f;
		foreach (float w in colW) totalW += w;
		foreach (float h in rowH) totalH += h;
		Vector2 po = NGUIMath.GetPivotOffset(pivot);
		float fx = Mathf.Lerp(0f, totalW, po.x);
		float fy = direction == Direction.Down ? Mathf.Lerp(-totalH, 0f, po.y) : Mathf.Lerp(0f, totalH, po.y);

		float yOff = 0f;
		for (int r = 0; r < rows; ++r)
		{
			float xOff = 0f;
			for (int c = 0; c < cols; ++c)
			{
				int i = r * cols + c;
				if (i >= count) break;
				Transform t = list[i];
				Vector3 pos = t.localPosition;
				pos.x = xOff + padding.x - mins[i].x - fx;
				if (direction == Direction.Down) pos.y = -(yOff + padding.y) - maxs[i].y - fy;
				else pos.y = yOff + padding.y - mins[i].y - fy;
				t.localPosition = pos;
				xOff += colW[c];
			}
			yOff += rowH[r];
		}

		if (keepWithinPanel)
		{
			UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
			if (sv != null) sv.RestrictWithinBounds(true);
		}
		if (onReposition != null) onReposition();
	}
}

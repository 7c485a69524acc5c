// Stand-in for NGUI's UIScrollView (small working replacement): scrolls its panel's content by
// moving the panel and its clip offset in opposite ways, keeps the content within the view, and
// follows drags reported by UIDragScrollView.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
	}

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public bool restrictWithinPanel = true;
	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;

	UIPanel mPanel;
	bool mPressed = false;
	bool mDragStarted = false;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	/// <summary>
	/// Bounds of the content's widgets in the scroll view's space.
	/// </summary>
	public Bounds bounds
	{
		get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
	}

	bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }
	bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

	/// <summary>
	/// Moves the content by relative: the panel moves and its clip offset moves back.
	/// </summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null)
		{
			Vector2 co = p.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			p.clipOffset = co;
		}
	}

	/// <summary>
	/// Shows the start of the content: its left edge (horizontal) and top edge (vertical) on the
	/// view's.
	/// </summary>
	public void ResetPosition()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
		SetDragAmount(0f, 0f);
	}

	/// <summary>
	/// Puts the view at x (0 left .. 1 right) and y (0 top .. 1 bottom) of the content's span.
	/// </summary>
	public void SetDragAmount(float x, float y)
	{
		UIPanel p = panel;
		if (p == null) return;
		Bounds b = bounds;
		Vector4 cr = p.finalClipRegion;
		Vector2 view = p.GetViewSize();
		float hx = view.x * 0.5f, hy = view.y * 0.5f;
		float left = b.min.x + hx, right = b.max.x - hx;
		float top = b.max.y - hy, bottom = b.min.y + hy;
		if (right < left) right = left;
		if (bottom > top) bottom = top;
		Vector3 delta = Vector3.zero;
		if (canMoveHorizontally) delta.x = Mathf.Lerp(left, right, x) - cr.x;
		if (canMoveVertically) delta.y = Mathf.Lerp(top, bottom, y) - cr.y;
		// The view moves by delta over the content, so the content moves by -delta.
		MoveRelative(-delta);
	}

	/// <summary>
	/// Brings the content back inside the view when restrictWithinPanel is set.
	/// </summary>
	public void UpdatePosition()
	{
		if (restrictWithinPanel) RestrictWithinBounds(true);
	}

	public bool RestrictWithinBounds(bool instant)
	{
		return RestrictWithinBounds(instant, true, true);
	}

	/// <summary>
	/// Moves the content inside the view along the allowed axes, at once or by a spring.
	/// Returns whether it had to move.
	/// </summary>
	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		UIPanel p = panel;
		if (p == null) return false;
		Bounds b = bounds;
		Vector3 constraint = p.CalculateConstrainOffset(b.min, b.max);
		if (!horizontal || !canMoveHorizontally) constraint.x = 0f;
		if (!vertical || !canMoveVertically) constraint.y = 0f;
		constraint.z = 0f;
		if (constraint.sqrMagnitude <= 0.01f) return false;
		if (instant) MoveRelative(constraint);
		else SpringPanel.Begin(p.gameObject, transform.localPosition + constraint, 13f);
		return true;
	}

	/// <summary>
	/// A press on the content began (true) or ended (false).
	/// </summary>
	public void Press(bool pressed)
	{
		if (pressed)
		{
			mPressed = true;
			mDragStarted = false;
			SpringPanel sp = GetComponent<SpringPanel>();
			if (sp != null) sp.enabled = false;
			return;
		}
		bool dragged = mDragStarted;
		mPressed = false;
		mDragStarted = false;
		if (dragged)
		{
			if (restrictWithinPanel) RestrictWithinBounds(false);
			if (onDragFinished != null) onDragFinished();
		}
	}

	/// <summary>
	/// The pressed touch moved: the content follows it along the allowed axes.
	/// </summary>
	public void Drag()
	{
		if (!mPressed || UICamera.currentTouch == null) return;
		if (!mDragStarted)
		{
			mDragStarted = true;
			if (onDragStarted != null) onDragStarted();
		}
		UIRoot rt = NGUITools.FindInParents<UIRoot>(gameObject);
		float adj = rt != null ? rt.pixelSizeAdjustment : 1f;
		Vector2 d = UICamera.currentTouch.delta * adj;
		Vector3 offset = new Vector3(canMoveHorizontally ? d.x : 0f, canMoveVertically ? d.y : 0f, 0f);
		MoveRelative(offset);
	}
}

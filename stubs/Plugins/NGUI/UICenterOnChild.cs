// Stand-in for NGUI's UICenterOnChild (small working replacement): springs the scroll view so that
// one child of this object sits at the center of the panel, the nearest one after a drag.
using UnityEngine;

/// <summary>
/// Springs the enclosing scroll view's panel so that the nearest active child, or a given
/// transform, sits at the panel's center. Recenter runs on enable and after each drag, then calls
/// onCenter at once and onFinished when the spring settles.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;
	public OnCenterCallback onCenter;

	GameObject mCenteredObject;
	UIScrollView mScrollView;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void OnEnable()
	{
		FindScrollView();
		if (mScrollView != null)
		{
			mScrollView.onDragFinished -= OnDragFinished;
			mScrollView.onDragFinished += OnDragFinished;
		}
		Recenter();
	}

	void OnDisable()
	{
		if (mScrollView != null) mScrollView.onDragFinished -= OnDragFinished;
	}

	void FindScrollView()
	{
		if (mScrollView == null) mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	void OnDragFinished()
	{
		if (enabled) Recenter();
	}

	/// <summary>
	/// Centers on the active child nearest to the panel's center.
	/// </summary>
	public void Recenter()
	{
		FindScrollView();
		if (mScrollView == null || mScrollView.panel == null) return;
		Vector3 center = PanelCenter();
		Transform trans = transform;
		Transform closest = null;
		float min = float.MaxValue;
		for (int i = 0, imax = trans.childCount; i < imax; ++i)
		{
			Transform t = trans.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			float sqr = (t.position - center).sqrMagnitude;
			if (sqr < min)
			{
				min = sqr;
				closest = t;
			}
		}
		CenterOn(closest, center);
	}

	public void CenterOn(Transform target)
	{
		FindScrollView();
		if (mScrollView == null || mScrollView.panel == null) return;
		CenterOn(target, PanelCenter());
	}

	Vector3 PanelCenter()
	{
		Vector3[] c = mScrollView.panel.worldCorners;
		return (c[0] + c[2]) * 0.5f;
	}

	void CenterOn(Transform target, Vector3 panelCenter)
	{
		if (target == null) return;
		UIPanel panel = mScrollView.panel;
		Transform pt = panel.transform;
		Vector3 localOffset = pt.InverseTransformPoint(target.position) - pt.InverseTransformPoint(panelCenter);
		if (mScrollView.movement == UIScrollView.Movement.Horizontal) localOffset.y = 0f;
		else if (mScrollView.movement == UIScrollView.Movement.Vertical) localOffset.x = 0f;
		localOffset.z = 0f;
		SpringPanel.Begin(panel.gameObject, pt.localPosition - localOffset, springStrength).onFinished = onFinished;
		mCenteredObject = target.gameObject;
		if (onCenter != null) onCenter(mCenteredObject);
	}
}

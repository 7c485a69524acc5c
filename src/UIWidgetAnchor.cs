/*
 * Recenters a group of child widgets inside this object's widget. It takes the bounding box of all
 * other UIWidgets found under it, treating each one's local position as its center. It then shifts
 * them so the box center lines up with this widget's center on the enabled axes. This runs once in
 * Start and again every frame while _isUpdate is set.
 */
using UnityEngine;
using System;

//here we assume the target widget is group root, its pivot is center
public class UIWidgetAnchor : MonoBehaviour 
{
    public bool _isUpdate = false;

    public bool _isAdjustX = false;
    public bool _isAdjustY = false;

    private UIWidget _targetWidget;

    private UIWidget[] _allChildrenWidget;

	// Use this for initialization
	void Start () 
    {
        _targetWidget = GetComponent<UIWidget>();
        _allChildrenWidget = GetComponentsInChildren<UIWidget>();

        AdjustChildrenPosition();
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (_isUpdate)
        {
            AdjustChildrenPosition();
        }
	}

    private Vector2 CalCenterOffside()
    {
        // The extents start at extreme values so the first child sets every edge. The result is
        // this widget's center in local space minus the center of the box.
        Vector4 childExtent = new Vector4(float.MaxValue, float.MaxValue, float.MinValue, float.MinValue);

        foreach (UIWidget child in _allChildrenWidget)
        {
            if (child == _targetWidget)
            {
                continue;
            }

            childExtent.x = Math.Min(child.transform.localPosition.x - child.width / 2f, childExtent.x);
            childExtent.y = Math.Min(child.transform.localPosition.y - child.height / 2f, childExtent.y);
            childExtent.z = Math.Max(child.transform.localPosition.x + child.width / 2f, childExtent.z);
            childExtent.w = Math.Max(child.transform.localPosition.y + child.height / 2f, childExtent.w);
        }

        Vector2 finalCenter = new Vector2(childExtent.x + (childExtent.z - childExtent.x) / 2, childExtent.y + (childExtent.w - childExtent.y) / 2);

        Vector3 targetCenter = transform.InverseTransformPoint(_targetWidget.worldCenter);

        return new Vector2(targetCenter.x - finalCenter.x, targetCenter.y - finalCenter.y);
    }

    private void AdjustChildrenPosition()
    {
        Vector2 offset = CalCenterOffside();

        foreach (UIWidget child in _allChildrenWidget)
        {
            if (child == _targetWidget)
            {
                continue;
            }

            // Every child moves by the same offset on an enabled axis, so spacing between children
            // is kept; z is reset to 0.
            child.transform.localPosition = new Vector3(child.transform.localPosition.x + (_isAdjustX ? offset.x : 0), child.transform.localPosition.y + (_isAdjustY ? offset.y : 0), 0);
        }
    }
}

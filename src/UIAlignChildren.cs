/*
 * Lays out the listed child widgets in one horizontal row, centered or pinned to the parent's left
 * or right edge, moving only their local x. OnEnable hooks each child's onChange to re-run the
 * layout, and OnDisable clears those hooks. The layout also runs from two editor context-menu
 * entries, and because of ExecuteInEditMode it runs in the editor as well.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UIAlignChildren : MonoBehaviour {
    public UIWidget[]    childWidgets;
    public UIWidget      parent;

    public enum AlignType {
        center, left, right
    }
    public AlignType alignType;

    public float gap        = 3;
    public float edgeWidth  = 10;        // to left/to right

    /// <summary>
    /// Assigns rather than adds to onChange, so it replaces whatever handler a child already had.
    /// </summary>
    void OnEnable() {
        if (childWidgets != null) {
            foreach (UIWidget w in childWidgets) {
                if (w == null) continue;
                w.onChange = ChildWidgetDimensionChanged;
            }
        }
        
        UpdateLayout();
    }
    void OnDisable() {
        if (childWidgets == null) return;
        foreach (UIWidget w in childWidgets) {
            if (w == null) continue;
            w.onChange = null;
        }
    }

    void ChildWidgetDimensionChanged() {
        UpdateLayout();        
    }

    [ContextMenu("Cache Child Widgets")]
    void CacheChildWidgets() {
        Transform t = transform;
        List<UIWidget> widgets = new List<UIWidget>();
        foreach (Transform c in t) {
            UIWidget widget = c.GetComponent<UIWidget>();
            if (widget != null) widgets.Add(widget);
        }
        childWidgets = widgets.ToArray();
    }

    [ContextMenu("Execute")]
    void ForceUpdate() {
        UpdateLayout();
    }

    void UpdateLayout() {
        if (childWidgets == null) return;

        switch (alignType) {
            case AlignType.center: {
                float totalWidth = 0;
                foreach (UIWidget w in childWidgets) {
                    if (w == null) continue;
                    totalWidth += GetWidth(w);
                }
                totalWidth += gap * (childWidgets.Length - 1);

                // Example: widths 40 and 60 with gap 3 give total 103, so x starts at -51.5,
                // centers land at -31.5 and 21.5, and the row ends at 51.5.
                float x = -totalWidth * 0.5f;
                foreach (UIWidget w in childWidgets) {
                    if (w == null) continue;
                    float frameWidth = GetWidth(w);

                    x += frameWidth * 0.5f; // the frame half width

                    // Pivot is set to Center to match the center-based x computed here; y is kept
                    // and z is zeroed.
                    w.pivot = UIWidget.Pivot.Center;
                    Transform t = w.transform;
                    t.localPosition = new Vector3(x, t.localPosition.y, 0);

                    x += frameWidth * 0.5f + gap;
                }
            }
            break;
            case AlignType.left: {
                // The parent width is used here but not in the center case. Example: parent 200
                // and edge 10 start the row at -90.
                float x = -parent.width * 0.5f + edgeWidth;

                foreach (UIWidget w in childWidgets) {
                    if (w == null) continue;
                    float frameWidth = GetWidth(w);

                    x += frameWidth * 0.5f; // the frame half width

                    w.pivot = UIWidget.Pivot.Center;
                    Transform t = w.transform;
                    t.localPosition = new Vector3(x, t.localPosition.y, 0);

                    x += frameWidth * 0.5f + gap;
                }
            }
            break;
            case AlignType.right: {
                float totalWidth = 0;
                foreach (UIWidget w in childWidgets) {
                    if (w == null) continue;
                    totalWidth += GetWidth(w);
                }
                totalWidth += gap * (childWidgets.Length - 1);

                // Starting at the parent's right edge minus the row width makes the last widget
                // end edgeWidth short of it. Example: parent 200, total 103, edge 10 gives a start
                // of -13 and an end of 90.
                float x = parent.width * 0.5f - totalWidth - edgeWidth;
                foreach (UIWidget w in childWidgets) {
                    if (w == null) continue;
                    float frameWidth = GetWidth(w);

                    x += frameWidth * 0.5f; // the frame half width

                    w.pivot = UIWidget.Pivot.Center;
                    Transform t = w.transform;
                    t.localPosition = new Vector3(x, t.localPosition.y, 0);

                    x += frameWidth * 0.5f + gap;
                }
            }
            break;
        }
    }

    float GetWidth(UIWidget w) {
        // Labels use the printed text size rather than the widget's set width.
        if (w is UILabel) {
            return (w as UILabel).printedSize.x;
        } else if (w is UITexture ||
                   w is UISprite) {
            return w.width;
        } else {
            // Other widget types count as zero width but are still positioned.
            Debug.LogWarning("Unregistered UIWidget type: " + w, w);
            return 0;
        }
    }
}

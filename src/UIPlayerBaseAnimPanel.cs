using UnityEngine;

/// <summary>
/// Base of the side panels of UIPlayerDetail. Each slides its "Container" child between shownPos
/// and hiddenPos, which the subclass sets (usually in Start, from the view width). Panel depths
/// follow the state: a subclass places its panels from shownPanelMinDepth upward when shown and
/// from hiddenPanelMaxDepth downward when hidden, so a hidden panel lies under the panel that
/// holds it and a shown one over it. isShown changes when a slide ends; isAnimating is true while
/// one plays.
/// </summary>
public abstract class UIPlayerBaseAnimPanel : MonoBehaviour {
    public bool isShown { get; protected set; }
    public bool isAnimating { get; protected set; }

    protected UIPanel panel;
    protected UIWidget container;
    protected Vector3 shownPos;
    protected Vector3 hiddenPos;

    protected int shownPanelMinDepth;
    protected int hiddenPanelMaxDepth;

    /// <summary>
    /// Incremented by every Show and Hide, so a slide that was overtaken does not report its end.
    /// </summary>
    private int animSerial;

    protected virtual void Awake() {
        container = transform.FindChild("Container").GetComponent<UIWidget>();
        panel = GetComponent<UIPanel>();
        shownPos = container.transform.localPosition;
        hiddenPos = shownPos;

        // The depth of the nearest panel above this one. For example, under a panel of depth 10
        // the shown panels start at 11 and the hidden ones end at 9.
        int baseDepth = 0;
        for (Transform t = transform.parent; t != null; t = t.parent) {
            UIPanel parentPanel = t.GetComponent<UIPanel>();
            if (parentPanel != null) {
                baseDepth = parentPanel.depth;
                break;
            }
        }
        shownPanelMinDepth = baseDepth + 1;
        hiddenPanelMaxDepth = baseDepth - 1;
    }

    /// <summary>
    /// Drops the container's anchors, which would otherwise pull it back while it slides.
    /// </summary>
    protected void RemoveContainerAnchor() {
        container.leftAnchor.target = null;
        container.rightAnchor.target = null;
        container.bottomAnchor.target = null;
        container.topAnchor.target = null;
    }

    /// <summary>
    /// Nothing by default; subclasses with several panels order them here.
    /// </summary>
    protected virtual void SetPanelsShownDepth() {
    }

    protected virtual void SetPanelsHiddenDepth() {
    }

    /// <summary>
    /// The panel is raised at once, so it slides out over the panel below.
    /// </summary>
    public virtual void Show(float animLength) {
        int serial = ++animSerial;
        SetPanelsShownDepth();
        Slide(serial, shownPos, true, animLength);
    }

    /// <summary>
    /// The panel is lowered only once it is out of sight.
    /// </summary>
    public virtual void Hide(float animLength) {
        Slide(++animSerial, hiddenPos, false, animLength);
    }

    /// <summary>
    /// Moves the container to pos, over animLength seconds or at once, and then marks it shown or
    /// hidden; a hidden panel is lowered at the end.
    /// </summary>
    private void Slide(int serial, Vector3 pos, bool shown, float animLength) {
        if (animLength > 0f) {
            isAnimating = true;
            TweenPosition t = UITweener.Begin<TweenPosition>(container.gameObject, animLength);
            t.from = container.transform.localPosition;
            t.to = pos;
            t.method = UITweener.Method.EaseIn;
            t.PlayForward();
            t.SetOnFinished(() => {
                if (serial != animSerial) {
                    return;
                }
                SlideEnded(shown);
            });
        } else {
            StopTween();
            container.transform.localPosition = pos;
            SlideEnded(shown);
        }
    }

    private void SlideEnded(bool shown) {
        isAnimating = false;
        isShown = shown;
        if (!shown) {
            SetPanelsHiddenDepth();
        }
        SetDirty();
    }

    /// <summary>
    /// A slide still playing would move the container after an instant Show or Hide.
    /// </summary>
    private void StopTween() {
        TweenPosition t = container.GetComponent<TweenPosition>();
        if (t != null) {
            t.enabled = false;
        }
    }

    private void SetDirty() {
        if (panel != null) {
            panel.SetDirty();
        }
    }
}

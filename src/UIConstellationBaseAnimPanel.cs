/*
 * Base for the two slide-in side panels. Awake records the container's position as shown and a
 * spot half the panel's view width to the right as hidden. Show and Hide tween between the two, or
 * snap when the length is zero or less. isShown changes only when a tween finishes, so during a
 * slide it still reports the old state.
 */
using UnityEngine;


public class UIConstellationBaseAnimPanel : MonoBehaviour
{
    public bool isShown { get; protected set; }
    protected UIPanel panel;
    protected UIWidget container;
    protected Vector3 shownPos;
    protected Vector3 hiddenPos;

    protected virtual void Awake()
    {
        container = transform.FindChild("Container").GetComponent<UIWidget>();
        panel = GetComponent<UIPanel>();
        shownPos = container.transform.localPosition;
        // For example, a view width of 1000 and a shown x of 20 give a hidden x of 520 at the same
        // y, with z forced to 0.
        hiddenPos = new Vector3(panel.GetViewSize().x / 2 + shownPos.x, shownPos.y, 0);
    }

    public virtual void Show(float animLength)
    {
        if(animLength > 0)
        {
            TweenPosition t = UITweener.Begin<TweenPosition>(container.gameObject, animLength);
            t.from = hiddenPos;
            t.to = shownPos;
            t.method = UITweener.Method.EaseIn;
            t.PlayForward();
            t.SetOnFinished(()=>{
                isShown = true;
                panel.SetDirty();
            });
        }
        else
        {
            isShown = true;
            container.transform.localPosition = shownPos;
            panel.SetDirty();
        }
    }

    public virtual void Hide(float animLength)
    {
        if (animLength > 0)
        {
            TweenPosition t = UITweener.Begin<TweenPosition>(container.gameObject, animLength);
            t.from = shownPos;
            t.to = hiddenPos;
            t.method = UITweener.Method.EaseIn;
            t.PlayForward();
            t.SetOnFinished(() => {
                isShown = false;
            });
        }
        else
        {
            isShown = false;
            container.transform.localPosition = hiddenPos;
        }
    }
}

// Stand-in for NGUI's UIProgressBar (small working replacement): a value from 0 to 1 shown by the
// foreground widget's fill amount (filled sprites) or its width.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	public static UIProgressBar current;

	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	public Transform thumb;
	public int numberOfSteps = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected float mValue = 1f;
	int mFullWidth = -1;

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			float before = this.value;
			mValue = v;
			if (before != this.value)
			{
				ForceUpdate();
				if (current == null)
				{
					current = this;
					try { EventDelegate.Execute(onChange); }
					finally { current = null; }
				}
			}
		}
	}

	protected virtual void Start()
	{
		ForceUpdate();
	}

	/// <summary>
	/// Shows the value on the foreground widget and moves the thumb to its end.
	/// </summary>
	public virtual void ForceUpdate()
	{
		float v = value;
		UIBasicSprite sp = foregroundWidget as UIBasicSprite;
		if (sp != null) sp.fillAmount = v;
		else if (foregroundWidget != null)
		{
			if (mFullWidth < 0) mFullWidth = backgroundWidget != null ? backgroundWidget.width : foregroundWidget.width;
			foregroundWidget.width = Mathf.RoundToInt(mFullWidth * v);
		}

		UIWidget bar = backgroundWidget != null ? backgroundWidget : foregroundWidget;
		if (thumb != null && bar != null)
		{
			Vector3[] c = bar.worldCorners;
			Vector3 left = Vector3.Lerp(c[0], c[1], 0.5f);
			Vector3 right = Vector3.Lerp(c[3], c[2], 0.5f);
			thumb.position = Vector3.Lerp(left, right, v);
		}
	}
}

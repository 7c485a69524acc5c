// Stand-in for NGUI's TweenAlpha (small working replacement): tweens the alpha of the widget or
// panel on its object.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect mRect;
	bool mCached = false;
	float mAlpha = 1f;

	/// <summary>
	/// The alpha of the object's widget or panel.
	/// </summary>
	public float value
	{
		get
		{
			Cache();
			return mRect != null ? mRect.alpha : mAlpha;
		}
		set
		{
			Cache();
			if (mRect != null) mRect.alpha = value;
			else mAlpha = value;
		}
	}

	void Cache()
	{
		if (mCached && mRect != null) return;
		mCached = true;
		mRect = GetComponent<UIRect>();
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	/// <summary>
	/// Tweens go's alpha from its current value to alpha over duration.
	/// </summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

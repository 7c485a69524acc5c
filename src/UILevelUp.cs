/*
 * Plays a level-up banner. After the node opens, the frame stays hidden until the level-up event
 * arrives. Then the sprite's alpha, position and scale tweens restart from their beginning, and
 * OnTweenFinished closes the node.
 */
using UnityEngine;

public class UILevelUp : UINodeDelegate
{
	private UISprite _levelUpSprite;

	private UITweener _tweenAlpha;
	private UITweener _tweenPos;
	private UITweener _tweenScale;

	private Vector3 _origPos;

	private GameObject _frameRoot;

	private void Awake()
	{
		Transform trans = transform;
		_frameRoot = trans.FindChild("Frame").gameObject;

		_levelUpSprite = trans.FindChild("Frame/sprite").GetComponent<UISprite>();

		_tweenAlpha = _levelUpSprite.transform.GetComponent<TweenAlpha>();
		_tweenPos = _levelUpSprite.transform.GetComponent<TweenPosition>();
		_tweenScale = _levelUpSprite.transform.GetComponent<TweenScale>();

		// The original position is kept so every replay starts from the same spot, even after the
		// position tween has moved the sprite.
		_origPos = _levelUpSprite.transform.localPosition;
	}

	public override void OnOpenNode()
	{
		_frameRoot.SetActive(false);
		UIEventManager.RegEventObject(UIEventType._TYPE_ON_SHOW_UI_LEVEL_UP_TWEEN, OnMessage, this);
	}

	public override void OnCloseNode()
	{
		UIEventManager.UnRegObject(this, UIEventType._TYPE_UNKOWN_);
	}

	private void OnMessage(UIEventType typer)
	{
		if (typer == UIEventType._TYPE_ON_SHOW_UI_LEVEL_UP_TWEEN)
		{
			_frameRoot.SetActive(true);
			this.DoTweenActions();
		}
	}

	private void DoTweenActions()
	{
		_levelUpSprite.transform.localPosition = _origPos;

		_tweenAlpha.ResetToBeginning();
		_tweenPos.ResetToBeginning();
		_tweenScale.ResetToBeginning();

		_tweenAlpha.enabled = true;
		_tweenPos.enabled = true;
		_tweenScale.enabled = true;
	}

	public void OnTweenFinished()
	{
		UIManager.Instance.CloseTopNode(typeof(UILevelUp).ToString());
	}
}

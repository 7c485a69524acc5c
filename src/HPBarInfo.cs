/*
 * Drives one pooled HP bar that follows an ActionController. Init binds the target, picks the
 * background art by elite and config type, sets the bar width and finds the world anchor read
 * through BindingPos. Refresh turns an HP fraction into a stacked, multi-colour bar and fades the
 * bar out at zero HP. When that fade ends fully transparent, OnTweenFinished hands the bar back to
 * HPBarManager. IsUsing always mirrors the last SetActive call.
 */
using UnityEngine;

public class HPBarInfo : MonoBehaviour
{
	public GameObject _gameobject;

	public TweenAlpha _tweenAlpha;

	public UIProgressBar _progressBar;

	public GameObject _bg0;

	public GameObject _bg1;

	public GameObject _bg2;

	public GameObject _bg3;

	/// <summary>
	/// A child named "node_ui" on the target; when it is absent, the bar follows the target's
	/// position plus _localBindingPos instead.
	/// </summary>
	private Transform _ownerBindingNode;

	private Vector3 _localBindingPos = Vector3.zero;

	public ActionController TargetAc
	{
		get;
		set;
	}

	public bool IsUsing
	{
		get;
		set;
	}

	public float ShowTime
	{
		get;
		set;
	}

	/// <summary>
	/// The node's world position wins; otherwise the target position plus the fixed offset computed
	/// in Init is used.
	/// </summary>
	public Vector3 BindingPos
	{
		get
		{
			if (null == this._ownerBindingNode)
			{
				return this.TargetAc.curACPos + this._localBindingPos;
			}
			return this._ownerBindingNode.position;
		}
	}

	/// <summary>
	/// Must run before Refresh or BindingPos, since both read TargetAc.
	/// </summary>
	public void Init(ActionController ac)
	{
		this.TargetAc = ac;
		this.SetActive(true);
		if (this._bg0 != null)
		{
			this._bg0.SetActive(ac.ACBasicConfig._eliteType == EW_ELITE_TYPE.Normal);
		}
		if (this._bg1 != null)
		{
			this._bg1.SetActive(ac.ACBasicConfig._eliteType == EW_ELITE_TYPE.Elite);
		}
		this._bg2.SetActive(ac.ACBasicConfig._eliteType == EW_ELITE_TYPE.Boss || ac.ACBasicConfig._eliteType == EW_ELITE_TYPE.Epic);
		if (this._bg3 != null)
		{
			this._bg3.SetActive(ac.ACBasicConfig._configType == AC_BASECONF_TYPE.BATTLE_AI_ENEMY_MC);
		}
		// The main-character enemy type and Boss/Epic types keep whatever widths the prefab
		// already has; only Normal (80) and Elite (118) are resized.
		if (ac.ACBasicConfig._configType == AC_BASECONF_TYPE.BATTLE_AI_ENEMY_MC)
		{
		}
		else if (ac.ACBasicConfig._eliteType == EW_ELITE_TYPE.Normal)
		{
			this._progressBar.foregroundWidget.width = 80;
			this._progressBar.backgroundWidget.width = 80;
		}
		else if (ac.ACBasicConfig._eliteType == EW_ELITE_TYPE.Elite)
		{
			this._progressBar.foregroundWidget.width = 118;
			this._progressBar.backgroundWidget.width = 118;
		}
		this._ownerBindingNode = this.TargetAc.transform.FindChild("node_ui");
		if (null == this._ownerBindingNode)
		{
			Vector3 localBindingPos = Vector3.zero;
			// Head height plus 0.3 units: an agent height of 2 at y scale 1.5 gives y = 3.3.
			localBindingPos.y = this.TargetAc.GetComponent<NavMeshAgent>().height * this.TargetAc.transform.localScale.y + 0.3f;
			this._localBindingPos = localBindingPos;
		}
	}

	public void Refresh(float percentage)
	{
		// Refresh resets ShowTime to 0 on every HP change.
		this.ShowTime = 0f;
		// Clamping to Length-1 keeps barIndex a valid colour index even at full HP. With 3 bars and
		// 50% HP: segment 1/3, barLevel = 1.5, foreground colour[1] at value 0.5, background
		// colour[0].
		int barCount = Mathf.Clamp(this.TargetAc.ACDataConfig._attributeConfig._hpBarNumber, 1, HPBarManager.Instance._targetHpBarColors.Length - 1);
		float segment = 1f / barCount;
		float barLevel = percentage / segment;
		int barIndex = Mathf.FloorToInt(barLevel);
		this._progressBar.value = barLevel - barIndex;
		this._progressBar.foregroundWidget.color = HPBarManager.Instance._targetHpBarColors[barIndex];
		// The colour one step below shows behind the foreground as the next layer to drain into;
		// the lowest layer has nothing under it, so its background is hidden.
		int lowerIndex = barIndex - 1;
		if (lowerIndex >= 0)
		{
			this._progressBar.backgroundWidget.color = HPBarManager.Instance._targetHpBarColors[lowerIndex];
		}
		else
		{
			this._progressBar.backgroundWidget.alpha = 0f;
		}
		// About zero HP hides the foreground and starts the forward fade, rewinding first if the
		// tween's alpha already sits near zero. Any positive HP reverses a forward fade that is in
		// progress.
		if (percentage <= 1E-05f)
		{
			this._progressBar.foregroundWidget.alpha = 0f;
			if (this._tweenAlpha.value <= 1E-05f)
			{
				this._tweenAlpha.ResetToBeginning();
			}
			this._tweenAlpha.PlayForward();
		}
		else if (this._tweenAlpha.direction == AnimationOrTween.Direction.Forward)
		{
			this._tweenAlpha.PlayReverse();
		}
	}

	/// <summary>
	/// Brings a fading bar back by reversing a forward-running tween; it does nothing otherwise.
	/// </summary>
	public void Show()
	{
		if (this._tweenAlpha.direction == AnimationOrTween.Direction.Forward)
		{
			this._tweenAlpha.PlayReverse();
		}
	}

	/// <summary>
	/// Only a fade that ends at alpha about zero releases the bar. A finished reverse play leaves
	/// it visible and still in use.
	/// </summary>
	public void OnTweenFinished()
	{
		if (this._tweenAlpha.value <= 1E-05f)
		{
			HPBarManager.Instance.Remove(this);
		}
	}

	public void SetActive(bool isActive)
	{
		this.IsUsing = isActive;
		this._gameobject.SetActive(isActive);
	}
}

/*
 * Drives the top currency bar: soft and hard currency counts plus three energy readouts (stamina,
 * bp, ap), with one readout visible at a time. Account data is re-read only when the static
 * NeedRefresh flag is set, which a DisplayStyle change also does. A refresh rewrites the counts,
 * shows or hides the purchase buttons for the style, and marks each energy below its maximum as
 * recovering. Every frame, UpdateEnergyBar counts down each recovering energy and swaps its count
 * and recovery-time labels every 5 seconds through their TweenPosition components; StopRecover
 * swaps them back once the energy is full or its timer ends. LockButtons disables every listed
 * button collider except one and later restores the states it saved.
 */
using UnityEngine;
using System;

public class UICurrencyBar : UINodeDelegate
{
    public enum Styles
    {
        ShowAllButton,
        HideAllButton
    }

    /// <summary>
    /// Taken in Awake from the bar's own UIPanel depth.
    /// </summary>
    public static int defaultPanelDepth = 0;

    private UILabel softCurrencyLabel;
    private UILabel hardCurrencyLabel;
    private UIButton softCurrencyButton;
    private UIButton hardCurrencyButton;

    /// <summary>
    /// Widgets of one energy readout; the container's alpha decides whether it is visible, and the
    /// label panel depth is raised by SetMinimunPanelDepth.
    /// </summary>
    private class EnergyHUD
    {
        public UIPanel panel;
        public UIWidget container;
        public UILabel countLabel;
        public UILabel recoverTimeLabel;
        public UIButton addButton;
		
		public EnergyHUD(Transform root)
		{
            panel = root.FindChild("LabelPanel").GetComponent<UIPanel>();
            container = root.GetComponent<UIWidget>();
            countLabel = root.FindChild("LabelPanel/CountLabel").GetComponent<UILabel>();
            recoverTimeLabel = root.FindChild("LabelPanel/RecoverTimeLabel").GetComponent<UILabel>();
            addButton = root.FindChild("AddButton").GetComponent<UIButton>();
		}
    }
    /// <summary>
    /// Recovery display state of one energy: needSwitch is true while it recovers, showRecoverTime
    /// records which of the two labels is tweened into view, and switchInterval holds the seconds
    /// left until the next swap.
    /// </summary>
    private class EnergyConfig
    {
        public bool needSwitch = false;
        public bool showRecoverTime = false;
        public System.TimeSpan recoverSpan = System.TimeSpan.Zero;
        public float switchInterval = 5.0f;
    }
    private EnergyConfig staminaConfig = new EnergyConfig();
    private EnergyConfig bpConfig = new EnergyConfig();
    private EnergyConfig apConfig = new EnergyConfig();

    private enum EnergyType
    {
        Stamina,
        Bp,
        Ap
    }

    private EnergyHUD staminaHUD;
    private EnergyHUD bpHUD;
    private EnergyHUD apHUD;
	
	private static UICurrencyBar _instance;
	/// <summary>
	/// Searches the scene when the cached instance is null or destroyed; the !_instance check uses
	/// Unity's object bool operator, which is false for destroyed objects.
	/// </summary>
	public static UICurrencyBar Instance
	{
		get
		{
			if(_instance == null || !_instance)
			{
				_instance = GameObject.FindObjectOfType(typeof(UICurrencyBar)) as UICurrencyBar;
			}
			return _instance;
		}
	}
	
	private Styles _displayStyle = Styles.ShowAllButton;
	public Styles DisplayStyle
    {
		// Assigning the current style again does not request a refresh.
		set { if (_displayStyle != value) { _displayStyle = value; NeedRefresh = true; } }
		get { return _displayStyle; }
    }

	/// <summary>
	/// Public so it is filled in the inspector; InitButtonCollidersStates sizes the saved-state
	/// array from it, so it must be set before OnOpenNode.
	/// </summary>
	public BoxCollider[] _allButtons;
	private bool[] _lastButtonCollidersStates;
	
	private void Awake()
	{
		_instance = this;
		defaultPanelDepth = GetComponent<UIPanel>().depth;

        Transform trans = transform;
        staminaHUD = new EnergyHUD(trans.FindChild("AnchorTop/Stamina"));
		bpHUD = new EnergyHUD(trans.FindChild("AnchorTop/Bp"));
		apHUD = new EnergyHUD(trans.FindChild("AnchorTop/Ap"));
		softCurrencyLabel = trans.FindChild("AnchorTop/SoftCurrency/SoftCurrencyLabel").GetComponent<UILabel>();
		hardCurrencyLabel = trans.FindChild("AnchorTop/HardCurrency/HardCurrencyLabel").GetComponent<UILabel>();
		softCurrencyButton = trans.FindChild("AnchorTop/SoftCurrency/SoftCurrencyButton").GetComponent<UIButton>();
		hardCurrencyButton = trans.FindChild("AnchorTop/HardCurrency/HardCurrencyButton").GetComponent<UIButton>();
	}
	
	/// <summary>
	/// Resets the view to stamina and snapshots the collider states that LockButtons restores
	/// later.
	/// </summary>
	public override void OnOpenNode()
	{
        ShowStamina();
        InitButtonCollidersStates();
	}
	
	/// <summary>
	/// The energy label panels go one level above the bar, so with depth 10 the bar uses 10 and the
	/// three label panels use 11.
	/// </summary>
	public void SetMinimunPanelDepth(int depth)
	{
		UIPanel currAnch = GetComponent<UIPanel>();
		currAnch.depth = depth;
        if (staminaHUD.panel != null) { staminaHUD.panel.depth = depth + 1; }
        if (bpHUD.panel != null) { bpHUD.panel.depth = depth + 1; }
        if (apHUD.panel != null) { apHUD.panel.depth = depth + 1; }
    }
	
	public static bool NeedRefresh { get; set; }

    public void ShowStamina()
    {
        SwitchShowingEnergy(EnergyType.Stamina);
    }
    public void ShowBp()
    {
        SwitchShowingEnergy(EnergyType.Bp);
    }
    public void ShowAp()
    {
        SwitchShowingEnergy(EnergyType.Ap);
    }

    /// <summary>
    /// Only alpha changes (1 for the chosen energy, 0 for the rest); all three objects stay active.
    /// </summary>
    private void SwitchShowingEnergy(EnergyType type)
    {
        staminaHUD.container.alpha = type == EnergyType.Stamina ? 1 : 0;
        bpHUD.container.alpha = type == EnergyType.Bp ? 1 : 0;
        apHUD.container.alpha = type == EnergyType.Ap ? 1 : 0;
    }

	private void Update()
	{
		// Account values are read only when a refresh is requested, while the energy countdown
		// below runs every frame regardless.
		if(NeedRefresh)
		{
			NeedRefresh = false;
            
			RoleInfo roleInfo = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
			hardCurrencyLabel.text = PlayerAccountManager.Instance.accountInfo.HCCount.ToString();
			softCurrencyLabel.text = roleInfo.sc.ToString();
            softCurrencyButton.gameObject.SetActive(_displayStyle == Styles.ShowAllButton);
			hardCurrencyButton.gameObject.SetActive(_displayStyle == Styles.ShowAllButton);
            staminaHUD.addButton.gameObject.SetActive(_displayStyle == Styles.ShowAllButton);
            bpHUD.addButton.gameObject.SetActive(_displayStyle == Styles.ShowAllButton);
            apHUD.addButton.gameObject.SetActive(_displayStyle == Styles.ShowAllButton);
            UpdateEnergyCount(EnergyType.Stamina);
            UpdateEnergyCount(EnergyType.Bp);
            UpdateEnergyCount(EnergyType.Ap);
        }
        UpdateEnergyBar(EnergyType.Stamina);
        UpdateEnergyBar(EnergyType.Bp);
        UpdateEnergyBar(EnergyType.Ap);
    }

    /// <summary>
    /// Writes "cur/max", e.g. "45/120", then starts the recovery display if cur is below max, or
    /// stops it when cur has reached max.
    /// </summary>
    private void UpdateEnergyCount(EnergyType energyType)
    {
        var energy = GetRoleEnergy(energyType);
        int curCount = energy.curCount;
        int maxCount = energy.maxCount;
        var countLabel = GetEnergyHUD(energyType).countLabel;
        countLabel.text = string.Format("{0}/{1}", curCount, maxCount);
        if (curCount >= maxCount)
        {
            StopRecover(energyType);
        }
        else
        {
            var config = GetEnergyConfig(energyType);
            config.needSwitch = true;
        }
    }

    /// <summary>
    /// Does nothing unless needSwitch is set. The remaining time comes from the energy timer's end
    /// time, and switchInterval loses the frame time each call. When it reaches 0 or below, it
    /// resets to 5 and both tweens toggle, so at 60 frames per second the labels swap about every
    /// 300 frames. Once no time remains, the label reads "00:00" and StopRecover ends the display.
    /// </summary>
    private void UpdateEnergyBar(EnergyType energyType)
    {
        var config = GetEnergyConfig(energyType);
        System.DateTime endTime = GetRoleEnergy(energyType).timer.EndTime;
        var countLabel = GetEnergyHUD(energyType).countLabel;
        var recoverTimeLabel = GetEnergyHUD(energyType).recoverTimeLabel;
        if (config.needSwitch)
        {
            config.recoverSpan = Timer.GetRemainingTime(endTime);
            if (config.recoverSpan > TimeSpan.Zero)
            {
                recoverTimeLabel.text = UIUtils.GetEnergyRecoverTimeString(config.recoverSpan);
                config.switchInterval -= Time.deltaTime;
                if (config.switchInterval <= 0)
                {
                    config.switchInterval = 5;
                    countLabel.GetComponent<TweenPosition>().Toggle();
                    recoverTimeLabel.GetComponent<TweenPosition>().Toggle();
                    config.showRecoverTime = !config.showRecoverTime;
                }
            }
            else if(config.needSwitch)
            {
                recoverTimeLabel.text = "00:00";
                StopRecover(energyType);
            }
        }
    }
    
    /// <summary>
    /// Has no effect unless recovery is showing. If the recovery-time label is currently in view,
    /// both tweens toggle back so the count returns, and the interval resets to 5 for the next
    /// recovery.
    /// </summary>
    private void StopRecover(EnergyType energyType)
    {
        var config = GetEnergyConfig(energyType);
        var countLabel = GetEnergyHUD(energyType).countLabel;
        var recoverTimeLabel = GetEnergyHUD(energyType).recoverTimeLabel;
        if (config.needSwitch)
        {
            config.needSwitch = false;
            config.switchInterval = 5;
            if (config.showRecoverTime)
            {
                countLabel.GetComponent<TweenPosition>().Toggle();
                recoverTimeLabel.GetComponent<TweenPosition>().Toggle();
                config.showRecoverTime = !config.showRecoverTime;
            }
        }
    }

    /// <summary>
    /// Maps each energy type to its own field; null is returned only for a value outside the three
    /// members.
    /// </summary>
    private EnergyConfig GetEnergyConfig(EnergyType energyType)
    {
        if (energyType == EnergyType.Stamina) { return staminaConfig; }
        if (energyType == EnergyType.Bp) { return bpConfig; }
        if (energyType == EnergyType.Ap) { return apConfig; }

        return null;
    }
    private EnergyHUD GetEnergyHUD(EnergyType energyType)
    {
        if (energyType == EnergyType.Stamina) { return staminaHUD; }
        if (energyType == EnergyType.Bp) { return bpHUD; }
        if (energyType == EnergyType.Ap) { return apHUD; }
        return null;
    }
    private RoleInfo.Energy GetRoleEnergy(EnergyType energyType)
    {
        var roleInfo = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
        if (energyType == EnergyType.Stamina) { return roleInfo.stamina; }
        if (energyType == EnergyType.Bp) { return roleInfo.bp; }
        if (energyType == EnergyType.Ap) { return roleInfo.ap; }
        return null;
    }
    
    /// <summary>
    /// The callback that opens UIHC2Energy on top is kept in a static field, replaced on each
    /// click, and handed to RefreshEnergyExchInfo.
    /// </summary>
    static HCExchangeManager.RefreshExchCallback wr;
    public void AddStaminaButtonClicked()
	{
		wr = delegate {
			UIManager.Instance.OpenNodeOnTop("UIHC2Energy");
		};
		Singleton<HCExchangeManager>.Instance.RefreshEnergyExchInfo(wr);
	}

    public void AddBpButtonClicked()
    {
        UIManager.Instance.OpenNodeOnTop("UIHC2BP");
    }

    public void AddApButtonClicked()
    {
        UIManager.Instance.OpenNodeOnTop("UIHC2AP");
    }

	private void Message_HardCurrencyButton()
	{
		IAPManager.Instance.OpenIapUI();
	}
	
    /// <summary>
    /// Same pattern as the stamina button: RefreshScExchInfo receives a callback that opens
    /// UIHCExchangeSC on top.
    /// </summary>
    static HCExchangeManager.RefreshExchCallback ws;
    private void Message_SoftCurrencyButton()
	{
		ws = delegate {
			UIManager.Instance.OpenNodeOnTop("UIHCExchangeSC");
		};
		Singleton<HCExchangeManager>.Instance.RefreshScExchInfo(ws);
	}
	
	/// <summary>
	/// With bLockAll true, it saves each collider's enabled flag, enables only the button whose
	/// object name equals exceptButtonName, sets each UIButton's state to match, and returns that
	/// button's transform, or null if none matches. With false, it restores the saved flags and
	/// returns null. A lock call should be paired with an unlock, since a second lock overwrites
	/// the saved flags with the locked ones.
	/// </summary>
	public Transform LockButtons(bool bLockAll, string exceptButtonName = "")
	{
		Transform exceptButton = null;
		if (bLockAll)
		{
			for (int i = 0; i < _allButtons.Length; ++i)
			{
				_lastButtonCollidersStates[i] = _allButtons[i].enabled;
				 bool isExceptButton = (_allButtons[i].transform.name == exceptButtonName);
				_allButtons[i].enabled = isExceptButton;
				UIButton btn = _allButtons[i].transform.GetComponent<UIButton>();
				if (btn)
				{
					btn.SetState(isExceptButton ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
				}
				if (isExceptButton)
				{
					exceptButton = _allButtons[i].transform;
				}
			}
		}
		else
		{
			for (int i = 0; i < _allButtons.Length; ++i)
			{
				bool bActivateButton = _lastButtonCollidersStates[i];
				_allButtons[i].enabled = bActivateButton;
				UIButton btn = _allButtons[i].transform.GetComponent<UIButton>();
				if (btn)
				{
					btn.SetState(bActivateButton ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
				}
			}
		}
		return exceptButton;
	}

	/// <summary>
	/// Snapshots the current enabled flag of every listed collider, in the same order as
	/// _allButtons.
	/// </summary>
	private void InitButtonCollidersStates()
	{
		_lastButtonCollidersStates = new bool[_allButtons.Length];
		for (int i = 0; i < _allButtons.Length; ++i)
		{
			_lastButtonCollidersStates[i] = _allButtons[i].enabled;
		}
	}
}

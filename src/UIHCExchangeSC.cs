/*
 * Drives a dialog that trades HC for SC. It fills its labels from the role's SC exchange count,
 * the account's maximum, and HCExchangeManager's per-count cost and per-level reward configs. The
 * exchange button checks the HC balance and then the remaining count, and each failure shows a
 * dialog instead of sending the request. A successful reply is parsed into the account and role,
 * HCExchangeManager's exchange callbacks run, and a coroutine shows the SC hint and refreshes the
 * labels. Opening sends UIWORLDMAP_UPDATE_FIRE with false, and the close paths send it with true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIHCExchangeSC : UINodeDelegate {

    // Fields
    private UILabel hcCostLabel;
    private UILabel scLabel;
    private UILabel vipLevelLabel;
    private UILabel exchangeCountLabel;
    private UILabel exchangeButtonLabel;
    private GameObject floatingHintPanel;
    /// <summary>
    /// Label inside the hint panel that shows the SC gained by the last exchange.
    /// </summary>
    private UILabel scCountLabel;

    /// <summary>
    /// Paths are fixed and must match the prefab. The hint label is resolved here once, so
    /// ShowFloatingHint only needs to write to it.
    /// </summary>
    private void Awake() {
        Transform _transform = this.transform;
        this.hcCostLabel = _transform.FindChild("FrameBG/ContentBG/HC/Count/CountLabel").GetComponent<UILabel>();
        this.scLabel = _transform.FindChild("FrameBG/ContentBG/SC/Count/CountLabel").GetComponent<UILabel>();
        this.vipLevelLabel = _transform.FindChild("FrameBG/BottomPart/VIPIcon/VIPLevelLabel").GetComponent<UILabel>();
        this.exchangeCountLabel = _transform.FindChild("FrameBG/BottomPart/ExchangeCountLabel").GetComponent<UILabel>();
        this.exchangeButtonLabel = _transform.FindChild("FrameBG/BottomPart/ExchangeButton/Label").GetComponent<UILabel>();
        this.floatingHintPanel = _transform.FindChild("FloatingHintPanel").gameObject;
        this.scCountLabel = _transform.FindChild("FloatingHintPanel/Container/SCCountLabel").GetComponent<UILabel>();
    }

	public override void OnOpenNode() {
		
        ManagerEventDispatcher.SendCommonMsg("UIWORLDMAP_UPDATE_FIRE", false);
        base.OnOpenNode();
        // Clears a hint left visible from an earlier exchange before the labels are refreshed.
        this.HideFloatingHint();
        this.UpdateContent();
    }

	private void UpdateContent() {
		AccountInfo accountInfo = PlayerAccountManager.Instance.accountInfo;
        RoleInfo roleInfo = accountInfo.curRoleInfo;

        this.vipLevelLabel.text = PlayerAccountManager.Instance.accountInfo.vip.ToString();
		
		// The cost lookup uses used + 1 while the remaining count uses the used value itself: with
		// 1 used of 4, the price comes from row 2 and the label shows 3/4.
		int usedExchangeTimes = PlayerAccountManager.Instance.accountInfo.curRoleInfo.exchangeToSc.exchangedCount;
        int maxExchangeTimes = PlayerAccountManager.Instance.accountInfo.maxHcExchangeScCount;
		int currentExchangeTimes = usedExchangeTimes + 1;
		HCExchangeTimeCost timeCostConfig = HCExchangeManager.Instance.GetTimeCostConfig(currentExchangeTimes);
		HCExchangeLevelConfig levelConfig = HCExchangeManager.Instance.GetLevelConfig(roleInfo.level);
		// Zero or negative prices show the localized IDS_FREE text instead of a number.
		this.hcCostLabel.text = (timeCostConfig.hcCostForSC <= 0) ? Localization.instance.Get("IDS_FREE") : timeCostConfig.hcCostForSC.ToString();
		this.scLabel.text = levelConfig.sc.ToString();

		// At or past the max, the count shows 0/max in NGUI red color tags; the button label is
		// the same either way.
		if(usedExchangeTimes < maxExchangeTimes) {
			string strTimes = Localization.instance.Get("IDS_REMAIN_TIMES") + " {0}";
			string strTimesValue = string.Format("{0}/{1}", (maxExchangeTimes - usedExchangeTimes), maxExchangeTimes);
            this.exchangeCountLabel.text = string.Format(strTimes, strTimesValue);
            this.exchangeButtonLabel.text = Localization.instance.Get("IDS_EXCHANGE");
		} else {
			string strTimes = Localization.instance.Get("IDS_REMAIN_TIMES") + " {0}";
			string strTimesValue = string.Format("[ff0000]0/{0}[-]", maxExchangeTimes);
            this.exchangeCountLabel.text = string.Format(strTimes, strTimesValue);
            this.exchangeButtonLabel.text = Localization.instance.Get("IDS_EXCHANGE");
		}
	}

    /// <summary>
    /// Checks the HC balance first and the remaining count second, so a player short of both HC and
    /// exchanges sees only the shortage dialog.
    /// </summary>
    private void Message_ExchangeButton() {
        AccountInfo accountInfo = PlayerAccountManager.Instance.accountInfo;
        RoleInfo roleInfo = accountInfo.curRoleInfo;

        int usedExchangeTimes = roleInfo.exchangeToSc.exchangedCount;
        int currentExchangeTimes = usedExchangeTimes + 1;
        HCExchangeTimeCost timeCostConfig = HCExchangeManager.Instance.GetTimeCostConfig(currentExchangeTimes);
        int hcCost = timeCostConfig.hcCostForSC;
		// Confirming the shortage dialog closes this node and opens the IAP node on top.
		if((PlayerAccountManager.Instance.accountInfo.HCCount < hcCost)) {
			UIMessageBoxManager.Instance.ShowMessageBoxMoneyNotEnough(true, (ID_BUTTON buttonID) => {
				if (buttonID == ID_BUTTON.ID_OK) {
					UIManager.Instance.CloseTopNode(this.gameObject.name);
					UIManager.Instance.OpenNodeOnTop(UIManagerConsts.UINodeNameConst.UINODE_NAME_UIIAP);
				}
			});
			return;
		}

		int maxExchangeTimes = PlayerAccountManager.Instance.accountInfo.maxHcExchangeScCount;
        // When used equals or exceeds the max, confirming closes this node, sends
        // UIWORLDMAP_UPDATE_FIRE with true, and opens the VIP node.
        if (usedExchangeTimes >= maxExchangeTimes) {
            string strHint = Localization.instance.Get("IDS_MORE_EXCHANGE_VIP_LEVEL");
            UIMessageBoxManager.Instance.ShowMessageBox(strHint, null, MB_TYPE.MB_OKCANCEL, (ID_BUTTON buttonID) => {
                if (buttonID == ID_BUTTON.ID_OK) {
                    UIManager.Instance.CloseTopNode(this.gameObject.name);
                    ManagerEventDispatcher.SendCommonMsg("UIWORLDMAP_UPDATE_FIRE", true);
                    UIManager.Instance.OpenNodeOnTop(UIManagerConsts.UINodeNameConst.UINODE_NAME_UIVIP);
                }
            }, true);
            return;
        }

		SydanoClient.Instance().SendBnMessage(CGSGenerator.HcExchangeSc(), new SydanoDelegateType.void_delegate_BnMessage(this.OnExchangeCGSResponse), true);
	}

	private void OnExchangeCGSResponse(BnMessage message) {
        System.Collections.Hashtable ret = message.GetRecvReturnData();
        if (ret != null) {
    		// Currency tracking receives the raw reply table before it is parsed into account
    		// data.
    		PluginManager.Instance.TraceCurrencyEvents(ret, "exchange", "GAME", "SC", "EXCHANGE", string.Empty, 0);

            int currentLevel = PlayerAccountManager.Instance.accountInfo.curRoleInfo.level;
            // The SC reward for the hint is read from the role level before the parse calls apply
            // the reply.
            HCExchangeLevelConfig levelConfig = HCExchangeManager.Instance.GetLevelConfig(currentLevel);
            int exchangedSc = levelConfig.sc;

            PlayerAccountManager.Instance.accountInfo.ParseCgsResultForAccount(ret);
            PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(ret);
            
            // The coroutine yields at once, so HCExchangeManager's callbacks on the next line run
            // before the hint and the label refresh, which wait for the end of the frame.
            StartCoroutine(ShowSuccessEffect(exchangedSc));

			Singleton<HCExchangeManager>.Instance.ExchagedNotifyCallbacks();
        }
        else {
            // On failure no account data changes; the error code goes to an OK-only message box.
            int errorCode = message.ErrorCode;
            UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY);
        }
    }

    private IEnumerator ShowSuccessEffect(int exchangedSc) {
        yield return new WaitForEndOfFrame();
        this.ShowFloatingHint(exchangedSc);
        this.UpdateContent();
    }

    private void ShowFloatingHint(int exchangedSc) {
        this.floatingHintPanel.SetActive(true);
        scCountLabel.text = string.Format("{0}", exchangedSc);
    }

    public void HideFloatingHint() {
        this.floatingHintPanel.SetActive(false);
    }

    /// <summary>
    /// Closes the node and sends the true counterpart of the message sent on open.
    /// </summary>
    private void Message_CloseButton() {
        UIManager.Instance.CloseTopNode(this.gameObject.name);
        ManagerEventDispatcher.SendCommonMsg("UIWORLDMAP_UPDATE_FIRE", true);
    }
}

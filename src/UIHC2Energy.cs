/*
 * Drives a dialog that trades HC for energy. It fills its labels from the account, the current
 * role, and HCExchangeManager's per-count cost and per-level reward configs. The exchange button
 * runs an energy-cap check, then an HC balance check, then a remaining-count check, and only then
 * sends a request to the server. A successful reply is parsed into the role and account, and a
 * coroutine then shows the hint panel and reruns UpdateContent so the next price and count appear.
 * Opening sends UIWORLDMAP_UPDATE_FIRE with false, and the close paths send it with true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIHC2Energy : UINodeDelegate {

    // Fields
    private UILabel hcCostLabel;
    private UILabel energyLabel;
    private UILabel vipLevelLabel;
    private UILabel exchangeCountLabel;
    private UILabel exchangeButtonLabel;
    /// <summary>
    /// Success hint panel; it is hidden on every open and shown only after a successful server
    /// reply.
    /// </summary>
    private GameObject floatingHintPanel;

    /// <summary>
    /// Resolves each label once by a fixed child path. A missing path makes FindChild return null
    /// and the chained GetComponent call then throws, so these paths must match the prefab
    /// hierarchy.
    /// </summary>
    private void Awake() {
        Transform _transform = this.transform;
        this.hcCostLabel = _transform.FindChild("FrameBG/ContentBG/HC/Count/CountLabel").GetComponent<UILabel>();
        this.energyLabel = _transform.FindChild("FrameBG/ContentBG/Energy/Count/CountLabel").GetComponent<UILabel>();
        this.vipLevelLabel = _transform.FindChild("FrameBG/BottomPart/VIPIcon/VIPLevelLabel").GetComponent<UILabel>();
        this.exchangeCountLabel = _transform.FindChild("FrameBG/BottomPart/ExchangeCountLabel").GetComponent<UILabel>();
        this.exchangeButtonLabel = _transform.FindChild("FrameBG/BottomPart/ExchangeButton/Label").GetComponent<UILabel>();
        this.floatingHintPanel = _transform.FindChild("FloatingHintPanel").gameObject;
    }

    public override void OnOpenNode() {
        
        ManagerEventDispatcher.SendCommonMsg("UIWORLDMAP_UPDATE_FIRE", false);
        base.OnOpenNode();
        // Hides any hint left from an earlier exchange before refreshing, so a reopened dialog
        // starts in its plain state.
        this.HideFloatingHint();
        this.UpdateContent();
    }

    private void UpdateContent() {
        AccountInfo accountInfo = PlayerAccountManager.Instance.accountInfo;
        RoleInfo roleInfo = accountInfo.curRoleInfo;
        this.vipLevelLabel.text = accountInfo.vip.ToString();
        int usedExchangeEnergyTimes = HCExchangeManager.Instance.GetUsedExchangeEnergyTimes();
        int currentExchangeEnergyTimes = usedExchangeEnergyTimes + 1;
        int maxExchangeTimes = accountInfo.maxHcExchangeEnergyCount;
        // The price shown is for the next exchange, so the cost table is read with the used count
        // plus one: after 2 exchanges, row 3 is read. The energy reward depends on the role level
        // alone.
        HCExchangeTimeCost timeCostConfig = HCExchangeManager.Instance.GetTimeCostConfig(currentExchangeEnergyTimes);
        HCExchangeLevelConfig levelConfig = HCExchangeManager.Instance.GetLevelConfig(roleInfo.level);
        this.hcCostLabel.text = string.Format("{0}", timeCostConfig.hcCostForEnergy);
        this.energyLabel.text = string.Format("{0}", levelConfig.energy);
        // A price of zero or below shows IDS_FREE, and this text replaces the number written to
        // hcCostLabel two lines above.
        string strHcCost = (timeCostConfig.hcCostForEnergy <= 0) ? Localization.instance.Get("IDS_FREE") : timeCostConfig.hcCostForEnergy.ToString();
        this.hcCostLabel.text = string.Format("{0}", strHcCost);
        // Remaining count is max minus used, so 2 used of 5 ends the label in 3/5. Once used
        // reaches the max, the else branch shows 0/5 inside NGUI's [ff0000]...[-] color tags so it
        // renders red; the button text is the same in both branches.
        if(usedExchangeEnergyTimes < maxExchangeTimes) {
            string strTimes = Localization.instance.Get("IDS_REMAIN_TIMES") + "{0}";
            string strTimesValue = string.Format("{0}/{1}", (maxExchangeTimes - usedExchangeEnergyTimes), maxExchangeTimes);
            this.exchangeCountLabel.text = string.Format(strTimes, strTimesValue);
            this.exchangeButtonLabel.text = Localization.instance.Get("IDS_EXCHANGE");
        } else {
            string strTimes = Localization.instance.Get("IDS_REMAIN_TIMES") + "{0}";
            string strTimesValue = string.Format("[ff0000]0/{0}[-]", maxExchangeTimes);
            this.exchangeCountLabel.text = string.Format(strTimes, strTimesValue);
            this.exchangeButtonLabel.text = Localization.instance.Get("IDS_EXCHANGE");
        }
    }

    /// <summary>
    /// Each failed check shows a dialog and returns without sending. Only a request that passes the
    /// energy cap, the HC balance and the remaining count reaches the server.
    /// </summary>
    private void Message_ExchangeButton() {
        AccountInfo accountInfo = PlayerAccountManager.Instance.accountInfo;
        RoleInfo roleInfo = accountInfo.curRoleInfo;
        HCExchangeLevelConfig levelConfig = HCExchangeManager.Instance.GetLevelConfig(roleInfo.level);
        PlayerBasicDataList playerBasicDataList = EWDataManager.Instance.GetDataFromCache<PlayerBasicDataList>("JsonData/PlayerBasicData");
        // If the basic data has no energy_limit entry, the cap stays 0, so any positive total
        // fails the check below and the exchange is blocked.
        int maxEnergy = 0;
        if(playerBasicDataList.ContainsKey("energy_limit")) {
            maxEnergy = (int)playerBasicDataList.GetPlayerBasicData("energy_limit").configVal;
        }
        // Rejects an exchange that would push energy past the cap: a reward of 30 with 80 current
        // energy against a cap of 100 gives 110 > 100. A total exactly equal to the cap passes.
        // Confirming closes this dialog.
        if(levelConfig.energy + roleInfo.stamina.curCount > maxEnergy) {
            string strTips = Localization.instance.Get("IDS_MAX_ENERGY_CAPACITY");
            UIMessageBoxManager.Instance.ShowMessageBox(strTips, null, MB_TYPE.MB_OKCANCEL, (ID_BUTTON buttonID) => {
                if(buttonID == ID_BUTTON.ID_OK) {
                    UIManager.Instance.CloseTopNode(this.gameObject.name);
                    ManagerEventDispatcher.SendCommonMsg("UIWORLDMAP_UPDATE_FIRE", true);
                }
            }, true);
            return;
        }

        // Here the used count comes from the role's exchangeToEnergy record, and the cost is again
        // read for exchange used + 1.
        int usedExchangeTimes = roleInfo.exchangeToEnergy.exchangedCount;
        int currentExchangeTimes = usedExchangeTimes + 1;
        HCExchangeTimeCost timeCostConfig = HCExchangeManager.Instance.GetTimeCostConfig(currentExchangeTimes);
        int hcCost = timeCostConfig.hcCostForEnergy;
        // A price of zero passes for any balance of zero or more. Confirming the shortage dialog
        // closes this node and opens the IAP node on top.
        if((PlayerAccountManager.Instance.accountInfo.HCCount < hcCost)) {
            UIMessageBoxManager.Instance.ShowMessageBoxMoneyNotEnough(true, (ID_BUTTON buttonID) => {
                if(buttonID == ID_BUTTON.ID_OK) {
                    UIManager.Instance.CloseTopNode(this.gameObject.name);
                    UIManager.Instance.OpenNodeOnTop(UIManagerConsts.UINodeNameConst.UINODE_NAME_UIIAP);
                }
            });
            return;
        }

        int maxExchangeTimes = PlayerAccountManager.Instance.accountInfo.maxHcExchangeEnergyCount;
        // Confirming this dialog closes the exchange, sends the true message, and opens the VIP
        // node on top.
        if(usedExchangeTimes >= maxExchangeTimes) {
            string strHint = Localization.instance.Get("IDS_MORE_EXCHANGE_VIP_LEVEL");
            UIMessageBoxManager.Instance.ShowMessageBox(strHint, null, MB_TYPE.MB_OKCANCEL, (ID_BUTTON buttonID) => {
                if(buttonID == ID_BUTTON.ID_OK) {
                    UIManager.Instance.CloseTopNode(this.gameObject.name);
                    ManagerEventDispatcher.SendCommonMsg("UIWORLDMAP_UPDATE_FIRE", true);
                    UIManager.Instance.OpenNodeOnTop(UIManagerConsts.UINodeNameConst.UINODE_NAME_UIVIP);
                }
            }, true);
            return;
        }

        SydanoClient.Instance().SendBnMessage(CGSGenerator.HcExchangeEnergy(), new SydanoDelegateType.void_delegate_BnMessage(this.OnExchangeCGSResponse), true);
    }

    /// <summary>
    /// A non-null return table counts as success; otherwise the message's error code is shown in an
    /// OK-only box and no data changes.
    /// </summary>
    private void OnExchangeCGSResponse(BnMessage message) {
        System.Collections.Hashtable ret = message.GetRecvReturnData();
        if (ret != null) {
            int currentLevel = PlayerAccountManager.Instance.accountInfo.curRoleInfo.level;
            // The level config is read before the parse calls below apply the reply, and its sc
            // value is what gets passed to the hint.
            HCExchangeLevelConfig levelConfig = HCExchangeManager.Instance.GetLevelConfig(currentLevel);
            int exchangedSc = levelConfig.sc;

            PluginManager.Instance.TraceCurrencyEvents(ret, string.Empty, string.Empty, "Energy", "EXCHANGE", string.Empty, 0);

            // The reply is applied to energy, then account, then role data, all before the
            // coroutine refreshes the labels from them.
            PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForEnergy(ret);
            PlayerAccountManager.Instance.accountInfo.ParseCgsResultForAccount(ret);
            PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(ret);

            
            StartCoroutine(ShowSuccessEffect(exchangedSc));
        }
        else {
            int errorCode = message.ErrorCode;
            UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY);
        }
    }

    private IEnumerator ShowSuccessEffect(int exchangedSc) {
        // Defers the hint and refresh to the end of the current frame; by then the response
        // handler has already parsed the reply.
        yield return new WaitForEndOfFrame();
        this.ShowFloatingHint(exchangedSc);
        this.UpdateContent();
    }

    /// <summary>
    /// Makes the hint panel visible; it stays visible until HideFloatingHint is called, which
    /// OnOpenNode does.
    /// </summary>
    private void ShowFloatingHint(int exchangedSc) {
        this.floatingHintPanel.SetActive(true);
        energyLabel.text = string.Format("{0}", exchangedSc);
    }

    public void HideFloatingHint() {
        this.floatingHintPanel.SetActive(false);
    }

    /// <summary>
    /// Closes this node by its GameObject name and sends UIWORLDMAP_UPDATE_FIRE with true, the
    /// counterpart of the false sent on open.
    /// </summary>
    private void Message_CloseButton() {
        UIManager.Instance.CloseTopNode(this.gameObject.name);
        ManagerEventDispatcher.SendCommonMsg("UIWORLDMAP_UPDATE_FIRE", true);
    }
}

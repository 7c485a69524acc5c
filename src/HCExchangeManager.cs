/*
 * Gives lookups into two cached exchange tables, reads the account's exchange counters and
 * refreshes those counters from the server. Both refresh methods store their callback in one
 * shared field and send a request answered by OnExchangeCGSResponse. That handler parses the reply
 * into the role and account, runs the stored callback once and clears it. Because the field is
 * shared, a second refresh sent before the first reply arrives replaces the first caller's
 * callback.
 */
using System.Collections;

public class HCExchangeManager : Singleton<HCExchangeManager> {
    public delegate void RefreshExchCallback();
    /// <summary>
    /// Starts with an empty delegate so invoking the event never meets null.
    /// </summary>
    public event System.Action ExchangedCallbacks = delegate() {};

    private RefreshExchCallback successCallback;

	// 挤数据
    private HCExchangeTimesDataList timesList = 
        EWDataManager.Instance.GetDataFromCache<HCExchangeTimesDataList>("JsonData/ExchangeTimesData");
    private HCExchangeLevelsDataList levelList = 
        EWDataManager.Instance.GetDataFromCache<HCExchangeLevelsDataList>("JsonData/ExchangeLevelData");
    public HCExchangeTimeCost GetTimeCostConfig(int time) {
        return timesList.GetTimeCost(time);
    }
    public HCExchangeLevelConfig GetLevelConfig(int level) {
        return levelList.GetLevelConfig(level);
    }

    // 取数据
    public int GetTotalExchangeScTimes() {
        int totalTimes = PlayerAccountManager.Instance.accountInfo.maxHcExchangeScCount;
        return totalTimes;
    }
    public int GetUsedExchangeScTimes() {
        int usedTimes = PlayerAccountManager.Instance.accountInfo.curRoleInfo.exchangeToSc.exchangedCount;
        return usedTimes;
    }
    public int GetTotalExchangeEnergyTimes() {
        int totalTimes = PlayerAccountManager.Instance.accountInfo.maxHcExchangeEnergyCount;
        return totalTimes;
    }
    public int GetUsedExchangeEnergyTimes() {
        int usedTimes = PlayerAccountManager.Instance.accountInfo.curRoleInfo.exchangeToEnergy.exchangedCount;
        return usedTimes;
    }

    // 兑换组件回调事件
    public void ExchagedNotifyCallbacks()
    {
        UIUtils.InvokeRegisteredHandlers(ExchangedCallbacks);
    }

    // 通过向服务器请求刷新兑换金币数据
    public void RefreshScExchInfo(RefreshExchCallback callback) {
        successCallback = null;
        successCallback = callback;

        SydanoClient.Instance().SendBnMessage(
            CGSGenerator.RefreshSCExchange(),
            OnExchangeCGSResponse
        );
    }
    // 通过向服务器请求刷新兑换体力数据
    public void RefreshEnergyExchInfo(RefreshExchCallback callback) {
        successCallback = null;
        successCallback = callback;

        SydanoClient.Instance().SendBnMessage(
            CGSGenerator.RefreshEnergyExchange(),
            OnExchangeCGSResponse
        );
    }
    // 服务器刷新数据返回值赋值
    private void OnExchangeCGSResponse(
        BnMessage message
    )
    {
        Hashtable returnData = message.GetRecvReturnData();
        // A null return is treated as failure: an error box appears, and the stored callback
        // neither runs nor is cleared.
        if(returnData != null)
        {
            // Energy, then account, then role data are parsed from the same reply before the
            // callback runs.
            PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForEnergy(returnData);
            PlayerAccountManager.Instance.accountInfo.ParseCgsResultForAccount(returnData);
            //现在是金币的刷新
            PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(returnData);
            if (successCallback != null)
                successCallback();
            successCallback = null;
        }
        else
        {
            int errCode = message.ErrorCode;
            UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(
                errCode,
                UIMessageBoxManager.CGSErrorType.OK_ONLY,
                null,
                null
            );
        }
    }
}

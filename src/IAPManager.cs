/*
 * Runs in-app purchases. Init hooks the store plugin's cancel, complete, fail and validation
 * events, and BuyProduct starts a purchase behind a waiting box. StartCommunicationWithCGS sends
 * each completed receipt to the server. A static pool of transaction ids stops the same
 * transaction from being sent twice while pending, and on the server's reply decides between
 * rewarding the purchase and reporting it as a duplicate. _transactionActive blocks new purchases
 * until a cancel, a failure or the server reply ends the transaction.
 */
using UnityEngine;
using System.Collections;
using static SydanoCore;
public class IAPManager : MonoBehaviour
{
    public class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("IAPManager");
        }
    }
    /// <summary>
    /// Static and preset to an empty delegate, so subscribers survive instance changes and invoking
    /// never meets null.
    /// </summary>
    public static event System.Action RefreshForVip = delegate() { };

	public delegate void IAPFinishCallBack(IAP_RESULT result);
	public enum IAP_RESULT
	{
		successful = 0,		
		failed = 1,
		timeout = 2,
	}

	public IAPFinishCallBack _iAPFinishCallBack = null;
	private bool _transactionActive = false;
	private GameObject _waitingMessageBox;

	private static IAPManager _instance;
	public static IAPManager Instance
	{
		get
		{
			// The second test uses Unity's overloaded bool, catching an instance that has been
			// destroyed but whose reference is not yet null.
			if (_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(IAPManager)) as IAPManager;
			}
			return _instance;
		}
	}
	
	public bool IsInTransctionActive{get{return _transactionActive;}}
	
	void Awake()
	{
		_instance = this;
	}


	/// <summary>
	/// Static, so the pending ids outlive any one instance; ResetManager is the only place that
	/// empties it.
	/// </summary>
	private static ArrayList _IAPTransactionPool = new ArrayList();

	public void ResetManager()
	{
		_IAPTransactionPool.Clear();
	}
	
    private bool isInitialized = false;

	public void Init()
	{
        Logger.Debug("init iap - isInitialized : " + isInitialized);
        // InitIAP runs on every call, but the handlers below are attached only on the first, so
        // repeated Init calls do not stack duplicate handlers.
        IAPUtil.InitIAP();

        if (!isInitialized)
        {
            isInitialized = true;

            Logger.Debug("init iap delegate - isInitialized : " + isInitialized);
            IAPUtil.GetIAPInstance().onTransactionCancelled += (string productId) =>
            {
                OnEndTransaction();
                UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_IAP_CANCELLED"), string.Empty, MB_TYPE.MB_OK, null, true);

                PluginManager.Instance.DoOnIAPFinish(productId, PluginManager.IAPResult.IAP_RESULT_CANCEL);
            };

            IAPUtil.GetIAPInstance().onTransactionCompleted += (productId, quantity, transactionId, base64Receipt) =>
            {
                // Only the first completion event for a transaction id starts a server send;
                // repeats are ignored while the id is still pooled. LastIAPID is a single value,
                // so a later completion overwrites it.
                if (_IAPTransactionPool.IndexOf(transactionId) < 0)
                {
                    PluginManagerConst.LastIAPID = productId;
                    _IAPTransactionPool.Add(transactionId);
                    StartCoroutine(StartCommunicationWithCGS(base64Receipt));
                }
            };

            IAPUtil.GetIAPInstance().onTransactionFailed += (productId, errorMessage, errorCode) =>
            {
                OnEndTransaction();

                PluginManager.Instance.DoOnIAPFinish(productId, PluginManager.IAPResult.IAP_RESULT_FAIL);

                UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_IAP_FAILED"), string.Empty, MB_TYPE.MB_OK, null, true);
            };

            IAPUtil.GetIAPInstance().onProductsValidated += (change) =>
            {
                Logger.Debug("onProductsValidated - isChange : " + change);
                // Every validation event restarts store processing, whether or not the product set
                // changed.
                IAPUtil.GetIAPInstance().StartProcessing(); //start to refresh transaction
            };
        }
	}

	private void OnEndTransaction()
	{
		_transactionActive = false;
		CloseWaitingMessageBox();
	}

	public void OpenIapUI()
	{
		RefreshIapInfo(true);
	}

	public void RefreshIapInfo(bool isOpenUI = false)
	{
		// Multicast delegate: when isOpenUI is true, both handlers run on the same reply, the
		// refresh first and then the UI opening.
		SydanoDelegateType.void_delegate_BnMessage callback = OnRefreshIapInfoCGSReponse;
		if(isOpenUI)
		{
			callback += OnOpenUICGSReponse;
		}

		SydanoClient.Instance().SendBnMessage(
			CGSGenerator.GetIapInfo(),
			callback
		);
	}

	private void OnRefreshIapInfoCGSReponse(BnMessage message)
	{
		Hashtable returnData = message.GetRecvReturnData();
		if(returnData != null)
		{
			PlayerAccountManager.Instance.accountInfo.ParseCgsResultForAccount(returnData);
			UpdateIapData(returnData["iap_items"] as ArrayList);
		}
	}

	private void UpdateIapData(ArrayList itemArray)
	{
		IAPDataObject iapDataObj = 
			EWDataManager.Instance.GetDataFromCache<IAPDataObject>("JsonData/IAPData");
		if(itemArray != null)
		{
			// Each element must be a Hashtable, and "prime_hc" and "limit_time" must be boxed
			// doubles for the casts to succeed. Ids missing from the local IAP data are logged and
			// skipped.
			foreach(Hashtable itemHt in itemArray)
			{
				IAPData data = iapDataObj.GetIapData(itemHt["id"].ToString());
                if(data == null){
                    Logger.Debug("Can't find iap data, product id : " + itemHt["id"].ToString());
                    continue;
                }
				if(itemHt.ContainsKey("prime_hc"))
				{
					data.PrimeHcCount = (int)((double)itemHt["prime_hc"]);
				}
				if(itemHt.ContainsKey("limit_time"))
				{
					data.SurplusTime = (int)((double)itemHt["limit_time"]);
				}
			}
		}
	}

	private void OnOpenUICGSReponse(BnMessage message)
	{
		if(message.IsMessageSuccess())
		{
			UIManager.Instance.OpenNodeOnTop("UIIAP");
		}
		else
		{
			UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(
				message.ErrorCode,
				UIMessageBoxManager.CGSErrorType.OK_ONLY,
				null,
				null
				);
		}
	}
	
	public bool IsValidated()
	{
        if (IAPUtil.GetIAPInstance().GetValidatedProductsCount() > 0)
        {
            return true;
        }
		return false;
	}
	
	public bool IsStoreEnable()
	{
        return IAPUtil.GetIAPInstance().IsEnabled();
	}

	public void BuyProduct(string productId)
	{
		// Ignored with no message when the store is disabled, no products are validated or a
		// transaction is already active.
		if(IsStoreEnable() && IsValidated() && !_transactionActive)
		{
			_waitingMessageBox =
				UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_WAITING"),
					string.Empty, MB_TYPE.MB_WAITING, null, true);
			_transactionActive = true;
			IAPDataObject iapDataObj = 
				EWDataManager.Instance.GetDataFromCache<IAPDataObject>("JsonData/IAPData");
			// The price is truncated to int for the trace event, so 4.99 is reported as 4.
			float price = iapDataObj.GetIapData(productId)._usePrice;

            IAPUtil.GetIAPInstance().StartTransaction(productId, 1);

			PluginManager.Instance.TraceOnEvent(productId,"IAP","IAP_PURCHASE_CLICKED",string.Empty,true,PluginManagerConst.MissionID,(int)price,new string[] { "iap_pack",productId});
		}
	}

	public void CloseWaitingMessageBox()
	{
		if(_waitingMessageBox != null)
		{
			UIMessageBoxManager.Instance.CloseMessageBox(_waitingMessageBox);
		}
	}
		
	public bool IsFristBuy()
	{
		return PlayerAccountManager.Instance.accountInfo.isFirstBuyIAP;
	}

	private IEnumerator StartCommunicationWithCGS(string base64Receipt)
	{
        Logger.Debug("StartCommunicationWithCGS - start, sydanoState : " + SydanoClient.Instance().CurrentSydanoState);
		// Waits one second a single time when not connected, then sends regardless of the
		// connection state.
		if(SydanoClient.Instance().CurrentSydanoState != SydanoCore.SydanoStates.GS_Connected)
		{
            Logger.Debug("StartCommunicationWithCGS - wait a moment, sydanoState : " + SydanoClient.Instance().CurrentSydanoState);
			yield return new WaitForSeconds(1);
		}

        SydanoClient.Instance().SendBnMessage(CGSGenerator.BuyIap(base64Receipt), (BnMessage message) =>
        {
			// The transaction ends as soon as any reply arrives. On success the store transaction
			// is finalized with the server's transaction_id, and the reward path runs only if that
			// id is still pooled, removing it. A null return shows a retry-capable error box
			// carrying the message.
			UIUtils.InvokeRegisteredHandlers(RefreshForVip);
            Logger.Debug("OnBuyIapCGSReponse : " + message.RecvPayload);
            OnEndTransaction();
            Hashtable returnData = message.GetRecvReturnData();

            if (returnData != null)
            {
                PluginManager.Instance.TraceCurrencyEvents(returnData, PluginManagerConst.LastIAPID, "IAP");
                IAPUtil.GetIAPInstance().FinalizeTransaction(returnData["transaction_id"].ToString());

                if (_IAPTransactionPool.Contains(returnData["transaction_id"].ToString()))
                {
                    _IAPTransactionPool.Remove(returnData["transaction_id"].ToString());
                    UpdateIapData(returnData["iap_items"] as ArrayList);
                    PlayerAccountManager.Instance.accountInfo.ParseCgsResultForAccount(returnData);
                    
                    Logger.Debug("show iap success message box");
                    UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_IAP_SUCCESS"), string.Empty, MB_TYPE.MB_OK, null, true);
					UIUtils.InvokeRegisteredHandlers(RefreshForVip);
                    PluginManager.Instance.DoOnIAPFinish(returnData["iap_id"].ToString(), PluginManager.IAPResult.IAP_RESULT_SUCCESS);
                }
                else
                {
                    UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_IAP_DUPLICATE"), string.Empty, MB_TYPE.MB_OK, null, true);
                }
            }
            else
            {
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(
                    message.ErrorCode,
                    UIMessageBoxManager.CGSErrorType.RETRY_OK,
                    message
                );
            }
        });

        // Logged right after the request is queued, before the reply is handled.
        Logger.Debug("StartCommunicationWithCGS - end, sydanoState : " + SydanoClient.Instance().CurrentSydanoState);
    }
}

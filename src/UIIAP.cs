/*
 * Drives the in-app purchase page, which shows VIP progress and a scrollable list of purchase
 * items built from cached IAP data. On the first open, OnOpenNode resolves child nodes and loads
 * the item prefab. On every open it lifts the currency bar above this panel, fills the VIP area
 * and the list, and subscribes to IAPManager.RefreshForVip so that event refreshes both.
 * OnCloseNode undoes the subscription, bar settings and list. Button handlers open the VIP node, a
 * video, an offerwall or more apps, and check plugin readiness for videos and more apps.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 内购页面
/// </summary>
public class UIIAP : UINodeDelegate
{
	/// <summary>
	/// Nested logger registered under the name UIIAP.
	/// </summary>
	public class Logger : LoggerSingleton<Logger>
	{
		public Logger()
		{
			SetLoggerName("UIIAP");
		}
	}

    // fields
    private GameObject _notVipTipsNode;
    private GameObject _vipTipsNode;

    private UILabel _vipTipsTitleLabel;
    private UILabel _vipTipsLabel;

    private UIProgressBar _vipProgressBar;

    private UIScrollView _iapScrollView;
    private UIGrid _iapGrid;

    private GameObject _iapItemPrefab;

    /// <summary>
    /// Set on the first open so child lookups and the prefab load run only once per instance.
    /// </summary>
    private bool _isInitialized;

	// virtual function
	public override void OnOpenNode()
	{
        string uiName = UIManager.Instance.CurrentOpenNodeName;
        // The tracking event records whichever node name the UI manager reports as current when
        // this page opens.
        PluginManager.Instance.TraceOnEvent(uiName, "IAP", "IAP_ADD_CURRENCY_CLICKED", string.Empty, true, PluginManagerConst.MissionID);

        ManagerEventDispatcher.SendCommonMsg("UIWORLDMAP_UPDATE_FIRE", false);

        if(!this._isInitialized) {
            this._isInitialized = true;

            this._notVipTipsNode = base.transform.FindChild("node_not_vip").gameObject;
            this._vipTipsNode = base.transform.FindChild("node_vip").gameObject;

            this._vipTipsTitleLabel = base.transform.FindChild("node_vip/label_vip_title").GetComponent<UILabel>();
            this._vipTipsLabel = base.transform.FindChild("node_vip/label_tips").GetComponent<UILabel>();

            this._vipProgressBar = base.transform.FindChild("node_vip/progress_bar").GetComponent<UIProgressBar>();

            this._iapScrollView = base.transform.FindChild("scroll_view").GetComponent<UIScrollView>();
            this._iapGrid = base.transform.FindChild("scroll_view/grid").GetComponent<UIGrid>();

            this._iapItemPrefab = EWDataManager.Instance.LoadData("Assets/UI/UINodes/UIIAPItem.prefab") as GameObject;
        }

        // Hides the currency bar's buttons and places the bar one depth above this panel, so panel
        // depth 10 gives 11. OnCloseNode restores the show-all style and the default depth.
        UICurrencyBar.Instance.DisplayStyle = UICurrencyBar.Styles.HideAllButton;
        UIPanel panel = this.GetComponent<UIPanel>();
        UICurrencyBar.Instance.SetMinimunPanelDepth(panel.depth + 1);

		this.RefreshVip();
        
        this._iapScrollView.gameObject.SetActive(true);
        this.RefreshIapList();

        // Added on each open and removed in OnCloseNode; two opens without a close in between
        // would add the handler twice and refresh twice per event.
        IAPManager.RefreshForVip += this.RefreshForIapCallback;

        PluginManager.Instance.ShowPHWindow("bank_launch", false);
    }
	
	public override void OnCloseNode()
	{
        IAPManager.RefreshForVip -= this.RefreshForIapCallback;

        // Empties the grid built by RefreshIapList before the base close logic runs.
        UIUtils.ClearGirdList(this._iapGrid);

		base.OnCloseNode();

        UICurrencyBar.Instance.DisplayStyle = UICurrencyBar.Styles.ShowAllButton;
         
        UICurrencyBar.Instance.SetMinimunPanelDepth(UICurrencyBar.defaultPanelDepth);

        PluginManager.Instance.ShowPHWindow("bank_close", false);

        ManagerEventDispatcher.SendCommonMsg("UIWORLDMAP_UPDATE_FIRE", true);
	}

	// message handler
	private void Message_button_close()
	{
        UIManager.Instance.CloseTopNode(UIManagerConsts.UINodeNameConst.UINODE_NAME_UIIAP);
	}

	private void Message_button_vip_benifits()
	{
        UIManager.Instance.OpenNodeOnTop(UIManagerConsts.UINodeNameConst.UINODE_NAME_UIVIP);
	}

	private void Message_button_watch_video()
	{
        // When no video is ready, an OK box appears and ShowVideo is not called.
        if(!PluginManager.Instance.IsVideoReady()) {
            UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_VIDEO_IS_NOT_READY"), string.Empty, MB_TYPE.MB_OK);
            return;
        }

        PluginManager.Instance.ShowVideo();
	}

	private void Message_button_more_video()
	{
        // Background music for video and sound effects are turned off before the offerwall opens;
        // nothing in this method turns them back on.
        SoundManager.Instance.EnableBGMForVideo = false;
        SoundManager.Instance.EnableSFX = false;
		global::Zenmetor.TrialPay.OpenOfferwall();
	}
	
	private void Message_button_more_apps()
	{
		if(!PluginManager.Instance.IsMoreAppsReady()) {
            UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_VIDEO_IS_NOT_READY"), string.Empty, MB_TYPE.MB_OK);
			return;
		}

		PluginManager.Instance.ShowMoreApps();
	}

    // others
    private void RefreshIapList()
    {
        // Returns early while the node is inactive, so a refresh reaching a hidden page builds
        // nothing.
        if(!this.gameObject.activeSelf) {
            return;
        }

        // The grid is emptied first, so each call rebuilds the whole list instead of adding to it.
        UIUtils.ClearGirdList(this._iapGrid);
        IAPFristDataObject iapFrist = EWDataManager.Instance.GetDataFromCache<IAPFristDataObject>("JsonData/IAPFirstData");
        IAPDataObject iapData = EWDataManager.Instance.GetDataFromCache<IAPDataObject>("JsonData/IAPData");

        GameObject iapObject = null;
        UIIAPItem iapItem = null;

        //广告
        if (GlobalConfigManager.Instance.GetBool("enable_iap_ad_image"))
        {
            iapObject = NGUITools.AddChild(this._iapGrid.gameObject, this._iapItemPrefab);
            iapItem = iapObject.GetComponent<UIIAPItem>();
            // The banner slot shows the first-purchase offer while IsFristBuy is true, and the
            // configured ad image path after that.
            if (IAPManager.Instance.IsFristBuy())
            {
                iapItem.Init(this, _iapScrollView, "firstIap", iapFrist.GetIapFristData());
            }
            else
            {
               
                iapItem.Init(this, _iapScrollView, "ad", GlobalConfigManager.Instance.GetString("iap_ad_image_path"));
            }
        }
        
        
        List<IAPData> dataSortList = iapData.GetSortedList();
        foreach 
            (IAPData data in dataSortList) {
            if (data._isVisable)
            {
                // Skips time-limited items with no SurplusTime left: limit 3 with 0 left hides the
                // item, while limit 0 shows it whenever _isVisable is set.
                if (data._limitTime > 0 && data.SurplusTime == 0)
                {
                    continue;
                }

                iapObject = NGUITools.AddChild(this._iapGrid.gameObject, this._iapItemPrefab);
                iapItem = iapObject.GetComponent<UIIAPItem>();
                iapItem.Init(this, _iapScrollView, data._iapIdIos, data);
            }
        }

        // Reposition lays out the newly added children, and ResetPosition returns the scroll view
        // to its start.
        this._iapGrid.Reposition();
        this._iapScrollView.ResetPosition();
    }


    public void RefreshVip()
    {
       
        if(!this.gameObject.activeSelf) {
            return;
        }

		// A level of zero or below shows the non-VIP node; any higher level shows the VIP node
		// with its level, progress bar and tips.
		if(VIPManager.Instance.GetVipLevel() <= 0) {
			this._notVipTipsNode.SetActive(true);
			this._vipTipsNode.SetActive(false);
		} else {
			this._notVipTipsNode.SetActive(false);
			this._vipTipsNode.SetActive(true);

			this._vipTipsTitleLabel.text = VIPManager.Instance.GetVipLevel().ToString();
			this._vipProgressBar.value = VIPManager.Instance.GetCurrentVipPercentage();

			// At max level the tips show IDS_VIP_LEVEL_MAX with the gradient on. Below it,
			// IDS_VIP_TIPS is formatted with the remaining amount and the next level, with the
			// gradient off.
			if(VIPManager.Instance.GetVipLevel() >= VIPManager.Instance.GetMaxLevel()) {
				this._vipTipsLabel.text = Localization.instance.Get("IDS_VIP_LEVEL_MAX");
                _vipTipsLabel.applyGradient = true;
			} else {
                _vipTipsLabel.applyGradient = false;
				this._vipTipsLabel.text = string.Format(Localization.instance.Get("IDS_VIP_TIPS"), VIPManager.Instance.GetCurrentVipSurplus(), VIPManager.Instance.GetNextVipLevel());
			}
		}
	}

    /// <summary>
    /// Handler for IAPManager.RefreshForVip, subscribed only between OnOpenNode and OnCloseNode.
    /// </summary>
    public void RefreshForIapCallback()
    {
        //刷新vip，刷新商城,刷新首冲
        this.RefreshVip();
        this.RefreshIapList();
    }
}

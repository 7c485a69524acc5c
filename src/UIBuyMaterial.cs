/*
 * Popup for buying materials queued in the shared BuyMaterialManager, either one material with its
 * price or every queued material at once. Awake caches child widgets by fixed hierarchy paths.
 * OnOpenNode registers for the new-purchase event and picks the panel from buyOneState. Obtain
 * shifts the single panel left and fills mission slots sorted by chapter and story order. Clicking
 * a playable mission opens the world map, while a locked one flashes a fading notice. The buy
 * handlers compare account HC with the manager's current cost before calling DoBuyCgs. Closing
 * clears loaded textures and unregisters events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIBuyMaterial : UINodeDelegate {
	/// <summary>
	/// Widgets for one bulk-purchase slot, all found under the slot root: the root's own texture, a
	/// BGSprite background and a NameAndCountLabel.
	/// </summary>
	public class BuyAllMaterialInfo
	{
		public UITexture _texture;
		public UISprite _bgSprite;
		public UILabel _countLabel;
		
		public BuyAllMaterialInfo(Transform rootTrans)
		{
			_texture = rootTrans.GetComponent<UITexture>();
			_bgSprite = rootTrans.FindChild("BGSprite").GetComponent<UISprite>();
			_countLabel = rootTrans.FindChild("NameAndCountLabel").GetComponent<UILabel>();
		}
	}

	private GameObject _buyMatRoot;
	private GameObject _buyAllRoot;
	private GameObject _matObtainRoot;
	private int _matWantToBuy;
	
	private UIWidget _missionLockedWidget;
	// 控件
	private GameObject _buyAllMenu;
	private UILabel _buyAllButtonPrice;
	private UIButton _buyMaterialButton;
	private UIButton _obtainButton;
	private UISprite _buyMatBGSprite;
	private UITexture _buyMatTexture;
	private UILabel _buyMatName;
	private UILabel _buyMatPrice;
	private UILabel _buyMatInfo;
	private GameObject _leftPos;
	
	private MissionInfo[] missionsInfo;
	private UIGrid _missionsGrid;
	private BuyAllMaterialInfo[] _buyAllMaterials;
	
	/// <summary>
	/// Buy-button position read from the layout in Init. ShowBuyOneUI restores it after centring
	/// the button for items without an Obtain option.
	/// </summary>
	private Vector3 _buyMaterialButtonPos = Vector3.zero;
	
	private void Awake()
	{
		Init();
	}
	private void Init()
	{
		Transform t = transform;
		_buyMatRoot = t.FindChild("BuyItem").gameObject;
		_buyAllRoot = t.FindChild("BuyAllMaterials").gameObject;
		_matObtainRoot = t.FindChild("MatObtain").gameObject;
		_missionLockedWidget = t.Find("MatObtain/PanelList/MissionLocked").gameObject.GetComponent<UIWidget>();
		_missionsGrid = t.Find("MatObtain/PanelList/Grid").gameObject.GetComponent<UIGrid>();

		_missionsGrid = t.Find("MatObtain/PanelList/Grid").gameObject.GetComponent<UIGrid>();
		// One MissionInfo per grid child, in hierarchy order. The number of these slots caps how
		// many drop missions can be listed.
		missionsInfo = new MissionInfo[_missionsGrid.transform.childCount];
		int missionIndex = 0;
		foreach (Transform missionTransform in _missionsGrid.transform)
		{
			missionsInfo[missionIndex++] = new MissionInfo(missionTransform.gameObject);
		}
		
		_obtainButton = t.Find("BuyItem/Mat/Obtain").GetComponent<UIButton>();
		_buyMaterialButton =  t.FindChild("BuyItem/Mat/BuyMaterialButton").GetComponent<UIButton>();
		if (_buyMaterialButtonPos == Vector3.zero) 
		{
			_buyMaterialButtonPos = _buyMaterialButton.transform.localPosition;
		}
		_buyMatBGSprite = t.FindChild("BuyItem/Mat/MaterialBG").GetComponent<UISprite>();
		_buyMatTexture = t.Find("BuyItem/Mat/MaterialBG/MaterialTexture").GetComponent<UITexture>();
		_buyMatName = t.Find("BuyItem/Mat/LabelMat").GetComponent<UILabel>();
		_buyMatInfo = t.Find("BuyItem/Mat/LabelContent").GetComponent<UILabel>();
		_buyMatPrice = t.Find("BuyItem/Mat/BuyMaterialButton/LabelPrice").GetComponent<UILabel>();
		_leftPos = t.FindChild("leftPos").gameObject;
		
		_buyAllMenu = t.Find("BuyAllMaterials").gameObject;
		_buyAllButtonPrice = t.Find("BuyAllMaterials/ConfirmBuyAll/Label").GetComponent<UILabel>();
		Transform allMaterialGridTransform = t.FindChild("BuyAllMaterials/ContentBG");
		// The bulk panel has a fixed number of slots, one per ContentBG child. ShowBuyAllUI fills
		// them in order, so toBuyList may hold no more material entries than this count.
		_buyAllMaterials = new BuyAllMaterialInfo[allMaterialGridTransform.childCount];
		missionIndex = 0;
		foreach (Transform missionTransform in allMaterialGridTransform)
		{
			_buyAllMaterials[missionIndex++] = new BuyAllMaterialInfo(missionTransform);
		}
	}

	#region 更新UI
	/// <summary>
	/// Shows exactly one of the two purchase panels. The obtain panel always starts hidden, and
	/// only Message_Obtain reveals it.
	/// </summary>
	private void RefreshUI()
	{
		if (SingletonPtr<BuyMaterialManager>.Instance.buyOneState)
		{
			NGUITools.SetActive(_buyMatRoot, true);
			NGUITools.SetActive(_buyAllRoot, false);
			NGUITools.SetActive(_matObtainRoot, false);
			ShowBuyOneUI();
		}
		else
		{
			NGUITools.SetActive(_buyMatRoot, false);
			NGUITools.SetActive(_buyAllRoot, true);
			NGUITools.SetActive(_matObtainRoot, false);
			ShowBuyAllUI();
		}
	}
	
	private void ShowBuyOneUI()
	{
		// Sets x back to 0 because ShowObtainUI moves this panel to leftPos.
		Vector3 buyItemPos = _buyMatRoot.transform.localPosition;
		buyItemPos.x = 0.0f;
		_buyMatRoot.transform.localPosition = buyItemPos; 
		_obtainButton.isEnabled = true;
		// Single mode reads only the first toBuyList entry. An entry of any other type leaves the
		// panel contents unchanged.
		BuyMaterialManager.MaterialBuyInfo matBuyInfo = SingletonPtr<BuyMaterialManager>.Instance.toBuyList[0] as BuyMaterialManager.MaterialBuyInfo;
		if (matBuyInfo != null)
		{
			ItemDisplayDataList itemList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
			ItemDisplayData itemData = itemList.GetItemDisplayData(matBuyInfo.matId);
			if (itemData != null)
			{
				_buyMatBGSprite.spriteName = UIUtils.GetItemBgSpriteName(itemData.itemRareLevel)	;
				_buyMatTexture.mainTexture = EWDataManager.Instance.LoadData(itemData.GetIconPath()) as Texture2D;
				_buyMatName.text = Localization.instance.Get(itemData.nameId);
				_buyMatName.color = UIUtils.GetColorForRareLevel(itemData.itemRareLevel);
			}
			_buyMatInfo.text = string.Format("x{0}", matBuyInfo.needBuyMatCount);
			_buyMatPrice.text = string.Format("{0}", matBuyInfo.NeedHcCount);
			
			// Obtain is hidden and the buy button centred when the item has no display data or an
			// empty, non-null story list. A null story list still shows Obtain.
			if (itemData == null || (itemData.storys != null && itemData.storys.Count == 0))
			{
				NGUITools.SetActive(_obtainButton.gameObject, false);
				Vector3 buyButtonPos = _buyMaterialButton.transform.localPosition;
				buyButtonPos.x = 0.0f;
				_buyMaterialButton.transform.localPosition = buyButtonPos;	
			}
			else
			{
				NGUITools.SetActive(_obtainButton.gameObject, true);
				// Puts the button back at the position captured in Init, undoing any earlier
				// centring.
				_buyMaterialButton.transform.localPosition = _buyMaterialButtonPos;	
			}
		}
	}
	
	private void ShowBuyAllUI()
	{
		_buyAllMenu.SetActive(true);
		ItemDisplayDataList itemList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
		int itemCount = 0;
		ArrayList toBuyList = SingletonPtr<BuyMaterialManager>.Instance.toBuyList;
		// Entries that are not MaterialBuyInfo are skipped without using a slot, so itemCount can
		// fall behind i.
		for (int i=0; i<toBuyList.Count; i++)
		{
			BuyMaterialManager.MaterialBuyInfo matBuyInfo = toBuyList[i] as BuyMaterialManager.MaterialBuyInfo;
			if (matBuyInfo != null)
			{
				ItemDisplayData itemData = itemList.GetItemDisplayData(matBuyInfo.matId);
				_buyAllMaterials[itemCount]._texture.cachedGameObject.SetActive(true);
				// Every queued material id must have display data here, since itemData is used
				// without a check.
				_buyAllMaterials[itemCount]._texture.mainTexture = EWDataManager.Instance.LoadData(itemData.GetIconPath()) as Texture2D;
				_buyAllMaterials[itemCount]._bgSprite.spriteName = UIUtils.GetItemBgSpriteName(itemData.itemRareLevel);
				string itemNameStr = Localization.instance.Get(itemData.nameId);
				_buyAllMaterials[itemCount]._countLabel.text = string.Format("{0} X {1}", itemNameStr, matBuyInfo.needBuyMatCount);
				itemCount++;
			}
		}
		// Hides the leftover slots. For example, with 2 materials and 5 slots, slots 2 to 4 are
		// hidden.
		for (; itemCount<_buyAllMaterials.Length; itemCount++)
		{
			_buyAllMaterials[itemCount]._texture.cachedGameObject.SetActive(false);
		}
		// The price comes from GetCurNeedHc, which is the same value the buy handlers compare
		// against HC.
		_buyAllButtonPrice.text = SingletonPtr<BuyMaterialManager>.Instance.GetCurNeedHc().ToString();
	}
	
	private void ShowObtainUI()
	{
		// Uses the same first entry as ShowBuyOneUI, and expects both buyInfo and its display data
		// to be non-null.
		BuyMaterialManager.MaterialBuyInfo buyInfo = SingletonPtr<BuyMaterialManager>.Instance.toBuyList[0] as BuyMaterialManager.MaterialBuyInfo;
		ItemDisplayDataList itemList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
		ItemDisplayData itemData = itemList.GetItemDisplayData(buyInfo.matId);
		NGUITools.SetActive(_matObtainRoot, true);
		NGUITools.SetActive(_missionLockedWidget.gameObject, false);
		// Moves the single-purchase panel to the leftPos marker. ShowBuyOneUI resets its x to 0
		// later.
		_buyMatRoot.transform.localPosition = _leftPos.transform.localPosition;
		
		List<string> storyIds = itemData.storys;
		if (storyIds != null && storyIds.Count > 1)
		{
			// Sorts the item's own story list in place, so the cached display data keeps this
			// order.
			storyIds.Sort(SortStroyIds);
		}
		
		for (int i = 0; i < missionsInfo.Length; i++)
		{
			MissionInfo missionInfo = missionsInfo[i];
			
			// Slot i shows story i. Stories beyond the slot count are not shown, and slots without
			// a story are hidden.
			if ((storyIds != null) && (i < storyIds.Count))
			{
				missionInfo.storyId = storyIds[i];
				PlayerStory storyInfo = PlayerTaskManager.Instance.GetPlayerStory(missionInfo.storyId);
				MissionDisplayData missionData = PlayerTaskManager.Instance.GetMissionDisplayData(storyInfo._missionID);
				List<PlayerChapter> chapterList = PlayerTaskManager.Instance.ChapterList;
				foreach (PlayerChapter chapter in chapterList)
				{
					if (chapter._id == storyInfo._chapterID)
					{
						break;
					}
				}
				
				missionInfo.rootObject.SetActive(true);
				missionInfo.chapterNameLabel.text = Localization.instance.Get("IDS_LEVEL_STAGE") + Localization.instance.Get(missionData._mapNameId);
				missionInfo.battleNameLabel.text = Localization.instance.Get(missionData._nameId);
				// Any state other than Locked counts as playable. OnClickMission reads canPlay to
				// choose between opening the map and showing the locked notice.
				missionInfo.canPlay = (storyInfo._state != PlayerStory.States.Locked);
				missionInfo.iconTexture.mainTexture = EWDataManager.Instance.LoadData(missionData._iconPath) as Texture2D;
				missionInfo.chapterNameLabel.color = missionInfo.canPlay ? MissionInfo.UnlockLabelColor : MissionInfo.LockLabelColor;
				missionInfo.battleNameLabel.color = missionInfo.canPlay ? MissionInfo.UnlockLabelColor : MissionInfo.LockLabelColor;
				// The handler is assigned rather than added, so repeated Obtain clicks do not
				// stack callbacks.
				UIEventListener.Get(missionInfo.rootObject).onClick = OnClickMission;
			}
			else
			{
				missionInfo.rootObject.SetActive(false);
			}
		}
	}
	
	// 	对故事线进行排序
	private static int SortStroyIds(string x, string y)
	{
		// Orders by chapter _order first, then by story _order within a chapter. For example,
		// chapter order 2 story order 5 sorts before chapter order 3 story order 0. A story or
		// chapter that cannot be found compares as equal.
		PlayerStory a = PlayerTaskManager.Instance.GetPlayerStory(x);
		PlayerStory b = PlayerTaskManager.Instance.GetPlayerStory(y);
		if (a == null || b == null)
		{
			return 0;
		}
		
		PlayerChapter chapterA = null;
		PlayerChapter chapterB = null;
		List<PlayerChapter> chapterList = PlayerTaskManager.Instance.ChapterList;
		foreach (PlayerChapter chapter in chapterList)
		{
			if (chapter._id == a._chapterID)
			{
				chapterA = chapter;
			}
			if (chapter._id == b._chapterID)
			{
				chapterB = chapter;
			}
		}

		if (chapterA == null || chapterB == null)
		{
			return 0;
		}
		if (chapterA._order > chapterB._order)
		{
			return 1;
		}
		else if (chapterA._order < chapterB._order)
		{
			return -1;
		}
		
		if (a._order > b._order)
		{
			return 1;
		}
		else if (a._order < b._order)
		{
			return -1;
		}
		
		return 0;
	}
	#endregion
	
	/// <summary>
	/// Shows the notice at full alpha for one second, then lowers alpha by the frame time each
	/// frame. The fade therefore takes about one more second before the widget is hidden.
	/// </summary>
	private IEnumerator ShowMissionLockedIndicator()
	{
		_missionLockedWidget.gameObject.SetActive(true);
		_missionLockedWidget.alpha = 1.0f;
		yield return new WaitForSeconds(1.0f);
		while (_missionLockedWidget.alpha > 0.0f)
		{
			_missionLockedWidget.alpha -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		_missionLockedWidget.gameObject.SetActive(false);
	}
	
	private void OnClickMission(GameObject go)
	{
		foreach (MissionInfo missionInfo in missionsInfo)
		{
			if (missionInfo.rootObject == go)
			{
				string storyId = missionInfo.storyId;
				if (missionInfo.canPlay)
				{
					// Opens the world map on that story, then closes this popup.
					UIManager.Instance.OpenUINode("UIWorldMap", UIWorldMap.OpenModes.OpenStory, storyId);
					CloseMe();
				}
				else
				{
					// Stops any running fade before restarting, so repeated clicks restart the
					// one-second hold rather than running two fades. Starting by name lets
					// StopCoroutine by name match it.
					StopCoroutine("ShowMissionLockedIndicator");
					StartCoroutine("ShowMissionLockedIndicator");
				}
				return;
			}
		}
	}
	
	/// <summary>
	/// Cached widgets plus per-refresh state for one mission slot. ShowObtainUI sets storyId and
	/// canPlay, and OnClickMission reads them.
	/// </summary>
	class MissionInfo
	{
		public GameObject rootObject;
		public UILabel chapterNameLabel;
		public UILabel battleNameLabel;
		public UITexture iconTexture;
		
		public MissionInfo(GameObject rootObject)
		{
			this.rootObject = rootObject;
			
			Transform t = rootObject.transform;
			
			chapterNameLabel = t.FindChild("LabelChapter").GetComponent<UILabel>();
			battleNameLabel = t.FindChild("LabelBattle").GetComponent<UILabel>();

			iconTexture = t.FindChild("Background/Texture").GetComponent<UITexture>();
		}
		
		public string storyId
		{
			get; set;
		}
		
		public bool canPlay
		{
			get; set;
		}
		
		public static Color UnlockLabelColor = new Color32(0xFF, 0xE9, 0xC5, 0xFF);
		public static Color LockLabelColor = Color.red;
	}
	
	#region 菜单按钮响应
	/// <summary>
	/// Called by the not-enough-HC box. OK opens UIIAP on top and closes this popup, and any other
	/// button leaves the popup open.
	/// </summary>
	private void OnBuyMoreHCCallback(ID_BUTTON buttonId)
	{
		if (buttonId == ID_BUTTON.ID_OK)
		{
			UIManager.Instance.OpenNodeOnTop("UIIAP");
			CloseMe();
		}
	}

	/// <summary>
	/// If the inventory is over its hard limit, shows the overflow box and sends no purchase. OK in
	/// that box only closes this popup.
	/// </summary>
	private void Message_BuyMaterialButton()
	{
		// 材料最大值判断
		if (PlayerAccountManager.Instance.accountInfo.IsInventoryExceedHardLimit())
		{
			UIMessageBoxManager.Instance.ShowInventoryOverflowMessageBox
				(
					delegate(ID_BUTTON buttonID)
					{
						if (buttonID == ID_BUTTON.ID_OK)
						{
							CloseMe();
						}
					},
					MB_TYPE.MB_OKCANCEL
				);
			return;
		}
		// fetch curHC，con hc 控制
		if (PlayerAccountManager.Instance.accountInfo.HCCount >= SingletonPtr<BuyMaterialManager>.Instance.GetCurNeedHc())
		{
			// Buying is allowed when HC exactly equals the cost, for example 50 HC for a 50 HC
			// order.
			SingletonPtr<BuyMaterialManager>.Instance.DoBuyCgs();
		}
		else
		{
			UIMessageBoxManager.Instance.ShowMessageBoxMoneyNotEnough(true, OnBuyMoreHCCallback);
		}
	}
	
	private void Message_ConfirmBuyAll()
	{
		// Same HC check and DoBuyCgs call as the single buy, but without the inventory limit
		// check.
		if (PlayerAccountManager.Instance.accountInfo.HCCount >= SingletonPtr<BuyMaterialManager>.Instance.GetCurNeedHc())
		{
			SingletonPtr<BuyMaterialManager>.Instance.DoBuyCgs();
		}
		else
		{
			UIMessageBoxManager.Instance.ShowMessageBoxMoneyNotEnough(true, OnBuyMoreHCCallback);
		}
	}
	
	private void Message_CloseBuyAll()
	{
		CloseMe();
	}
	
	private void Message_CloseBuyItem()
	{
		CloseMe();
	}
	
	private void Message_BgClose()
	{
		CloseMe();
	}
	
	private void Message_MatBack()
	{
		CloseMe();
	}
	private void Message_Obtain()
	{
		// Obtain stays disabled while the mission list is open. ShowBuyOneUI enables it again.
		_obtainButton.isEnabled = false;
		ShowObtainUI();
	}
	#endregion
	
	#region 事件响应
	private void CloseMe()
	{
		UIManager.Instance.CloseTopNode("UIBuyMaterial");
	}

	private void OnEventMessage(UIEventType type)
	{
		// Closes this popup when the new-buy-material event registered in OnOpenNode arrives.
		if (type == UIEventType._TYPE_ON_NEW_BUY_MATERIAL)
		{
			CloseMe();
		}
	}
	#endregion
	
	#region UINode
	public override void OnOpenNode()
	{
		// Paired with the UnRegObject call in OnCloseNode.
		UIEventManager.RegEventObject(UIEventType._TYPE_ON_NEW_BUY_MATERIAL, OnEventMessage, this);
		RefreshUI();
	}
	
	public override void OnCloseNode()
	{
		// Clears the icon textures in every slot so the closed popup no longer references them.
		_buyMatTexture.mainTexture = null;
		foreach (MissionInfo missionInfo in missionsInfo)
		{
			if (missionInfo != null)
				missionInfo.iconTexture.mainTexture = null;
		}
		foreach (BuyAllMaterialInfo allMatInfo in _buyAllMaterials)
		{
			if (allMatInfo != null)
				allMatInfo._texture.mainTexture = null;
		}
		
		UIEventManager.UnRegObject(this, UIEventType._TYPE_UNKOWN_);
		UIManager.Instance.CloseTopNode("UIBuyMaterial");
	}
	#endregion
}

/*
 * Cover page that lists the gacha cards available at the player's level. On open it builds one
 * card per sorted gacha item, reusing card objects cloned from the template. It starts a countdown
 * coroutine for each card whose free draw is cooling down, then lays the cards out after the frame
 * ends. Clicking a card stores its gacha id for the detail page, closes this node and opens that
 * page. LockButtons disables every button and card collider except one and later restores the
 * saved states; InitButtonCollidersStates runs after Init so the saved arrays match the card
 * count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIGachaCoverPage : UINodeDelegate
{
	/// <summary>
	/// Rebuilt on each open. Index i matches itemObjects[i] and the saved item collider state at i.
	/// </summary>
	private List<GachaCardItem> items = new List<GachaCardItem>();

	private GameObject itemsList;
	private GameObject gachaCardItemTemplate;
	/// <summary>
	/// Card objects are pooled across opens; ones beyond the current item count are deactivated,
	/// not destroyed.
	/// </summary>
	private List<GameObject> itemObjects = new List<GameObject>();

	private UIPanel contentPanel;

	/// <summary>
	/// Indexed in step with _lastButtonCollidersStates by LockButtons and
	/// InitButtonCollidersStates.
	/// </summary>
	public BoxCollider[] _allButtons;
	private bool[] _lastButtonCollidersStates;
	private bool[] _lastItemCollidersStates;

	// Use this for initialization
	void Awake()
	{
		itemsList = transform.FindChild("CardList/ScrollView/Grid").gameObject;
		gachaCardItemTemplate = transform.FindChild("CardList/ScrollView/Grid/GachaCardItem").gameObject;	
		contentPanel = transform.FindChild("CardList/ScrollView").gameObject.GetComponent<UIPanel>();
	}

	public override void OnOpenNode()
	{
		base.OnOpenNode();

		Init();
		InitButtonCollidersStates();

		Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnOpenGachaCoverPage);
	}

	public override void OnCloseNode()
	{
		Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnCloseGachaCoverPage);

		// Stopping by name ends every UpdateNextFreeTimer started by this behaviour before the
		// cards are released.
		StopCoroutine("UpdateNextFreeTimer");

		for (int i = 0; i < items.Count; i++)
		{
			items[i].OnCloseNode();
		}

		items.Clear();

		PluginManager.Instance.MoPubRequest("GachaCoverClose");
		base.OnCloseNode();
	}

	private void Init()
	{
		items.Clear();

		List<GachaItem> gachaItems = GetSortedGachaItems();

		int i = 0;
		for (; i < gachaItems.Count; i++)
		{
			GameObject itemObj = null;

			if (i < itemObjects.Count)
			{
				itemObj = itemObjects[i];
			}
			else
			{
				itemObj = NGUITools.AddChild(itemsList, gachaCardItemTemplate);
				itemObjects.Add(itemObj);
			}

			itemObj.SetActive(true);

			// A fresh wrapper is built even for a reused object, so its child components are
			// looked up again.
			GachaCardItem item = new GachaCardItem(itemObj);

			// A null entry stands for an ad slot.
			if (gachaItems[i] == null)
			{
				item.ShowAd();
			}
			else
			{
				// Assigning rather than adding the handler keeps reused objects from stacking
				// duplicate click callbacks.
				UIEventListener.Get(item.clickableCollider.gameObject).onClick = OnClickItemCallback;

				item.content = gachaItems[i];
				item.RefreshBasicInfo();
				item.RefreshCurrencyInfo();

				// Only cards with free draws left and a running cooldown get a timer.
				if (gachaItems[i]._freeDrawMax > gachaItems[i]._alreadyFreeDrawCount)
				{
					if (gachaItems[i].GetRemainingSecToNextFree().TotalSeconds > 0)
					{
						StartCoroutine("UpdateNextFreeTimer", item);
					}
				}
			}

			items.Add(item);
		}

		while(i < itemObjects.Count)
			itemObjects[i++].SetActive(false);

		// The template sits inside the grid itself, so it is hidden once cloning is done.
		gachaCardItemTemplate.SetActive(false);

		StartCoroutine(AlignItems());
	}

	private IEnumerator AlignItems()
	{
		// Updating anchors and waiting for the end of the frame lets the clip region report its
		// final width.
		contentPanel.UpdateAnchors();
		yield return new WaitForEndOfFrame();

		float panelWidth = contentPanel.finalClipRegion.z;
		float itemWidth = items[0].itemWidth;

		float gap = 0.0f;

		// Up to three cards split the whole width. For example, panel 900 and three cards of 200
		// give (900-600)/3 = 100, placing them at 50, 350 and 650. With more cards the gap is
		// sized for three cards and four gaps, and is clamped at zero.
		if (items.Count <= 3)
		{
			gap = (panelWidth - itemWidth * items.Count) / items.Count;
		}
		else
		{
			int max = 3;
			gap = (panelWidth - (itemWidth * max)) / (max+1);
			gap = Mathf.Max(0, gap);
		}

		float xPos = gap/2;
		
		foreach (GachaCardItem item in items)
		{
			item.rootWidget.transform.localPosition = new Vector3(xPos, 0, 0);
			xPos += item.itemWidth + gap;
		}
	}

	private List<GachaItem> GetSortedGachaItems()
	{
		List<GachaItem> sortedGachaItems = new List<GachaItem>();

		List<GachaItem> lvlGachaItems = GachaManager.Instance.GetGachaItemsListByLevel(PlayerAccountManager.Instance.accountInfo.curRoleInfo.level);

		GachaItem specialItem = null;

		// Non-special items keep the level list's order, the first special item is moved to the
		// front, and later special items are left out.
		foreach (GachaItem item in lvlGachaItems)
		{
			if (!item._isSpecial)
				sortedGachaItems.Add(item);
			else if (specialItem == null)
				specialItem = item;
		}

		if (specialItem != null)
		{
			sortedGachaItems.Insert(0, specialItem);
		}

		bool showAd = false;

		if (showAd && specialItem == null)
		{
			sortedGachaItems.Insert(0, null);
		}

		return sortedGachaItems;
	}

	/// <summary>
	/// Refreshes the card's free indicator every second. Once a free draw is available it redraws
	/// the currency info and stops.
	/// </summary>
	private IEnumerator UpdateNextFreeTimer(GachaCardItem item)
	{
		while (true)
		{
			item.SetFreeIndicatorLabel(GachaUtils.GetFreeIndicatorString(item.content));

			if (item.content.CanBuyForFreeNow()) {
				item.RefreshCurrencyInfo ();
				yield break;
			}

			yield return new WaitForSeconds(1f);
		}
	}

	private void OnClickItemCallback(GameObject go)
	{
		GachaCardItem itemFind = null;

		// Finds the clicked card by matching the sender against each card's collider object.
		for (int i = 0; i < items.Count; i++)
		{
			if (go == items[i].clickableCollider.gameObject)
			{
				itemFind = items[i];
				break;
			}
		}

		if (itemFind == null)
		{
			LoggerSingleton<AppLogger>.Error("[GachaCover] Failed to find clicked GachaCardItem!");
			return;
		}

		UIGachaDetailPage.GachaItemId = itemFind.content._id;

		if (itemFind.content == null)
			// coming soon
		{
			return;
		}

		CloseNode();
		UIManager.Instance.OpenUINode("UIGachaDetailPage");
	}

	/// <summary>
	/// With bLockAll, saves every button and card collider state. It then enables only the button
	/// named exceptButtonName, and only when exceptItemIndex is negative, or else the card at
	/// exceptItemIndex, returning the enabled object's transform. With bLockAll false it restores
	/// the saved states. For example, exceptItemIndex 1 leaves only the second card clickable.
	/// </summary>
	public Transform LockButtons(bool bLockAll, int exceptItemIndex = -1, string exceptButtonName = "")
	{
		Transform exceptTransform = null;

		if (bLockAll)
		{
			for (int i = 0; i < _allButtons.Length; i++)
			{
				_lastButtonCollidersStates[i] = _allButtons[i].enabled;

				bool b = (exceptItemIndex < 0 && _allButtons[i].transform.name == exceptButtonName);
				_allButtons[i].enabled = b;

				UIButton button = _allButtons[i].transform.GetComponent<UIButton>();

				if (button)
				{
					button.SetState(b? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
				}

				if (b)
				{
					exceptTransform = _allButtons[i].transform;
				}
			}

			for (int i = 0; i < items.Count; i++)
			{
				BoxCollider collider = items[i].clickableCollider;

				_lastItemCollidersStates[i] = collider.enabled;

				collider.enabled = (i == exceptItemIndex);

				if (collider.enabled)
				{
					exceptTransform = collider.transform;
				}
			}
		}
		else
		{
			for (int i = 0; i < _allButtons.Length; i++)
			{
				bool b = _lastButtonCollidersStates[i];

				_allButtons[i].enabled = b;

				UIButton button = _allButtons[i].transform.GetComponent<UIButton>();

				if (button)
				{
					button.SetState(b? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
				}
			}

			// Restores by the saved array's length, which InitButtonCollidersStates sized to the
			// card count at open.
			for (int i = 0; i < _lastItemCollidersStates.Length; i++)
			{
				items[i].clickableCollider.enabled = _lastItemCollidersStates[i];
			}
		}

		return exceptTransform;
	}

	/// <summary>
	/// Snapshots the current button and card collider states so a restoring LockButtons call has
	/// values even if no lock happened first.
	/// </summary>
	private void InitButtonCollidersStates()
	{
		_lastButtonCollidersStates = new bool[_allButtons.Length];

		for (int i = 0; i < _allButtons.Length; i++)
		{
			_lastButtonCollidersStates[i] = _allButtons[i].enabled;
		}

		_lastItemCollidersStates = new bool[items.Count];

		for (int i = 0; i < _lastItemCollidersStates.Length; i++)
		{
			_lastItemCollidersStates[i] = items[i].clickableCollider.enabled;
		}
	}

	#region Message Region

	void Message_Close()
	{
		// After closing, the back sound plays and the town HUD node is reopened.
		CloseNode();

		SoundManager.Instance.PlaySoundEffect("sfx_menu_back");

		UIManager.Instance.OpenTownhudUINode("GachaCoverPage");
	}

	#endregion
}

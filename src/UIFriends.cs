/*
 * Drives the friends screen, which has two tabs: the player's friend list and an add-friends view
 * showing recommended players or search results. Both tabs render through one pooled routine that
 * reuses rows cloned from a hidden template. It maps each row's GameObject to its item, so click
 * and add-button messages can reach the FriendInfo. Recommendations are fetched once per opening,
 * and the friend table is redrawn only when needRefreshMyFriends is set. Clicking a row fetches
 * and caches player details, hides the main container and opens a detail node whose close callback
 * restores it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIFriends : UINodeDelegate 
{
	private UIButton myFriendsTabButton;
    private UIButton addFriendsTabButton;
    private UIButton curSelectedTabButton;

    private UILabel vipLable;
    private UILabel friendsCountLabel;
    private TweenAlpha countLabelTweener;

    private UIWidget myFriendsContainer;
    private UILabel myFriendsHintLabel;
    private UITable myFriendsTable;
    /// <summary>
    /// Set on open and after invite errors that resync the friend list; SwitchContent consumes it
    /// when the my-friends tab is shown.
    /// </summary>
    private bool needRefreshMyFriends = true;

    private UIWidget addFriendsContainer;
    private UIScrollView addFriendsScrollView;
    private UILabel addFriendsHintLabel;
    private UITable addFriendsTable;
    private UIInput searchInput;
    private Animation searchLabelAnim;
    /// <summary>
    /// Blocks repeat searches for the same keyword; cleared on open and whenever the my-friends tab
    /// is shown.
    /// </summary>
    private string lastSearchedKeyword = string.Empty;
    private UILabel indicateLabel;

    private GameObject container;
    private UIPlayerDetail playerDetail;

    private UIFriendItem friendItemTemplate;
    /// <summary>
    /// Pools grow as needed and never shrink, so row objects survive closing and are reused by
    /// index; the maps are rebuilt on each fill and cleared on close.
    /// </summary>
    private List<UIFriendItem> myFriendItemsPool = new List<UIFriendItem>();
    private Dictionary<GameObject, UIFriendItem> myFriendsObjMap = new Dictionary<GameObject, UIFriendItem>();
    private List<UIFriendItem> addFriendItemsPool = new List<UIFriendItem>();
    private Dictionary<GameObject, UIFriendItem> addFriendsObjMap = new Dictionary<GameObject, UIFriendItem>();

    private UILabel floatingHintLabel;
    /// <summary>
    /// Null means not yet fetched, and TabButtonClicked requests it from the server in that case.
    /// </summary>
    private List<FriendInfo> recommendedFriends;

    /// <summary>
    /// Player detail responses keyed by player id, kept until the node closes so that reopening a
    /// player sends no request.
    /// </summary>
    private Dictionary<string, Hashtable> cachedPlayersInfo = new Dictionary<string, Hashtable>();
    /// <summary>
    /// Id of the player whose detail is open; empty when none, and checked when the detail closes.
    /// </summary>
    private string curSelectedPlayerId = string.Empty;

    //error code
    private static int MyFriendCountExceedLimitCode = 1150;
    /// <summary>
    /// Either code makes InviteFriend resync the local friend list from the error response.
    /// </summary>
    private static int PlayerIsAlreadyMyFriendCode = 1152;

    #region MyMonoBehaviourMethods

	private void Awake()
    {
        Transform ts = transform;
        container = ts.FindChild("Container").gameObject;
        myFriendsTabButton = ts.FindChild("Container/Tabs/MyFriends").GetComponent<UIButton>();
        addFriendsTabButton = ts.FindChild("Container/Tabs/AddFriends").GetComponent<UIButton>();
        vipLable = ts.FindChild("Container/VIPBG/VIPLabel").GetComponent<UILabel>();
        friendsCountLabel = ts.FindChild("Container/FriendsCountLabel").GetComponent<UILabel>();
        countLabelTweener = friendsCountLabel.GetComponent<TweenAlpha>();
        // The alpha tween stays off until UpdateFriendCount finds the list full.
        countLabelTweener.enabled = false;

        myFriendsContainer = transform.FindChild("Container/Contents/MyFriendsContainer").GetComponent<UIWidget>();
        myFriendsHintLabel = transform.FindChild("Container/Contents/MyFriendsContainer/BGBoard/HintLabel").GetComponent<UILabel>();
        myFriendsTable = transform.FindChild("Container/Contents/MyFriendsContainer/MyFriendsPanel/Table").GetComponent<UITable>();

        addFriendsContainer = ts.FindChild("Container/Contents/AddFriendsContainer").GetComponent<UIWidget>();
        addFriendsScrollView = ts.FindChild("Container/Contents/AddFriendsContainer/AddFriendsPanel").GetComponent<UIScrollView>();
        addFriendsHintLabel = ts.FindChild("Container/Contents/AddFriendsContainer/BGBoard/HintLabel").GetComponent<UILabel>();
        addFriendsTable = ts.FindChild("Container/Contents/AddFriendsContainer/AddFriendsPanel/Table").GetComponent<UITable>();
        searchInput = ts.FindChild("Container/Contents/AddFriendsContainer/SearchField/SearchInput").GetComponent<UIInput>();
        searchLabelAnim = searchInput.label.animation;
        indicateLabel = ts.FindChild("Container/Contents/AddFriendsContainer/IndicateLabelBG/IndicateLabel").GetComponent<UILabel>();

        floatingHintLabel = ts.FindChild("Container/FloatingHintPanel/FloatingHintLabel").GetComponent<UILabel>();

        // The template row lives inside the my-friends table and is hidden, so it serves only as
        // the clone source for both tables.
        friendItemTemplate = ts.FindChild("Container/Contents/MyFriendsContainer/MyFriendsPanel/Table/FriendItem").GetComponent<UIFriendItem>();
        friendItemTemplate.gameObject.SetActive(false);
    }
    #endregion MyMonoBehaviourMethods

    #region OverridenMethods
    public override void OnOpenNode()
    {
        base.OnOpenNode();

        container.SetActive(true);
        // Deregistered in OnCloseNode; keeps the VIP and count labels current while the node is
        // open.
        PlayerAccountManager.Instance.RegisterCallbackOnAccountUpdated(AccountInfoUpdateCallback);
        HideFloatingHint();

        lastSearchedKeyword = string.Empty;
        // Forces the my-friends table to redraw with the latest list when the tab is selected just
        // below.
        needRefreshMyFriends = true;
        UpdateBasicInfo();
        // Works because curSelectedTabButton is null here, either on first open or after
        // OnCloseNode, so the same-button early return is not hit.
        TabButtonClicked(myFriendsTabButton);
    }

    public override void OnCloseNode()
    {
        PlayerAccountManager.Instance.DeregisterCallbackOnAccountUpdated(AccountInfoUpdateCallback);
        if (playerDetail != null)
        {
            Destroy(playerDetail.gameObject);
            playerDetail = null;
        }
        // Clearing the maps, cache, recommendations and selected tab makes the next open refetch
        // recommendations and rebuild the selection from scratch.
        myFriendsObjMap.Clear();
        addFriendsObjMap.Clear();
        cachedPlayersInfo.Clear();
        recommendedFriends = null;
        curSelectedTabButton = null;
        searchInput.value = string.Empty;

        base.OnCloseNode();
    }
    #endregion OverridenMethods

    #region PrivateMethods
    /// <summary>
    /// Close callback passed to the detail node. If the player was viewed from the my-friends tab
    /// and is no longer a friend, the list and count are redrawn. In every case the main container
    /// comes back and the selection is cleared.
    /// </summary>
    private void PlayerDetailClosed()
    {
        container.SetActive(true);
        if (!string.IsNullOrEmpty(curSelectedPlayerId))
        {
            if (curSelectedTabButton == myFriendsTabButton)
            {
                bool needUpdateMyFriendItems = !Singleton<FriendManager>.Instance.IsMyFriend(curSelectedPlayerId);
                if (needUpdateMyFriendItems)
                {
                    UpdateMyFriendContainer(Singleton<FriendManager>.Instance.friendsList);
                    UpdateFriendCount();
                }
            }
            curSelectedPlayerId = string.Empty;
        }
    }

    private void AccountInfoUpdateCallback()
    {
        UpdateBasicInfo();
    }

    private void UpdateBasicInfo()
    {
        vipLable.text = string.Format("VIP {0}", PlayerAccountManager.Instance.accountInfo.vip);
        UpdateFriendCount();
    }

    private void UpdateFriendCount()
    {
        // The localized format takes the current friend count and the account maximum as its two
        // arguments.
        string format = Localization.instance.Get("IDS_FRIEND_COUNT");
        friendsCountLabel.text = string.Format(format, Singleton<FriendManager>.Instance.friendsList.Count,
            PlayerAccountManager.Instance.accountInfo.maxFriendSize);
        // A full list turns the label red and starts the alpha tween; otherwise the default colour
        // returns and the tween is rewound and stopped.
        if (Singleton<FriendManager>.Instance.IsFriendCountFull())
        {
            friendsCountLabel.color = Color.red;
            countLabelTweener.enabled = true;
            countLabelTweener.PlayForward();
        }
        else
        {
            friendsCountLabel.color = new Color32(255, 233, 197, 255);
            countLabelTweener.ResetToBeginning();
            countLabelTweener.enabled = false;
        }
    }

    /// <summary>
    /// Clears the click map first so that rows from an earlier fill no longer resolve. An empty
    /// list hides the table and shows the hint; a non-empty one does the reverse and fills the
    /// pooled rows.
    /// </summary>
    private void UpdateMyFriendContainer(List<FriendInfo> friends)
    {
        myFriendsObjMap.Clear();
        if (friends == null || friends.Count == 0)
        {
            myFriendsTable.gameObject.SetActive(false);
            myFriendsHintLabel.gameObject.SetActive(friends.Count == 0);
            return;
        }
        else
        {
            myFriendsTable.gameObject.SetActive(true);
            myFriendsHintLabel.gameObject.SetActive(friends.Count == 0);
        }
        UpdateFriendItemsInTable(friends, myFriendsTable, myFriendItemsPool, myFriendsObjMap);
    }

    /// <summary>
    /// Works like UpdateMyFriendContainer, but the heading and empty-list hint text depend on
    /// whether the list came from a search or from recommendations. The scroll view position is
    /// reset after filling.
    /// </summary>
    private void UpdateAddFriendsContainer(List<FriendInfo> friends,  bool isSearchResult)
    {
        addFriendsObjMap.Clear();
        indicateLabel.text = isSearchResult ? Localization.instance.Get("IDS_SEARCH_RESULT") 
            : Localization.instance.Get("IDS_RECOMMEND_FRIEND");
        if (friends == null || friends.Count == 0)
        {
            addFriendsTable.gameObject.SetActive(false);
            addFriendsHintLabel.text = isSearchResult ? Localization.instance.Get("IDS_FRIEND_NOPLAYER") 
                : Localization.instance.Get("IDS_NO_RECOMMEND_FRIEND");
            return;
        }
        else
        {
            addFriendsTable.gameObject.SetActive(true);
            addFriendsHintLabel.text = string.Empty;
        }
        UpdateFriendItemsInTable(friends, addFriendsTable, addFriendItemsPool, addFriendsObjMap);
        addFriendsScrollView.ResetPosition();
    }

    /// <summary>
    /// Reuses pooled row i for friend i and clones the template under the table only when the pool
    /// is short, then hides leftover rows. Example: with a pool of 5, 3 friends fill rows 0–2 and
    /// hide rows 3–4, while 7 friends reuse all 5 rows and add 2.
    /// </summary>
    private void UpdateFriendItemsInTable(List<FriendInfo> friends, UITable table, 
        List<UIFriendItem> objPool, Dictionary<GameObject, UIFriendItem> objMap)
    {
        for (int i = 0; i < friends.Count; i++)
        {
            UIFriendItem friendItem = null;
            if (i < objPool.Count)
            {
                friendItem = objPool[i];
            }
            else
            {
                GameObject newFriendObj = NGUITools.AddChild(table.gameObject, friendItemTemplate.gameObject);
                friendItem = newFriendObj.GetComponent<UIFriendItem>();
                objPool.Add(friendItem);
            }
            friendItem.gameObject.SetActive(true);
            // Zero-padded names keep name order equal to list order: 9 becomes "009" and sorts
            // before "010", whereas "9" would sort after "10".
            friendItem.gameObject.name = i.ToString("D3");
            friendItem.UpdateContent(friends[i]);
            // Indexer assignment, so a row that is already mapped is overwritten rather than
            // throwing.
            objMap[friendItem.gameObject] = friendItem;
        }

        for (int i = friends.Count; i < objPool.Count; i++)
        {
            objPool[i].gameObject.SetActive(false);
        }
        table.Reposition();
    }

    /// <summary>
    /// Creates the detail node lazily. A cached response opens it at once; otherwise the detail is
    /// requested and cached on success before opening. Both paths hide the main container and set
    /// curSelectedPlayerId so that PlayerDetailClosed can act. A failed request shows the error box
    /// and closes the detail node.
    /// </summary>
    private void OpenPlayerDetail(UIFriendItem friendItem)
    {
        if (playerDetail == null)
        {
            playerDetail = UIPlayerDetail.CreateInstance(transform);
        }
        string playerId = friendItem.friendInfo.id;
        if (cachedPlayersInfo.ContainsKey(playerId))
        {
            curSelectedPlayerId = playerId;
            playerDetail.OpenNode(playerId, cachedPlayersInfo[playerId], PlayerDetailClosed);
            container.SetActive(false);
        }
        else
        {
            SydanoClient.Instance().SendBnMessage(CGSGenerator.GetPlayerDetail(playerId), (BnMessage bnMessage) =>
            {
                Hashtable data = bnMessage.GetRecvReturnData();
                if (data != null)
                {
                    SydanoLogger.SydanoLogInfo("UIFriends", "OpenPlayerDetail " + SydanoJson.jsonEncode(data));
                    curSelectedPlayerId = playerId;
                    cachedPlayersInfo[playerId] = data;
                    playerDetail.OpenNode(playerId, data, PlayerDetailClosed);
                    container.SetActive(false);
                }
                else 
                {
                    int errCode = bnMessage.ErrorCode;
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errCode);
                    playerDetail.CloseNode();
                }
            });
        }
    }

    /// <summary>
    /// Refuses locally when the friend list is already full. On success the matching add-tab row is
    /// redrawn and a floating hint names the invited player.
    /// </summary>
    private void InviteFriend(FriendInfo friend)
    {
        if(Singleton<FriendManager>.Instance.IsFriendCountFull())
        {
            UIMessageBoxManager.Instance.ShowFriendCountFullMessageBox();
            return;
        }
        Singleton<FriendManager>.Instance.SendInviteFriendCGS(friend.id, (BnMessage bnMessage) =>
        {
            Hashtable data = bnMessage.GetRecvReturnData();
            if (data != null)
            {
                foreach (UIFriendItem friendItem in addFriendsObjMap.Values)
                {
                    if (friendItem.friendInfo.id == friend.id)
                    {
                        friendItem.UpdateContent(friend);
                        break;
                    }
                }
                ShowFloatingHint(string.Format(Localization.instance.Get("IDS_FRIENDS_MSG_INVITATION_SUCC"), friend.nickname));
            }
            else
            {
                int errCode = bnMessage.ErrorCode;
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errCode);
                // These two errors mean the local friend count is stale, so the list is refreshed
                // from the error message, the my-friends table is flagged for redraw and the count
                // label is updated.
                if (errCode == MyFriendCountExceedLimitCode || errCode == PlayerIsAlreadyMyFriendCode)
                {
                    Singleton<FriendManager>.Instance.RefreshMyFriendListFromCGS(bnMessage);
                    needRefreshMyFriends = true;
                    UpdateFriendCount();
                }
            }
        });
    }

    /// <summary>
    /// The label's parent object is what shows and hides the hint.
    /// </summary>
    private void ShowFloatingHint(string text)
    {
        floatingHintLabel.text = text;
        floatingHintLabel.transform.parent.gameObject.SetActive(true);
    }

    public void HideFloatingHint()
    {
        floatingHintLabel.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clicking the active tab does nothing. While recommendations are null, the first switch to
    /// the add tab only sends the request. The callback stores the list and calls this method
    /// again, and that call switches tabs once the list is non-null. On failure the tab stays
    /// unchanged.
    /// </summary>
    public void TabButtonClicked(UIButton button)
    {
        if (curSelectedTabButton == button)
        {
            return;
        }
        if (button == addFriendsTabButton && recommendedFriends == null)
        {
            Singleton<FriendManager>.Instance.SendGetRecommendedFriendListCGS((BnMessage bnMessage) =>
            {
                Hashtable data = bnMessage.GetRecvReturnData();
                if (data != null)
                {
                    Hashtable counterTable = data["friend"] as Hashtable;
                    recommendedFriends = Singleton<FriendManager>.Instance.ParseFriendList(counterTable["friend_list"] as Hashtable);
                    UpdateAddFriendsContainer(recommendedFriends, false);
                    TabButtonClicked(addFriendsTabButton);
                }
                else
                {
                    int errCode = bnMessage.ErrorCode;
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errCode);
                }
            });
        }
        else
        {
            curSelectedTabButton = button;
            SwitchContent(button == myFriendsTabButton);
        }
    }

    /// <summary>
    /// Hides the inactive tab by setting its widget alpha to 0 rather than deactivating it. Showing
    /// my friends clears the search box and keyword and redraws only when flagged. Showing add
    /// friends always redraws the recommended list, which replaces any search results on display.
    /// </summary>
    private void SwitchContent(bool myFriends)
    {
        SetTabButtonHighlightStatus(myFriendsTabButton, myFriends);
        SetTabButtonHighlightStatus(addFriendsTabButton, !myFriends);

        myFriendsContainer.alpha = myFriends ? 1 : 0;
        addFriendsContainer.alpha = myFriends ? 0 : 1;

        if (myFriends)
        {
            searchInput.value = string.Empty;
            lastSearchedKeyword = string.Empty;
            if (needRefreshMyFriends)
            {
                UpdateMyFriendContainer(Singleton<FriendManager>.Instance.friendsList);
                needRefreshMyFriends = false;
            }
        }
        else
        {
            UpdateAddFriendsContainer(recommendedFriends, false);
        }
    }

    /// <summary>
    /// Each tab has children named UnSelect and Select, toggled in opposite ways; the Select
    /// child's scale tween, if present, restarts on every activation.
    /// </summary>
    private void SetTabButtonHighlightStatus(UIButton button, bool active)
    {
        button.transform.FindChild("UnSelect").gameObject.SetActive(!active);
        GameObject select = button.transform.FindChild("Select").gameObject;
        select.SetActive(active);
        if (active)
        {
            TweenScale tweener = select.GetComponent<TweenScale>();
            if (tweener != null)
            {
                tweener.ResetToBeginning();
                tweener.PlayForward();
            }
        }
    }   
    #endregion PrivateMethods

	#region MessageReceivers
    /// <summary>
    /// Looks the clicked row up only in the current tab's map, so objects that are not in that map
    /// are ignored.
    /// </summary>
    public void FriendItemClicked(GameObject go)
    {
        UIFriendItem friendItem = null;
        if (curSelectedTabButton == myFriendsTabButton)
        {
            if (myFriendsObjMap.ContainsKey(go))
            {
                friendItem = myFriendsObjMap[go];
            }
        }
        else if (curSelectedTabButton == addFriendsTabButton)
        {
            if (addFriendsObjMap.ContainsKey(go))
            {
                friendItem = addFriendsObjMap[go];
            }
        }
        if (friendItem != null)
        {
            OpenPlayerDetail(friendItem);
        }
    }

    /// <summary>
    /// Closes this node, plays the back sound and opens the town HUD node named Friends.
    /// </summary>
    private void Message_Close()
    {
        Close();
        SoundManager.Instance.PlaySoundEffect("sfx_menu_back");
        UIManager.Instance.OpenTownhudUINode("Friends");
    }

    /// <summary>
    /// Only add-tab rows lead to an invite; other objects are ignored.
    /// </summary>
    public void AddFriendButtonClicked(GameObject friendItem)
    {
        if (addFriendsObjMap.ContainsKey(friendItem))
        {
            InviteFriend(addFriendsObjMap[friendItem].friendInfo);
        }
    }

    /// <summary>
    /// An empty box plays the search label animation as a prompt and sends nothing, and repeating
    /// the last keyword is also ignored. The keyword is recorded before the reply arrives, so an
    /// identical retry stays blocked until the my-friends tab is shown.
    /// </summary>
    private void Message_SearchButton()
    {
        string keyword = searchInput.value;
        if (string.IsNullOrEmpty(keyword))
        {
            if (searchLabelAnim != null)
            {
                searchLabelAnim.Play();
            } 
            return;
        }
        if (lastSearchedKeyword == keyword)
        {
            return;
        }
        lastSearchedKeyword = keyword;
        Singleton<FriendManager>.Instance.SendSearchPlayerCGS(keyword, SearchFriendsCGSCallback, true);
    }

    /// <summary>
    /// Reads the list from data["friend"]["friend_list"] and shows it as search results; on failure
    /// it only shows the error box, and the previous list stays.
    /// </summary>
    private void SearchFriendsCGSCallback(BnMessage bnMessage)
    {
        Hashtable data = bnMessage.GetRecvReturnData();
        if (data != null)
        {
            Hashtable counterTable = data["friend"] as Hashtable;
            List<FriendInfo> friends = Singleton<FriendManager>.Instance.ParseFriendList(counterTable["friend_list"] as Hashtable);
            UpdateAddFriendsContainer(friends, true);
        }
        else
        {
            int errCode = bnMessage.ErrorCode;
            UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errCode);
        }
    }
	#endregion MessageReceivers
}

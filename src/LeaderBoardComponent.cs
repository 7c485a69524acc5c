/*
 * Runs an NGUI leaderboard screen with six boards: player and guild power score, event player and
 * event guild, PVP score, and fame. Each board has its own panel, scroll view, grid and row
 * prefab. Setting CurType shows one panel and runs that board's InitList_* loader, which clears
 * the grids, asks the server for the viewer's own rank and for ranks 1–100, and builds one row per
 * reply entry. Dragging past either end makes OnDragFinished slide a window of at most 100 ranks
 * through SetListRange, which destroys rows that leave the window and fetches new ones through the
 * AddList_* methods. The rank window, _myRank and _myRankList are shared by all boards and are
 * updated later, in server reply callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every SerializeField reference below is dereferenced without a null check in Awake, OnEnable and
/// the list methods, so each one must be assigned on the component.
/// </summary>
public class LeaderBoardComponent : MonoBehaviour
{
    /// <summary>
    /// Count is not a board. It is the starting value of _curType, so RefreshNodes hides every
    /// panel until the first CurType assignment, and that first assignment always counts as a
    /// change and loads a list.
    /// </summary>
    public enum LeaderboardTypes
    {
        PS_Player = 0,
        PS_Guild,
        Event_Player,
        Event_Guild,
        PVP,
        Fame,

        Count,
    }

    /// <summary>
    /// Class filter for the power-score player board; InitList_PS_Player and AddList_PSPlayer turn
    /// Total, Warrior, Assassin and Mage into board names.
    /// </summary>
    public enum LeaderboardPlayerClassTypes
    {
        Total = 0,
        Warrior,
        Assassin,
        Mage,
        Paladin,

        Count,
    }
    /// <summary>
    /// One scored role of the viewing player, built from a my-rank reply row in the show-my-rank
    /// branches of the event player and PVP boards; roleTypeName is the third underscore-separated
    /// part of that row's owner_id, or empty when there is no third part.
    /// </summary>
    private struct MyRoleRankData
    {
        public int rank;
        public int point;
        public string roleTypeName;
    }

    /// <summary>
    /// Raised after each AddList_* reply has been turned into rows, or straight from SetListRange
    /// when the new window needs no fetch; ScrollToMe subscribes StartScrollToMe here so that it
    /// runs once after the window loads.
    /// </summary>
    public delegate void OnLeaderBoardComponentNotification();
    public OnLeaderBoardComponentNotification onAddListDone;

    /// <summary>
    /// Tells listeners whether a board is now in show-my-rank mode: true when an event board jumps
    /// to or lists the viewer's own rows, false when a normal list load succeeds or the viewer has
    /// no score or no guild.
    /// </summary>
    public delegate void OnLeaderBoardComponentShowMyRankNotification(LeaderboardTypes type,bool isShowMyRank);
    public OnLeaderBoardComponentShowMyRankNotification onShowMyRank;

    /// <summary>
    /// Root of the power-score player panel; RefreshNodes activates it only while _curType is
    /// PS_Player, and each of the other board roots below works the same way for its own type.
    /// </summary>
    [SerializeField]
    public GameObject _psPlayer;

    /// <summary>
    /// Viewer's own power-score rank and value; both are set to "-" when the server has no value
    /// for the viewer or the request fails.
    /// </summary>
    [SerializeField]
    public UILabel _myPSPlayerRank;
    [SerializeField]
    public UILabel _myPSPlayerValue;
    /// <summary>
    /// Awake records each board's scroll view position as its top, OnEnable hooks all six scroll
    /// views to the same drag handlers, and rows are instantiated as children of the matching grid.
    /// </summary>
    [SerializeField]
    public UIScrollView _scrollViewPSPlayer;
    [SerializeField]
    public UIGrid _gridPSPlayer;

    [SerializeField]
    public GameObject _psGuild;

    [SerializeField]
    public UILabel _myPSGuildRank;
    [SerializeField]
    public UILabel _myPSGuildValue;
    [SerializeField]
    public UIScrollView _scrollViewPSGuild;
    [SerializeField]
    public UIGrid _gridPSGuild;

    [SerializeField]
    public GameObject _eventPlayer;

    [SerializeField]
    public UIScrollView _scrollViewEventPlayer;
    [SerializeField]
    public UIGrid _gridEventPlayer;

    [SerializeField]
    public GameObject _eventGuild;

    [SerializeField]
    public UIScrollView _scrollViewEventGuild;
    [SerializeField]
    public UIGrid _gridEventGuild;

    [SerializeField]
    public GameObject _pvp;

    [SerializeField]
    public UIScrollView _scrollViewPVP;
    [SerializeField]
    public UIGrid _gridPVP;

    [SerializeField]
    public GameObject _fame;

    [SerializeField]
    public UIScrollView _scrollViewFame;
    [SerializeField]
    public UIGrid _gridFame;

    [SerializeField]
    public GameObject _arenaButton;

    /// <summary>
    /// Class dropdown for the player board; OnClickClassTag toggles it and flips the glyph in
    /// _player_Triangle, and _player_ClassLabel shows the localized name of the chosen class.
    /// </summary>
    [SerializeField]
    public GameObject _player_SelectClass;
    [SerializeField]
    public UILabel _player_ClassLabel;
    [SerializeField]
    public UILabel _player_Triangle;


    /// <summary>
    /// Row prefabs are loaded once in Awake through EWDataManager, one per board; each loader
    /// instantiates only its own board's prefab.
    /// </summary>
    protected GameObject _itemPrefab_PSPlayer;
    protected GameObject _itemPrefab_PSGuild;
    protected GameObject _itemPrefab_EventPlayer;
    protected GameObject _itemPrefab_EventGuild;
    protected GameObject _itemPrefab_PVP;
    protected GameObject _itemPrefab_Fame;

    /// <summary>
    /// Localized class names read in Awake and copied into _player_ClassLabel when a class button
    /// changes the filter.
    /// </summary>
    protected string _strTotal;
    protected string _strWarrior;
    protected string _strAssassin;
    protected string _strMage;

    /// <summary>
    /// Scroll view local positions captured in Awake before any scrolling happens; ScrollToTop
    /// moves back to them, and StartScrollToMe measures from them to bring the viewer's row to the
    /// top.
    /// </summary>
    protected Vector3 _topPosPSPlayer;
    protected Vector3 _topPosPSGuild;
    protected Vector3 _topPosEventPlayer;
    protected Vector3 _topPosEventGuild;
    protected Vector3 _topPosPVP;
    protected Vector3 _topPosFame;

    /// <summary>
    /// Ranks held by the viewer's role entries on the event player or PVP board. The my-rank reply
    /// fills it and the list code checks it with Contains, so any row whose rank matches one of
    /// these is drawn as the viewer's.
    /// </summary>
    protected List<int> _myRankList = new List<int>();

    /// <summary>
    /// Inclusive window of ranks meant to be in the grid. Each loader resets it to 1–100, list
    /// replies shrink the end to what actually arrived, and SetListRange moves it, with
    /// OnDragFinished keeping end minus start at 99 or less.
    /// </summary>
    protected int _startRank = 1;
    protected int _endRank = 100;

    /// <summary>
    /// Rank used to highlight the viewer's single row on the power-score and event guild boards,
    /// and the scroll target of ScrollToMe; 0 means no rank is known.
    /// </summary>
    protected int _myRank;

    /// <summary>
    /// Set once a drag end has started a window shift and cleared by the next drag start, so one
    /// drag gesture pages at most once.
    /// </summary>
    protected bool _isShowing;

    /// <summary>
    /// Detail view created under _playerDetailParent on the first row click and reused for later
    /// clicks.
    /// </summary>
    protected UIPlayerDetail _playerDetail;
    protected Transform _playerDetailParent;

    /// <summary>
    /// Leaderboard root, hidden while the player detail view is open and shown again by
    /// PlayerDetailClosed.
    /// </summary>
    protected GameObject _root;

    /// <summary>
    /// Used to build the names of the event, event guild and PVP boards; while it is null or empty,
    /// those loaders return without sending a list request.
    /// </summary>
    protected string _eventID;

    /// <summary>
    /// Player detail replies keyed by player id. Nothing here removes entries, so a second click on
    /// the same player reopens the detail without a server request.
    /// </summary>
    protected Dictionary<string, Hashtable> _cachedPlayersInfo = new Dictionary<string, Hashtable>();

    protected LeaderboardTypes _curType = LeaderboardTypes.Count;
    protected LeaderboardPlayerClassTypes _curPlayerClassType;

    /// <summary>
    /// Read by InitList_Event_Player and InitList_PVP to choose between listing only the viewer's
    /// own role rows and the normal top-100 list. Load callbacks and ScrollToMe change it and
    /// report the change through onShowMyRank.
    /// </summary>
    protected bool _isShowMyRank;

    /// <summary>
    /// Write-only. It also takes the root's parent as the parent for the player detail view, so the
    /// detail stays visible when the root is deactivated. Assigning null keeps the previous detail
    /// parent. The root must be set before any row click, because the click and close paths call
    /// SetActive on it.
    /// </summary>
    public GameObject LeaderboardRoot
    {
        set
        {
            _root = value;

            if (_root != null)
            {
                _playerDetailParent = _root.transform.parent.transform;
            }
        }
    }

    public string EventID
    {
        set
        {
            _eventID = value;
        }
    }
    /// <summary>
    /// Assigning a different type reloads that board from the top; assigning the current type does
    /// nothing, so refreshing the same board needs a direct InitList call.
    /// </summary>
    public LeaderboardTypes CurType
    {
        get
        {
            return _curType;
        }
        set
        {
            if (_curType != value)
            {
                _curType = value;
                InitList();
            }
        }
    }

    /// <summary>
    /// Only stores the class. The player board is not reloaded until InitList or one of the class
    /// buttons runs.
    /// </summary>
    public LeaderboardPlayerClassTypes CurPlayerClassType
    {
        set
        {
            _curPlayerClassType = value;
        }
    }

    /// <summary>
    /// Setting this does not reload anything; it takes effect on the next InitList for the event
    /// player or PVP board.
    /// </summary>
    public bool IsShowMyRank
    {
        get
        {
            return _isShowMyRank;
        }
        set
        {
            _isShowMyRank = value;
        }
    }

    /// <summary>
    /// Caches the top positions, loads the row prefabs and class labels, then starts the filter at
    /// Total. Unity runs Awake before OnEnable, so this data is ready before any drag handler can
    /// fire.
    /// </summary>
    protected void Awake()
    {
        _topPosPSPlayer = _scrollViewPSPlayer.transform.localPosition;
        _topPosPSGuild = _scrollViewPSGuild.transform.localPosition;
        _topPosEventPlayer = _scrollViewEventPlayer.transform.localPosition;
        _topPosEventGuild = _scrollViewEventGuild.transform.localPosition;
        _topPosPVP = _scrollViewPVP.transform.localPosition;
        _topPosFame = _scrollViewFame.transform.localPosition;

        _itemPrefab_PSPlayer = EWDataManager.Instance.LoadData("Assets/UI/UINodes/LeaderBoard/UILeaderBoardItemPlayer.prefab") as GameObject;
        _itemPrefab_PSGuild = EWDataManager.Instance.LoadData("Assets/UI/UINodes/LeaderBoard/UILeaderBoardItemGuild.prefab") as GameObject;
        _itemPrefab_EventPlayer = EWDataManager.Instance.LoadData("Assets/UI/UINodes/LeaderBoard/UILeaderBoardItemEventPlayer.prefab") as GameObject;
        _itemPrefab_EventGuild = EWDataManager.Instance.LoadData("Assets/UI/UINodes/LeaderBoard/UILeaderBoardItemEventGuild.prefab") as GameObject;
        _itemPrefab_PVP = EWDataManager.Instance.LoadData("Assets/UI/UINodes/LeaderBoard/UILeaderBoardItemPVP.prefab") as GameObject;
        _itemPrefab_Fame = EWDataManager.Instance.LoadData("Assets/UI/UINodes/LeaderBoard/UILeaderBoardItemFame.prefab") as GameObject;

        _strTotal = Localization.instance.Get("IDS_GUILD_MANAGEMENT_TOTAL_PS");
        _strWarrior = Localization.instance.Get("IDS_GUILD_MANAGEMENT_WARRIOR_PS");
        _strAssassin = Localization.instance.Get("IDS_GUILD_MANAGEMENT_ASSASSIN_PS");
        _strMage = Localization.instance.Get("IDS_GUILD_MANAGEMENT_MAGE_PS");

        // Filter and label are reset together, so the dropdown text matches the board that
        // InitList_PS_Player will request.
        _curPlayerClassType = LeaderboardPlayerClassTypes.Total;
        _player_ClassLabel.text = _strTotal;
    }

    /// <summary>
    /// All six scroll views share one pair of handlers, which act on whichever board _curType
    /// names. OnDisable removes exactly these subscriptions, so enabling the component again does
    /// not stack duplicate handlers.
    /// </summary>
    protected void OnEnable()
    {
        _scrollViewPSPlayer.onDragFinished += OnDragFinished;
        _scrollViewPSPlayer.onDragStarted += OnDragStarted;

        _scrollViewPSGuild.onDragFinished += OnDragFinished;
        _scrollViewPSGuild.onDragStarted += OnDragStarted;

        _scrollViewEventPlayer.onDragFinished += OnDragFinished;
        _scrollViewEventPlayer.onDragStarted += OnDragStarted;

        _scrollViewEventGuild.onDragFinished += OnDragFinished;
        _scrollViewEventGuild.onDragStarted += OnDragStarted;

        _scrollViewPVP.onDragFinished += OnDragFinished;
        _scrollViewPVP.onDragStarted += OnDragStarted;

        _scrollViewFame.onDragFinished += OnDragFinished;
        _scrollViewFame.onDragStarted += OnDragStarted;
    }

    protected void OnDisable()
    {
        _scrollViewPSPlayer.onDragFinished -= OnDragFinished;
        _scrollViewPSPlayer.onDragStarted -= OnDragStarted;

        _scrollViewPSGuild.onDragFinished -= OnDragFinished;
        _scrollViewPSGuild.onDragStarted -= OnDragStarted;

        _scrollViewEventPlayer.onDragFinished -= OnDragFinished;
        _scrollViewEventPlayer.onDragStarted -= OnDragStarted;

        _scrollViewEventGuild.onDragFinished -= OnDragFinished;
        _scrollViewEventGuild.onDragStarted -= OnDragStarted;

        _scrollViewPVP.onDragFinished -= OnDragFinished;
        _scrollViewPVP.onDragStarted -= OnDragStarted;

        _scrollViewFame.onDragFinished -= OnDragFinished;
        _scrollViewFame.onDragStarted -= OnDragStarted;
    }

    /// <summary>
    /// Activates only the panel for _curType; when it is Count, every panel is hidden.
    /// </summary>
    protected void RefreshNodes()
    {
        _psPlayer.SetActive(_curType == LeaderboardTypes.PS_Player);
        _psGuild.SetActive(_curType == LeaderboardTypes.PS_Guild);
        _eventPlayer.SetActive(_curType == LeaderboardTypes.Event_Player);
        _eventGuild.SetActive(_curType == LeaderboardTypes.Event_Guild);
        _pvp.SetActive(_curType == LeaderboardTypes.PVP);
        _fame.SetActive(_curType == LeaderboardTypes.Fame);
    }
    /// <summary>
    /// Shows the current board's panel and runs its loader; toTop false keeps the current scroll
    /// position instead of jumping to the stored top. Count matches no case, so only RefreshNodes
    /// runs.
    /// </summary>
    public void InitList(bool toTop = true)
    {
        RefreshNodes();

        switch (_curType)
        {
            case LeaderboardTypes.PS_Player:
                InitList_PS_Player(toTop);
                break;
            case LeaderboardTypes.PS_Guild:
                InitList_PS_Guild(toTop);
                break;
            case LeaderboardTypes.Event_Player:
                InitList_Event_Player(toTop);
                break;
            case LeaderboardTypes.Event_Guild:
                InitList_Event_Guild(toTop);
                break;
            case LeaderboardTypes.PVP:
                InitList_PVP(toTop);
                break;
            case LeaderboardTypes.Fame:
                InitList_Fame(toTop);
                break;
        }
    }

    /// <summary>
    /// Clears all six grids through UIUtils.ClearGirdList, not only the current one, so switching
    /// boards leaves no rows behind on a hidden panel.
    /// </summary>
    public void ClearList()
    {
        UIUtils.ClearGirdList(_gridPSPlayer);
        UIUtils.ClearGirdList(_gridPSGuild);
        UIUtils.ClearGirdList(_gridEventPlayer);
        UIUtils.ClearGirdList(_gridEventGuild);
        UIUtils.ClearGirdList(_gridPVP);
        UIUtils.ClearGirdList(_gridFame);
    }

    /// <summary>
    /// Reloads the power-score player board from rank 1 with two requests sent together. One asks
    /// for the viewer's rank on the selected class board and fills the labels and _myRank. The
    /// other asks for ranks 1–100 and builds the rows. The row callback compares against _myRank as
    /// it stands when that reply is handled, so the highlight reflects the rank request only if its
    /// reply was handled first.
    /// </summary>
    protected void InitList_PS_Player(bool toTop = true)
    {
        ClearList();

        _startRank = 1;
        _endRank = 100;
        // Scrolling is re-enabled here because an earlier short list may have called LockScroll.
        _scrollViewPSPlayer.enabled = true;

        if (toTop)
        {
            ScrollToTop(false);
        }

        // My Rank & Point
        ArrayList idList = new ArrayList();

        // Only the current player id is sent, so the first row of the my-rank reply is the
        // viewer's.
        idList.Add(PlayerAccountManager.Instance.accountInfo.curPlayerID);

        string name = string.Empty;
        // The same board name is used for the my-rank request and for the list request below.
        switch (_curPlayerClassType)
        {
            case LeaderboardPlayerClassTypes.Total:
                name = "player_ps_lb";
                break;
            case LeaderboardPlayerClassTypes.Warrior:
                name = "player_warrior_lb";
                break;
            case LeaderboardPlayerClassTypes.Assassin:
                name = "player_assassin_lb";
                break;
            case LeaderboardPlayerClassTypes.Mage:
                name = "player_mage_lb";
                break;
        }

        SydanoClient.Instance().SendBnMessage(CGSGenerator.RequestMyLeaderboardRank(name, idList), delegate (BnMessage msg) {

            Hashtable recvData = null;
            if (msg.IsMessageSuccess())
            {
                recvData = msg.GetRecvPayloadHash();

                ArrayList returnData = recvData["return_data"] as ArrayList;
                Hashtable row = returnData[0] as Hashtable;

                // A null value means the viewer has no entry on this board: dashes are shown and
                // _myRank becomes 0, so no row is highlighted.
                if (row["value"] == null)
                {
                    _myPSPlayerValue.text = "-";
                    _myPSPlayerRank.text = "-";

                    _myRank = 0;
                }
                else
                {
                    // The payload holds numbers as boxed doubles, and unboxing must name the exact
                    // type, so the value goes through double before the int cast drops any
                    // fraction (1234.0 becomes 1234).
                    int value = (int)(double)row["value"];

                    _myRank = (int)(double)row["rank"];

                    _myPSPlayerValue.text = value.ToString();
                    _myPSPlayerRank.text = _myRank.ToString();
                }
            }
            else
            {
                // A failed request also clears the labels and _myRank before showing the server
                // error, so values from a previously selected class do not stay on screen.
                _myPSPlayerValue.text = "-";
                _myPSPlayerRank.text = "-";

                _myRank = 0;

                int errorCode = msg.ErrorCode;
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox( errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY , null , null );
            }
            
        }, true);

        SydanoClient.Instance().SendBnMessage(CGSGenerator.RequestLeaderboard(name, _startRank, _endRank), delegate (BnMessage msg) {

            Hashtable recvData = null;
            if (msg.IsMessageSuccess())
            {
                recvData = msg.GetRecvPayloadHash();

                ArrayList returnData = recvData["return_data"] as ArrayList;

                // Placeholders used only if the first row lacks extra_data; after that, a row
                // without extra_data reuses the previous row's nickname, VIP and guild name.
                string nickname = "tempNickName";
                int vip = 99;
                string guildName = "tempGuildName";

                foreach (Hashtable row in returnData)
                {
                    Hashtable extraData = row["extra_data"] as Hashtable;

                    if (extraData != null)
                    {
                        vip = (int)(double)extraData["vip"];
                        nickname = (string)extraData["nickname"];

                        guildName = (string)extraData["guild_name"];
                        if (string.IsNullOrEmpty(guildName))
                        {
                            // An empty guild name is replaced by the localized text for the key
                            // "-".
                            guildName = Localization.instance.Get("-");
                        }
                    }

                    int value = (int)(double)row["value"];
                    int rank = (int)(double)row["rank"];
                    string ownerId = (string)row["owner_id"];

                    // NGUITools.AddChild places a copy of the prefab under the grid. The row is
                    // highlighted when its rank equals _myRank, and only the other rows get the
                    // click handler that opens the player detail.
                    LeaderboardItemPlayer item = NGUITools.AddChild(_gridPSPlayer.gameObject, _itemPrefab_PSPlayer).GetComponent<LeaderboardItemPlayer>();
                    item.init(rank == _myRank, rank, nickname, vip, guildName, value, ownerId);

                    if (rank != _myRank)
                    {
                        item.onItemClick += new LeaderboardItemBase.OnItemClickNotification(OnPlayerItemClick);
                    }
                }

                // Because the list starts at rank 1, the row count is taken as the last loaded
                // rank. For example, 37 rows give _endRank 37, and the next downward drag asks for
                // ranks 38–47.
                _endRank = returnData.Count;

                // The grid is put back at the same fixed local offset after every load.
                _gridPSPlayer.transform.localPosition = new Vector3(0, 139, 0);

                // With fewer than five rows the scroll view is disabled, so no drag can trigger
                // paging on a short board; the next loader enables it again.
                if (returnData.Count < 5)
                {
                    LockScroll();
                }
            }
            else
            {
                int errorCode = msg.ErrorCode;
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
            }
            
        }, true);
    }

    /// <summary>
    /// Same flow as the player board, but on the fixed guild power-score board. The viewer's rank
    /// is requested only when the account has a guild id; without one, the labels show dashes and
    /// _myRank is 0 at once.
    /// </summary>
    protected void InitList_PS_Guild(bool toTop = true)
    {
        ClearList();

        _startRank = 1;
        _endRank = 100;
        _scrollViewPSGuild.enabled = true;

        if (toTop)
        {
            ScrollToTop(false);
        }

        // My Rank & Point
        AccountInfo accInfo = PlayerAccountManager.Instance.accountInfo;
        // Only a player who belongs to a guild has an entry to look up.
        if (!string.IsNullOrEmpty(accInfo.guildId))
        {
            ArrayList guildIdList = new ArrayList();

            guildIdList.Add(PlayerAccountManager.Instance.accountInfo.guildId);

            SydanoClient.Instance().SendBnMessage(CGSGenerator.RequestMyLeaderboardRank("guild_ps_lb", guildIdList), delegate (BnMessage msg) {

                Hashtable recvData = null;
                if (msg.IsMessageSuccess())
                {
                    recvData = msg.GetRecvPayloadHash();

                    ArrayList returnData = recvData["return_data"] as ArrayList;
                    Hashtable row = returnData[0] as Hashtable;

                    if (row["value"] == null)
                    {
                        _myPSGuildValue.text = "-";
                        _myPSGuildRank.text = "-";

                        _myRank = 0;
                    }
                    else
                    {
                        int value = (int)(double)row["value"];

                        _myRank = (int)(double)row["rank"];

                        _myPSGuildValue.text = value.ToString();
                        _myPSGuildRank.text = _myRank.ToString();
                    }
                }
                else
                {
                    _myPSGuildValue.text = "-";
                    _myPSGuildRank.text = "-";

                    _myRank = 0;

                    int errorCode = msg.ErrorCode;
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
                }
                
            }, true);
        }
        else
        {
            _myPSGuildValue.text = "-";
            _myPSGuildRank.text = "-";

            _myRank = 0;
        }
        

        SydanoClient.Instance().SendBnMessage(CGSGenerator.RequestLeaderboard("guild_ps_lb", _startRank, _endRank), delegate (BnMessage msg) {

            Hashtable recvData = null;
            if (msg.IsMessageSuccess())
            {
                recvData = msg.GetRecvPayloadHash();

                ArrayList returnData = recvData["return_data"] as ArrayList;

                // Placeholders for rows without extra_data; a later row without it inherits the
                // previous guild's owner, VIP, name and level.
                int ownerVip = 99;
                string ownerNickname = "tempLeaderName";
                string guildName = "tempGuildName";
                int guildLevel = 99;

                foreach (Hashtable row in returnData)
                {
                    Hashtable extraData = row["extra_data"] as Hashtable;

                    if (extraData != null)
                    {
                        ownerVip = (int)(double)extraData["owner_vip"];
                        ownerNickname = (string)extraData["guild_owner_nickname"];

                        guildName = (string)extraData["guild_name"];
                        guildLevel = (int)(double)extraData["guild_level"];
                    }

                    int value = (int)(double)row["value"];
                    int rank = (int)(double)row["rank"];
                    string ownerId = (string)row["owner_id"];

                    // The viewer's own guild row is highlighted and gets no handler; every other
                    // row sends its owner_id to OnGuildItemClick when clicked.
                    LeaderboardItemGuild item = NGUITools.AddChild(_gridPSGuild.gameObject, _itemPrefab_PSGuild).GetComponent<LeaderboardItemGuild>();
                    item.init(rank == _myRank, rank, ownerNickname, ownerVip, guildName, guildLevel, value, ownerId);

                    if (rank != _myRank)
                    {
                        item.onItemClick += new LeaderboardItemBase.OnItemClickNotification(OnGuildItemClick);
                    }
                }

                _endRank = returnData.Count;

                _gridPSGuild.transform.localPosition = new Vector3(0, 139, 0);

                if (returnData.Count < 5)
                {
                    LockScroll();
                }
            }
            else
            {
                int errorCode = msg.ErrorCode;
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
            }
            
        }, true);
    }

    /// <summary>
    /// Works in two modes. In show-my-rank mode it asks only for the viewer's four role entries
    /// and, depending on how many have a score, shows a message, scrolls the full list to the one
    /// scored role, or replaces the grid with just those roles. Otherwise it loads ranks 1–100 and
    /// marks every row whose rank is one of the viewer's role ranks.
    /// </summary>
    protected void InitList_Event_Player(bool toTop = true)
    {
        if (_isShowMyRank)
        {
            if (string.IsNullOrEmpty(_eventID))
            {
                return;
            }
            
            // The board name wraps the event id, and the viewer's entries are keyed per role by
            // appending each of the four role names to the player id.
            string name = "player_" + _eventID + "_lb";
            ArrayList idList = new ArrayList();
            var accInfo = PlayerAccountManager.Instance.accountInfo;
            string playerId = accInfo.curPlayerID;
            idList.Add(playerId + "_warrior");
            idList.Add(playerId + "_assassin");
            idList.Add(playerId + "_mage");
            idList.Add(playerId + "_paladin");
            SydanoClient.Instance().SendBnMessage(CGSGenerator.RequestMyLeaderboardRank(name, idList), delegate (BnMessage msg) {

                Hashtable recvData = null;
                if (msg.IsMessageSuccess())
                {
                    recvData = msg.GetRecvPayloadHash();

                    ArrayList returnData = recvData["return_data"] as ArrayList;

                    string ownerId = string.Empty;
                    List<MyRoleRankData> rankList = new List<MyRoleRankData>();
                    // Rows without a value are roles with no score and are skipped. For example,
                    // an owner_id of "a_b_mage" gives roleTypeName "mage", while an owner_id with
                    // fewer than three parts gives an empty name.
                    foreach (Hashtable row in returnData)
                    {
                        if (row["value"] != null)
                        {
                            MyRoleRankData Rank = new MyRoleRankData();
                            Rank.point = (int)(double)row["value"];
                            Rank.rank = (int)(double)row["rank"];
                            ownerId = (string)row["owner_id"];
                            string[] s = ownerId.Split('_');
                            Rank.roleTypeName = s.Length > 2 ? s[2] : string.Empty;
                            rankList.Add(Rank);
                        }                        
                    }

                    // No scored role: tell the viewer and leave show-my-rank mode. Exactly one:
                    // use its rank as _myRank and let ScrollToMe load a window around it on the
                    // full board. Two or more: list only those roles.
                    if (rankList.Count < 2)
                    {
                        if (rankList.Count < 1)
                        {
                            UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_MESSAGE_PLAYER_NO_SCORE"));

                            _isShowMyRank = false;
                            if (onShowMyRank != null)
                            {
                                onShowMyRank(LeaderboardTypes.Event_Player, false);
                            }
                        }
                        else
                        {
                            // ScrollToMe sets _isShowMyRank and notifies listeners itself when the
                            // rank is non-zero, so this branch does neither.
                            _myRank = rankList[0].rank;
                            ScrollToMe();
                        }
                    }
                    else
                    {
                        // The grid is cleared only in this branch, after the reply arrives, so the
                        // other two outcomes leave the existing rows in place.
                        ClearList();

                        _startRank = 1;
                        _endRank = 100;
                        _scrollViewEventPlayer.enabled = true;

                        if (toTop)
                        {
                            ScrollToTop(false);
                        }

                        // Sorts ascending by rank, so ranks 40 and 12 list 12 first.
                        rankList.Sort(delegate (MyRoleRankData x, MyRoleRankData y) {
                                return x.rank - y.rank;
                            }
                        );

                        foreach (MyRoleRankData item in rankList)
                        {
                            LeaderboardItemEventPlayer newItem = NGUITools.AddChild(_gridEventPlayer.gameObject, _itemPrefab_EventPlayer).GetComponent<LeaderboardItemEventPlayer>();
                            // Every row here is the viewer's own, so each one is highlighted,
                            // shows the account nickname, gets an empty owner id and gets no click
                            // handler.
                            newItem.init(true, item.rank, accInfo.nickName, item.point, item.roleTypeName, string.Empty);
                        }

                        // Reposition lays out the new rows at once, before the grid is moved to
                        // its fixed offset.
                        _gridEventPlayer.Reposition();

                        _gridEventPlayer.transform.localPosition = new Vector3(0, 145, 0);

                        if (rankList.Count < 5)
                        {
                            LockScroll();
                        }

                        if (onShowMyRank != null)
                        {
                            onShowMyRank(LeaderboardTypes.Event_Player, true);
                        }
                    }
                }
                else
                {
                    int errorCode = msg.ErrorCode;
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
                }
                
            }, true);
        }
        else
        {
            // Normal mode clears the grid and resets the window before checking the event id, so
            // an empty id leaves an empty board.
            ClearList();

            _startRank = 1;
            _endRank = 100;
            _scrollViewEventPlayer.enabled = true;

            if (toTop)
            {
                ScrollToTop(false);
            }

            // My Rank
            if (string.IsNullOrEmpty(_eventID))
            {
                return;
            }
            
            string name = "player_" + _eventID + "_lb";
            // Cleared before the my-rank request so that only ranks from this board are matched.
            // The list callback reads it when its own reply is handled, so the viewer's rows are
            // marked only if the rank reply was handled first.
            _myRankList.Clear();

            ArrayList idList = new ArrayList();
            var accInfo = PlayerAccountManager.Instance.accountInfo;
            string playerId = accInfo.curPlayerID;
            idList.Add(playerId + "_warrior");
            idList.Add(playerId + "_assassin");
            idList.Add(playerId + "_mage");
            idList.Add(playerId + "_paladin");

            SydanoClient.Instance().SendBnMessage(CGSGenerator.RequestMyLeaderboardRank(name, idList), delegate (BnMessage msg) {

                Hashtable recvData = null;
                if (msg.IsMessageSuccess())
                {
                    recvData = msg.GetRecvPayloadHash();

                    ArrayList returnData = recvData["return_data"] as ArrayList;

                    foreach (Hashtable row in returnData)
                    {
                        if (row["value"] != null)
                        {
                            _myRankList.Add((int)(double)row["rank"]);
                        }
                    }
                }
                else
                {
                    int errorCode = msg.ErrorCode;
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
                }

            }, true);

            SydanoClient.Instance().SendBnMessage(CGSGenerator.RequestLeaderboard(name, _startRank, _endRank), delegate (BnMessage msg) {

                Hashtable recvData = null;
                if (msg.IsMessageSuccess())
                {
                    recvData = msg.GetRecvPayloadHash();

                    ArrayList returnData = recvData["return_data"] as ArrayList;

                    string nickname = "tempNickName";

                    foreach (Hashtable row in returnData)
                    {
                        Hashtable extraData = row["extra_data"] as Hashtable;

                        if (extraData != null)
                        {
                            nickname = (string)extraData["nickname"];
                        }

                        int value = (int)(double)row["value"];
                        int rank = (int)(double)row["rank"];
                        string ownerId = (string)row["owner_id"];
                        // The owner_id is split on "_": "a_b_mage" becomes owner id "a_b", used
                        // for the player detail request, and role "mage". The code needs at least
                        // two parts, since s[1] is read unconditionally.
                        string[] s = ownerId.Split('_');
                        ownerId = s[0] + "_" + s[1];    // Remove Role Type
                        string roleTypeName = s.Length > 2 ? s[2] : string.Empty;

                        LeaderboardItemEventPlayer item = NGUITools.AddChild(_gridEventPlayer.gameObject, _itemPrefab_EventPlayer).GetComponent<LeaderboardItemEventPlayer>();

                        bool isMyRank = _myRankList.Contains(rank);
                        
                        item.init(isMyRank, rank, nickname, value, roleTypeName, ownerId);

                        if (!isMyRank)
                        {
                            item.onItemClick += new LeaderboardItemBase.OnItemClickNotification(OnPlayerItemClick);
                        }
                    }

                    _endRank = returnData.Count;

                    _gridEventPlayer.transform.localPosition = new Vector3(0, 145, 0);

                    if (returnData.Count < 5)
                    {
                        LockScroll();
                    }

                    // A successful normal load always ends show-my-rank mode and tells listeners
                    // so.
                    _isShowMyRank = false;
                    if (onShowMyRank != null)
                    {
                        onShowMyRank(LeaderboardTypes.Event_Player, false);
                    }
                }
                else
                {
                    int errorCode = msg.ErrorCode;
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
                }
                

            }, true);
        }


    }

    /// <summary>
    /// Loads the event guild board from rank 1. When the account has a guild, the viewer's guild
    /// rank sets _myRank for highlighting; this board has no my-rank labels. An empty event id
    /// leaves the cleared grid empty and sends nothing.
    /// </summary>
    protected void InitList_Event_Guild(bool toTop = true)
    {
        ClearList();

        _startRank = 1;
        _endRank = 100;
        _scrollViewEventGuild.enabled = true;

        if (toTop)
        {
            ScrollToTop(false);
        }

        // My Rank
        if (string.IsNullOrEmpty(_eventID))
        {
            return;
        }
        
        string name = "guild_" + _eventID + "_lb";

        AccountInfo accInfo = PlayerAccountManager.Instance.accountInfo;
        if (!string.IsNullOrEmpty(accInfo.guildId))
        {
            ArrayList idList = new ArrayList();

            idList.Add(accInfo.guildId);

            SydanoClient.Instance().SendBnMessage(CGSGenerator.RequestMyLeaderboardRank(name, idList), delegate (BnMessage msg) {

                Hashtable recvData = null;
                if (msg.IsMessageSuccess())
                {
                    recvData = msg.GetRecvPayloadHash();

                    ArrayList returnData = recvData["return_data"] as ArrayList;
                    Hashtable row = returnData[0] as Hashtable;

                    if (row["value"] == null)
                    {
                        _myRank = 0;
                    }
                    else
                    {
                        _myRank = (int)(double)row["rank"];
                    }
                }
                else
                {
                    _myRank = 0;

                    int errorCode = msg.ErrorCode;
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
                }
                
            }, true);
        }

        SydanoClient.Instance().SendBnMessage(CGSGenerator.RequestLeaderboard(name, _startRank, _endRank), delegate (BnMessage msg) {

            Hashtable recvData = null;
            if (msg.IsMessageSuccess())
            {
                recvData = msg.GetRecvPayloadHash();

                ArrayList returnData = recvData["return_data"] as ArrayList;

                // Placeholder for a first row without extra_data; later rows without it reuse the
                // previous guild name.
                string guildName = "tempGuildName";

                foreach (Hashtable row in returnData)
                {
                    Hashtable extraData = row["extra_data"] as Hashtable;

                    if (extraData != null)
                    {
                        guildName = (string)extraData["guild_name"];
                    }

                    int value = (int)(double)row["value"];
                    int rank = (int)(double)row["rank"];
                    string ownerId = (string)row["owner_id"];

                    LeaderboardItemEventGuild item = NGUITools.AddChild(_gridEventGuild.gameObject, _itemPrefab_EventGuild).GetComponent<LeaderboardItemEventGuild>();
                    item.init(rank == _myRank, rank, guildName, value, ownerId);

                    if (rank != _myRank)
                    {
                        item.onItemClick += new LeaderboardItemBase.OnItemClickNotification(OnGuildItemClick);
                    }
                }

                _endRank = returnData.Count;

                _gridEventGuild.transform.localPosition = new Vector3(0, 145, 0);

                if (returnData.Count < 5)
                {
                    LockScroll();
                }

                // As on the event player board, a successful list load ends show-my-rank mode and
                // notifies listeners.
                _isShowMyRank = false;
                if (onShowMyRank != null)
                {
                    onShowMyRank(LeaderboardTypes.Event_Guild, false);
                }
            }
            else
            {
                int errorCode = msg.ErrorCode;
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
            }
            
        }, true);
    }

    /// <summary>
    /// Loads the PVP score board for the current event id. In show-my-rank mode the grid holds only
    /// the viewer's scored role rows, sorted by rank, and the mode flag is left as it is. Otherwise
    /// it works like the normal event player load, marking rows whose rank is in _myRankList.
    /// </summary>
    protected void InitList_PVP(bool toTop = true)
    {
        ClearList();

        _startRank = 1;
        _endRank = 100;
        _scrollViewPVP.enabled = true;

        if (toTop)
        {
            ScrollToTop(false);
        }

        if (string.IsNullOrEmpty(_eventID))
        {
            return;
        }
        
        // The PVP board name appends the event id at the end instead of wrapping it.
        string name = "player_pvp_score_lb_" + _eventID;

        if (_isShowMyRank)
        {
            ArrayList idList = new ArrayList();
            var accInfo = PlayerAccountManager.Instance.accountInfo;
            string playerId = accInfo.curPlayerID;
            idList.Add(playerId + "_warrior");
            idList.Add(playerId + "_assassin");
            idList.Add(playerId + "_mage");
            idList.Add(playerId + "_paladin");
            SydanoClient.Instance().SendBnMessage(CGSGenerator.RequestMyLeaderboardRank(name, idList), delegate (BnMessage msg) {

                Hashtable recvData = null;
                if (msg.IsMessageSuccess())
                {
                    recvData = msg.GetRecvPayloadHash();

                    ArrayList returnData = recvData["return_data"] as ArrayList;

                    string ownerId = string.Empty;
                    List<MyRoleRankData> rankList = new List<MyRoleRankData>();
                    foreach (Hashtable row in returnData)
                    {
                        if (row["value"] != null)
                        {
                            MyRoleRankData Rank = new MyRoleRankData();
                            Rank.point = (int)(double)row["value"];
                            Rank.rank = (int)(double)row["rank"];
                            ownerId = (string)row["owner_id"];
                            string[] s = ownerId.Split('_');
                            Rank.roleTypeName = s.Length > 2 ? s[2] : string.Empty;
                            rankList.Add(Rank);
                        }
                    }
                    rankList.Sort(delegate (MyRoleRankData x, MyRoleRankData y) {
                        return x.rank - y.rank;
                    }
);

                    // Unlike on the event player board, any number of scored roles, including
                    // none, is listed here with no message; an empty or short result just locks
                    // scrolling.
                    foreach (MyRoleRankData item in rankList)
                    {
                        LeaderboardItemPVP newItem = NGUITools.AddChild(_gridPVP.gameObject, _itemPrefab_PVP).GetComponent<LeaderboardItemPVP>();
                        newItem.init(true, item.rank, accInfo.nickName, item.point, item.roleTypeName,string.Empty);
                    }
                    _gridPVP.Reposition();

                    _gridPVP.transform.localPosition = new Vector3(0, 164, 0);

                    if (rankList.Count < 5)
                    {
                        LockScroll();
                    }
                }
                else
                {
                    int errorCode = msg.ErrorCode;
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
                }
               
            }, true);
        }
        else
        { 
            // Cleared before the my-rank request; as on the event board, the list callback sees
            // whatever ranks have arrived by the time it runs.
            _myRankList.Clear();

            ArrayList idList = new ArrayList();
            var accInfo = PlayerAccountManager.Instance.accountInfo;
            string playerId = accInfo.curPlayerID;
            idList.Add(playerId + "_warrior");
            idList.Add(playerId + "_assassin");
            idList.Add(playerId + "_mage");
            idList.Add(playerId + "_paladin");

            SydanoClient.Instance().SendBnMessage(CGSGenerator.RequestMyLeaderboardRank(name, idList), delegate (BnMessage msg) {

                Hashtable recvData = null;

                if (msg.IsMessageSuccess())
                {
                    recvData = msg.GetRecvPayloadHash();

                    ArrayList returnData = recvData["return_data"] as ArrayList;

                    foreach (Hashtable row in returnData)
                    {
                        if (row["value"] != null)
                        {
                            _myRankList.Add((int)(double)row["rank"]);
                        }
                    }
                }
                else
                {
                    int errorCode = msg.ErrorCode;
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
                }
                

            }, true);

            SydanoClient.Instance().SendBnMessage(CGSGenerator.RequestLeaderboard(name, _startRank, _endRank), delegate (BnMessage msg) {

                Hashtable recvData = null;
                if (msg.IsMessageSuccess())
                {
                    recvData = msg.GetRecvPayloadHash();

                    ArrayList returnData = recvData["return_data"] as ArrayList;

                    string nickname = "tempNickName";

                    foreach (Hashtable row in returnData)
                    {
                        Hashtable extraData = row["extra_data"] as Hashtable;

                        if (extraData != null)
                        {
                            nickname = (string)extraData["nickname"];
                        }

                        int value = (int)(double)row["value"];
                        int rank = (int)(double)row["rank"];
                        string ownerId = (string)row["owner_id"];
                        string[] s = ownerId.Split('_');
                        ownerId = s[0] + "_" + s[1];    // Remove Role Type
                        string roleTypeName = s.Length > 2 ? s[2] : string.Empty;

                        LeaderboardItemPVP item = NGUITools.AddChild(_gridPVP.gameObject, _itemPrefab_PVP).GetComponent<LeaderboardItemPVP>();

                        bool isMyRank = _myRankList.Contains(rank);

                        item.init(isMyRank, rank, nickname, value, roleTypeName, ownerId);

                        if (!isMyRank)
                        {
                            item.onItemClick += new LeaderboardItemBase.OnItemClickNotification(OnPlayerItemClick);
                        }
                    }

                    _endRank = returnData.Count;

                    _gridPVP.transform.localPosition = new Vector3(0, 164, 0);

                    if (returnData.Count < 5)
                    {
                        LockScroll();
                    }
                }
                else
                {
                    int errorCode = msg.ErrorCode;
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
                }
                
            }, true);
        }
    }

    /// <summary>
    /// Loads the fame board from rank 1 with a single list request. No own-rank request is sent,
    /// and this method clears _myRankList without adding any ranks to it.
    /// </summary>
    protected void InitList_Fame(bool toTop = true)
    {
        ClearList();

        _startRank = 1;
        _endRank = 100;
        _scrollViewFame.enabled = true;

        if (toTop)
        {
            ScrollToTop(false);
        }

        // The fame board name is fixed and does not depend on the event id.
        string name = "player_pvp_fame_lb";
        _myRankList.Clear();

        SydanoClient.Instance().SendBnMessage(CGSGenerator.RequestLeaderboard(name, _startRank, _endRank), delegate (BnMessage msg) {

            Hashtable recvData = null;
            if (msg.IsMessageSuccess())
            {
                recvData = msg.GetRecvPayloadHash();

                ArrayList returnData = recvData["return_data"] as ArrayList;

                // Placeholders for a first row without extra_data; later rows without it reuse the
                // previous row's player fields.
                string nickname = "tempNickName";
                int vip = 0;
                string guildName = "tempGuildName";
                string tournamentID = "--/--/----";
                int curRank = 0;
                string roleTypeName = string.Empty;
                string myTournamentDay = string.Empty;
                string playerId = string.Empty;

                foreach (Hashtable row in returnData)
                {
                    Hashtable extraData = row["extra_data"] as Hashtable;

                    if (extraData != null)
                    {
                        nickname = (string)extraData["nickname"];
                        vip = (int)(double)extraData["vip"];
                        guildName = (string)extraData["guild_name"];

                        if (string.IsNullOrEmpty(guildName))
                        {
                            guildName = "-";
                        }

                        roleTypeName = (string)extraData["role_id"];
                        myTournamentDay = (string)extraData["tournament_id"];
                        playerId = (string)extraData["player_id"];
                    }

                    curRank = (int)(double)row["rank"];
                    // Rearranges tournament_id from characters 0–3, 4–5 and 6–7 into "4-5/6-7/0-3"
                    // order, so "abcdefgh" becomes "ef/gh/abcd". Substring throws for any id
                    // shorter than eight characters, including the empty default used when the
                    // first row has no extra_data.
                    tournamentID = myTournamentDay.Substring(4, 2) + "/" + myTournamentDay.Substring(6, 2) + "/" + myTournamentDay.Substring(0, 4);

                    LeaderboardItemFame item = NGUITools.AddChild(_gridFame.gameObject, _itemPrefab_Fame).GetComponent<LeaderboardItemFame>();

                    bool isMyRank = _myRankList.Contains(curRank);

                    // The row receives the player id from extra_data rather than the row's
                    // owner_id.
                    item.init(isMyRank, curRank, nickname, vip, guildName, tournamentID, roleTypeName, playerId);

                    if (!isMyRank)
                    {
                        item.onItemClick += new LeaderboardItemBase.OnItemClickNotification(OnPlayerItemClick);
                    }
                }

                _endRank = returnData.Count;

                _gridFame.transform.localPosition = new Vector3(0, 145, 0);

                if (returnData.Count < 5)
                {
                    LockScroll();
                }
            }
            else
            {
                int errorCode = msg.ErrorCode;
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
            }
            
        }, true);
    }

    /// <summary>
    /// Moves the window to newStart..newEnd by comparing each edge with the old window, destroying
    /// rows that fall outside and fetching ranges that are missing. For example, 1–100 to 11–110
    /// removes 1–10 and fetches 101–110, and 11–110 to 1–100 fetches 1–10 and removes 101–110.
    /// </summary>
    protected void SetListRange(int newStart, int newEnd)
    {
        // Only the start is clamped to 1; newEnd is used as given.
        if (newStart < 1)
        {
            newStart = 1;
        }

        int oldStart = _startRank;
        int oldEnd = _endRank;

        _startRank = newStart;
        _endRank = newEnd;

        bool willSend = false;

        if (oldStart > newStart)
        {
            // Fetches the ranks above the old start. The callback's end is oldStart - 1, which
            // normally differs from the new _endRank, so this fetch does not shrink the window's
            // end.
            ModifyList(true, newStart, oldStart - 1);
            willSend = true;
        }
        else if (oldStart < newStart)
        {
            ModifyList(false, oldStart, newStart - 1);
        }

        if (oldEnd < newEnd)
        {
            // Math.Max starts the fetch at newStart when the new window lies wholly past the old
            // one. For example, 1–100 to 180–279 fetches 180–279, while the removal branch above
            // drops 1–100.
            ModifyList(true, Math.Max(oldEnd + 1, newStart), newEnd);
            willSend = true;
        }
        else if (oldEnd > newEnd)
        {
            ModifyList(false, newEnd + 1, oldEnd);
        }

        // Fires at once only when no fetch was sent, for example when the window only shrinks;
        // otherwise each fetch reply raises onAddListDone itself.
        if (!willSend)
        {
            if (onAddListDone != null)
            {
                onAddListDone();
            }
        }
    }

    /// <summary>
    /// Adding delegates to the board's AddList_* fetch; removing destroys every grid child whose
    /// rank lies in start..end inclusive. Child names are parsed as ranks, so every row in a grid
    /// must be named with its rank number, or int.Parse throws.
    /// </summary>
    protected void ModifyList(bool isAdd, int start, int end)
    {
        switch (_curType)
        {
            case LeaderboardTypes.PS_Player:
                if (isAdd)
                {
                    AddList_PSPlayer(start, end);
                }
                else
                {
                    // Children are collected first and destroyed afterwards so the transform
                    // enumeration does not change while it runs. Each child is unparented before
                    // NGUITools.Destroy so it leaves the grid immediately.
                    List<Transform> toDestroyList = new List<Transform>();

                    foreach (Transform child in _gridPSPlayer.transform)
                    {
                        int rank = int.Parse(child.name);

                        if (rank >= start && rank <= end)
                        {
                            toDestroyList.Add(child);
                        }
                    }

                    foreach (Transform child in toDestroyList)
                    {
                        child.parent = null;
                        NGUITools.Destroy(child.gameObject);
                    }

                    toDestroyList.Clear();
                }
                break;
            case LeaderboardTypes.PS_Guild:
                if (isAdd)
                {
                    AddList_PSGuild(start, end);
                }
                else
                {
                    List<Transform> toDestroyList = new List<Transform>();

                    foreach (Transform child in _gridPSGuild.transform)
                    {
                        int rank = int.Parse(child.name);

                        if (rank >= start && rank <= end)
                        {
                            toDestroyList.Add(child);
                        }
                    }

                    foreach (Transform child in toDestroyList)
                    {
                        child.parent = null;
                        NGUITools.Destroy(child.gameObject);
                    }

                    toDestroyList.Clear();
                }
                break;
            case LeaderboardTypes.Event_Player:
                if (isAdd)
                {
                    AddList_EventPlayer(start, end);
                }
                else
                {
                    List<Transform> toDestroyList = new List<Transform>();

                    foreach (Transform child in _gridEventPlayer.transform)
                    {
                        int rank = int.Parse(child.name);

                        if (rank >= start && rank <= end)
                        {
                            toDestroyList.Add(child);
                        }
                    }

                    foreach (Transform child in toDestroyList)
                    {
                        child.parent = null;
                        NGUITools.Destroy(child.gameObject);
                    }

                    toDestroyList.Clear();
                }
                break;
            case LeaderboardTypes.Event_Guild:
                if (isAdd)
                {
                    AddList_EventGuild(start, end);
                }
                else
                {
                    List<Transform> toDestroyList = new List<Transform>();

                    foreach (Transform child in _gridEventGuild.transform)
                    {
                        int rank = int.Parse(child.name);

                        if (rank >= start && rank <= end)
                        {
                            toDestroyList.Add(child);
                        }
                    }

                    foreach (Transform child in toDestroyList)
                    {
                        child.parent = null;
                        NGUITools.Destroy(child.gameObject);
                    }

                    toDestroyList.Clear();
                }
                break;
            case LeaderboardTypes.PVP:
                if (isAdd)
                {
                    AddList_PVP(start, end);
                }
                else
                {
                    List<Transform> toDestroyList = new List<Transform>();

                    foreach (Transform child in _gridPVP.transform)
                    {
                        int rank = int.Parse(child.name);

                        if (rank >= start && rank <= end)
                        {
                            toDestroyList.Add(child);
                        }
                    }

                    foreach (Transform child in toDestroyList)
                    {
                        child.parent = null;
                        NGUITools.Destroy(child.gameObject);
                    }

                    toDestroyList.Clear();
                }
                break;
            case LeaderboardTypes.Fame:
                if (isAdd)
                {
                    AddList_Fame(start, end);
                }
                else
                {
                    List<Transform> toDestroyList = new List<Transform>();

                    foreach (Transform child in _gridFame.transform)
                    {
                        int rank = int.Parse(child.name);

                        if (rank >= start && rank <= end)
                        {
                            toDestroyList.Add(child);
                        }
                    }

                    foreach (Transform child in toDestroyList)
                    {
                        child.parent = null;
                        NGUITools.Destroy(child.gameObject);
                    }

                    toDestroyList.Clear();
                }
                break;
        }
    }

    /// <summary>
    /// Fetches ranks start..end of the selected class board and appends rows. A class with no board
    /// name returns before any request, so onAddListDone is not raised for it.
    /// </summary>
    protected void AddList_PSPlayer(int start, int end)
    {
        string name;
        switch(_curPlayerClassType)
        {
            case LeaderboardPlayerClassTypes.Total:
                name = "player_ps_lb";
                break;
            case LeaderboardPlayerClassTypes.Warrior:
                name = "player_warrior_lb";
                break;
            case LeaderboardPlayerClassTypes.Assassin:
                name = "player_assassin_lb";
                break;
            case LeaderboardPlayerClassTypes.Mage:
                name = "player_mage_lb";
                break;
            default:
                return;
        }
        SydanoClient.Instance().SendBnMessage(CGSGenerator.RequestLeaderboard(name, start, end), delegate (BnMessage msg) {

            Hashtable recvData = null;
            if (msg.IsMessageSuccess())
            {
                recvData = msg.GetRecvPayloadHash();

                ArrayList returnData = recvData["return_data"] as ArrayList;

                // Only a fetch that reaches the current end of the window may shrink _endRank;
                // this is checked when the reply is handled.
                bool willUpdateEnd = (end == _endRank);

                int vip = 99;
                string nickname = "tempNickName";
                string guildName = "tempGuildName";

                int value;
                // Starts one below start, so an empty reply can be recognised after the loop.
                int rank = start - 1;
                string ownerId = string.Empty;

                foreach (Hashtable row in returnData)
                {
                    Hashtable extraData = row["extra_data"] as Hashtable;

                    if (extraData != null)
                    {
                        vip = (int)(double)extraData["vip"];
                        nickname = (string)extraData["nickname"];

                        guildName = (string)extraData["guild_name"];
                        if (string.IsNullOrEmpty(guildName))
                        {
                            guildName = Localization.instance.Get("-");
                        }
                    }

                    value = (int)(double)row["value"];
                    rank = (int)(double)row["rank"];
                    ownerId = (string)row["owner_id"];

                    LeaderboardItemPlayer item = NGUITools.AddChild(_gridPSPlayer.gameObject, _itemPrefab_PSPlayer).GetComponent<LeaderboardItemPlayer>();
                    item.init(_myRank == rank, rank, nickname, vip, guildName, value, ownerId);

                    if (_myRank != rank)
                    {
                        item.onItemClick += new LeaderboardItemBase.OnItemClickNotification(OnPlayerItemClick);
                    }
                }

                // If the tail fetch came back short, _endRank drops to the last rank received;
                // asking for 101–110 and getting up to 103 sets 103. An empty reply leaves rank at
                // start - 1, so the end falls back to 100 and restrictWithinPanel, which
                // OnDragStarted turned off, is switched back on.
                if (willUpdateEnd && _endRank > rank)
                {
                    _endRank = rank;

                    if (rank == start - 1)
                    {
                        _scrollViewPSPlayer.restrictWithinPanel = true;
                    }
                }

                if (onAddListDone != null)
                {
                    onAddListDone();
                }
            }
            else
            {
                int errorCode = msg.ErrorCode;
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
            }
           
        }, true);
    }

    /// <summary>
    /// Guild counterpart of AddList_PSPlayer on the fixed guild power-score board, with the same
    /// tail shrink and empty-reply handling; highlighting compares against _myRank.
    /// </summary>
    protected void AddList_PSGuild(int start, int end)
    {
        SydanoClient.Instance().SendBnMessage(CGSGenerator.RequestLeaderboard("guild_ps_lb", start, end), delegate (BnMessage msg) {

            Hashtable recvData = null;
            if (msg.IsMessageSuccess())
            {
                recvData = msg.GetRecvPayloadHash();

                ArrayList returnData = recvData["return_data"] as ArrayList;

                int ownerVip = 99;
                string ownerNickname = "tempLeaderName";
                string guildName = "tempGuildName";
                int guildLevel = 99;
                int value;
                int rank = start - 1;
                string ownerId = string.Empty;
                // Checked when the reply is handled, so only a fetch that still ends at the
                // window's end may shrink it.
                bool willUpdateEnd = (end == _endRank);

                foreach (Hashtable row in returnData)
                {
                    Hashtable extraData = row["extra_data"] as Hashtable;

                    if (extraData != null)
                    {
                        ownerVip = (int)(double)extraData["owner_vip"];
                        ownerNickname = (string)extraData["guild_owner_nickname"];

                        guildName = (string)extraData["guild_name"];
                        guildLevel = (int)(double)extraData["guild_level"];
                    }

                    value = (int)(double)row["value"];
                    rank = (int)(double)row["rank"];
                    ownerId = (string)row["owner_id"];

                    LeaderboardItemGuild item = NGUITools.AddChild(_gridPSGuild.gameObject, _itemPrefab_PSGuild).GetComponent<LeaderboardItemGuild>();
                    item.init(_myRank == rank, rank, ownerNickname, ownerVip, guildName, guildLevel, value, ownerId);

                    if (rank != _myRank)
                    {
                        item.onItemClick += new LeaderboardItemBase.OnItemClickNotification(OnGuildItemClick);
                    }
                }

                if (willUpdateEnd && _endRank > rank)
                {
                    _endRank = rank;

                    if (rank == start - 1)
                    {
                        _scrollViewPSGuild.restrictWithinPanel = true;
                    }
                }

                if (onAddListDone != null)
                {
                    onAddListDone();
                }
            }
            else
            {
                int errorCode = msg.ErrorCode;
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
            }
            
        }, true);
    }

    /// <summary>
    /// Appends event player rows for start..end. Highlighting uses the role ranks collected by the
    /// last normal load, and the role part is split off owner_id as in InitList_Event_Player.
    /// </summary>
    protected void AddList_EventPlayer(int start, int end)
    {
        string name = "player_" + _eventID + "_lb";
        SydanoClient.Instance().SendBnMessage(CGSGenerator.RequestLeaderboard(name, start, end), delegate (BnMessage msg) {

            Hashtable recvData = null;
            if (msg.IsMessageSuccess())
            {
                recvData = msg.GetRecvPayloadHash();

                ArrayList returnData = recvData["return_data"] as ArrayList;

                bool willUpdateEnd = (end == _endRank);

                string nickname = "tempNickName";

                int value;
                int rank = start - 1;
                string ownerId = string.Empty;
                bool isMyRank = false;

                foreach (Hashtable row in returnData)
                {
                    Hashtable extraData = row["extra_data"] as Hashtable;

                    if (extraData != null)
                    {
                        nickname = (string)extraData["nickname"];
                    }

                    value = (int)(double)row["value"];
                    rank = (int)(double)row["rank"];
                    ownerId = (string)row["owner_id"];
                    string[] s = ownerId.Split('_');
                    ownerId = s[0] + "_" + s[1];    // Remove Role Type
                    string roleTypeName = s.Length > 2 ? s[2] : string.Empty;

                    LeaderboardItemEventPlayer item = NGUITools.AddChild(_gridEventPlayer.gameObject, _itemPrefab_EventPlayer).GetComponent<LeaderboardItemEventPlayer>();
                    isMyRank = _myRankList.Contains(rank);
                    item.init(isMyRank, rank, nickname, value, roleTypeName, ownerId);

                    if (!isMyRank)
                    {
                        item.onItemClick += new LeaderboardItemBase.OnItemClickNotification(OnPlayerItemClick);
                    }
                }

                if (willUpdateEnd && _endRank > rank)
                {
                    _endRank = rank;

                    if (rank == start - 1)
                    {
                        _scrollViewEventPlayer.restrictWithinPanel = true;
                    }
                }

                if (onAddListDone != null)
                {
                    onAddListDone();
                }
            }
            else
            {
                int errorCode = msg.ErrorCode;
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
            }
          
        }, true);
    }

    /// <summary>
    /// Appends event guild rows for start..end; the row whose rank equals _myRank is highlighted
    /// and gets no click handler.
    /// </summary>
    protected void AddList_EventGuild(int start, int end)
    {
        string name = "guild_" + _eventID + "_lb";
        SydanoClient.Instance().SendBnMessage(CGSGenerator.RequestLeaderboard(name, start, end), delegate (BnMessage msg) {

            Hashtable recvData = null;
            if (msg.IsMessageSuccess())
            {
                recvData = msg.GetRecvPayloadHash();

                ArrayList returnData = recvData["return_data"] as ArrayList;

                bool willUpdateEnd = (end == _endRank);

                string guildName = "tempGuildName";

                int value;
                int rank = start - 1;
                string ownerId = string.Empty;


                foreach (Hashtable row in returnData)
                {
                    Hashtable extraData = row["extra_data"] as Hashtable;

                    if (extraData != null)
                    {
                        guildName = (string)extraData["guild_name"];
                    }

                    value = (int)(double)row["value"];
                    rank = (int)(double)row["rank"];
                    ownerId = (string)row["owner_id"];

                    LeaderboardItemEventGuild item = NGUITools.AddChild(_gridEventGuild.gameObject, _itemPrefab_EventGuild).GetComponent<LeaderboardItemEventGuild>();
                    item.init(_myRank == rank, rank, guildName, value, ownerId);

                    if (_myRank != rank)
                    {
                        item.onItemClick += new LeaderboardItemBase.OnItemClickNotification(OnGuildItemClick);
                    }
                }

                if (willUpdateEnd && _endRank > rank)
                {
                    _endRank = rank;

                    if (rank == start - 1)
                    {
                        _scrollViewEventGuild.restrictWithinPanel = true;
                    }
                }

                if (onAddListDone != null)
                {
                    onAddListDone();
                }
            }
            else
            {
                int errorCode = msg.ErrorCode;
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
            }
            
        }, true);
    }

    /// <summary>
    /// PVP counterpart of AddList_EventPlayer, built on the board name that ends with the event id.
    /// </summary>
    protected void AddList_PVP(int start, int end)
    {
        string name = "player_pvp_score_lb_" + _eventID;
        SydanoClient.Instance().SendBnMessage(CGSGenerator.RequestLeaderboard(name, start, end), delegate (BnMessage msg) {

            Hashtable recvData = null;
            if (msg.IsMessageSuccess())
            {
                recvData = msg.GetRecvPayloadHash();

                ArrayList returnData = recvData["return_data"] as ArrayList;

                bool willUpdateEnd = (end == _endRank);

                string nickname = "tempNickName";

                int value;
                int rank = start - 1;
                string ownerId = string.Empty;
                bool isMyRank = false;

                foreach (Hashtable row in returnData)
                {
                    Hashtable extraData = row["extra_data"] as Hashtable;

                    if (extraData != null)
                    {
                        nickname = (string)extraData["nickname"];
                    }

                    value = (int)(double)row["value"];
                    rank = (int)(double)row["rank"];
                    ownerId = (string)row["owner_id"];
                    string[] s = ownerId.Split('_');
                    ownerId = s[0] + "_" + s[1];    // Remove Role Type
                    string roleTypeName = s.Length > 2 ? s[2] : string.Empty;

                    LeaderboardItemPVP item = NGUITools.AddChild(_gridPVP.gameObject, _itemPrefab_PVP).GetComponent<LeaderboardItemPVP>();
                    isMyRank = _myRankList.Contains(rank);
                    item.init(isMyRank, rank, nickname, value, roleTypeName, ownerId);

                    if (!isMyRank)
                    {
                        item.onItemClick += new LeaderboardItemBase.OnItemClickNotification(OnPlayerItemClick);
                    }
                }

                if (willUpdateEnd && _endRank > rank)
                {
                    _endRank = rank;

                    if (rank == start - 1)
                    {
                        _scrollViewPVP.restrictWithinPanel = true;
                    }
                }

                if (onAddListDone != null)
                {
                    onAddListDone();
                }
            }
            else
            {
                int errorCode = msg.ErrorCode;
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
            }
           
        }, true);
    }

    /// <summary>
    /// Appends fame rows for start..end, with the same date formatting and the same eight-character
    /// requirement on tournament_id as InitList_Fame.
    /// </summary>
    protected void AddList_Fame(int start, int end)
    {
        string name = "player_pvp_fame_lb";
        SydanoClient.Instance().SendBnMessage(CGSGenerator.RequestLeaderboard(name, start, end), delegate (BnMessage msg) {

            Hashtable recvData = null;
            if (msg.IsMessageSuccess())
            {
                recvData = msg.GetRecvPayloadHash();

                ArrayList returnData = recvData["return_data"] as ArrayList;

                bool willUpdateEnd = (end == _endRank);

                string nickname = "tempNickName";
                int vip = 0;
                string guildName = "tempGuildName";
                string tournamentID = "--/--/----";
                int curRank = start - 1;
                string roleTypeName = string.Empty;
                string myTournamentDay = string.Empty;
                string playerId = string.Empty;

                bool isMyRank = false;

                foreach (Hashtable row in returnData)
                {
                    Hashtable extraData = row["extra_data"] as Hashtable;

                    if (extraData != null)
                    {
                        nickname = (string)extraData["nickname"];
                        vip = (int)(double)extraData["vip"];
                        guildName = (string)extraData["guild_name"];

                        if (string.IsNullOrEmpty(guildName))
                        {
                            guildName = "-";
                        }

                        roleTypeName = (string)extraData["role_id"];
                        myTournamentDay = (string)extraData["tournament_id"];
                        playerId = (string)extraData["player_id"];
                    }

                    curRank = (int)(double)row["rank"];
                    tournamentID = myTournamentDay.Substring(4, 2) + "/" + myTournamentDay.Substring(6, 2) + "/" + myTournamentDay.Substring(0, 4);

                    LeaderboardItemFame item = NGUITools.AddChild(_gridFame.gameObject, _itemPrefab_Fame).GetComponent<LeaderboardItemFame>();

                    isMyRank = _myRankList.Contains(curRank);

                    item.init(isMyRank, curRank, nickname, vip, guildName, tournamentID, roleTypeName, playerId);

                    if (!isMyRank)
                    {
                        item.onItemClick += new LeaderboardItemBase.OnItemClickNotification(OnPlayerItemClick);
                    }
                }

                // Same tail shrink as the other boards, tracked here through curRank, which also
                // starts at start - 1.
                if (willUpdateEnd && _endRank > curRank)
                {
                    _endRank = curRank;

                    if (curRank == start - 1)
                    {
                        _scrollViewFame.restrictWithinPanel = true;
                    }
                }

                if (onAddListDone != null)
                {
                    onAddListDone();
                }
            }
            else
            {
                int errorCode = msg.ErrorCode;
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
            }
           
        }, true);
    }

    /// <summary>
    /// Decides after each drag whether to page. CalculateConstrainOffset gives how far the content
    /// must move to sit inside the panel. A y above 0.1 pages toward lower ranks if any are
    /// unloaded, a y below -0.1 pages toward higher ranks, and otherwise panel restriction is
    /// switched back on.
    /// </summary>
    protected void OnDragFinished()
    {
        Vector3 offset = new Vector3();

        switch (_curType)
        {
            case LeaderboardTypes.PS_Player:
                Bounds boundsPSPlayer = _scrollViewPSPlayer.bounds;
                offset = _scrollViewPSPlayer.GetComponent<UIPanel>().CalculateConstrainOffset(boundsPSPlayer.min, boundsPSPlayer.max);
                break;
            case LeaderboardTypes.PS_Guild:
                Bounds boundsPSGuild = _scrollViewPSGuild.bounds;
                offset = _scrollViewPSGuild.GetComponent<UIPanel>().CalculateConstrainOffset(boundsPSGuild.min, boundsPSGuild.max);
                break;
            case LeaderboardTypes.Event_Player:
                Bounds boundsEventPlayer = _scrollViewEventPlayer.bounds;
                offset = _scrollViewEventPlayer.GetComponent<UIPanel>().CalculateConstrainOffset(boundsEventPlayer.min, boundsEventPlayer.max);
                break;
            case LeaderboardTypes.Event_Guild:
                Bounds boundsEventGuild = _scrollViewEventGuild.bounds;
                offset = _scrollViewEventGuild.GetComponent<UIPanel>().CalculateConstrainOffset(boundsEventGuild.min, boundsEventGuild.max);
                break;
            case LeaderboardTypes.PVP:
                Bounds boundsPVP = _scrollViewPVP.bounds;
                offset = _scrollViewPVP.GetComponent<UIPanel>().CalculateConstrainOffset(boundsPVP.min, boundsPVP.max);
                break;
            case LeaderboardTypes.Fame:
                Bounds boundsFame = _scrollViewFame.bounds;
                offset = _scrollViewFame.GetComponent<UIPanel>().CalculateConstrainOffset(boundsFame.min, boundsFame.max);
                break;
        }

        // Only vertical overshoot decides paging.
        offset.x = 0;

        if (offset.y > 0.1f)
        {
            if (_startRank > 1)
            {
                if (!_isShowing)
                {
                    _isShowing = true;

                    // Shifts the window up by ten ranks while keeping it 100 wide; for example,
                    // 41–140 becomes 31–130.
                    int newStart = _startRank - 10;

                    if (newStart < 1)
                    {
                        newStart = 1;
                    }

                    int newEnd = _endRank;

                    if (newEnd - newStart > 99)
                    {
                        newEnd = newStart + 99;
                    }
                    SetListRange(newStart, newEnd);
                }
                // Returning here skips re-enabling restrictWithinPanel. It stays off until a later
                // drag ends without paging or a tail fetch comes back empty.
                return;
            }
        }
        else if (offset.y < -0.1f)
        {
            if (!_isShowing)
            {
                _isShowing = true;

                // Shifts the window down by ten ranks and trims the start if it grows past 100
                // ranks: 1–100 becomes 11–110, while 1–37 becomes 1–47.
                int newEnd = _endRank + 10;

                int newStart = _startRank;

                if (newEnd - newStart > 99)
                {
                    newStart = newEnd - 99;
                }
                SetListRange(newStart, newEnd);
            }
            return;
        }

        // No paging this time, so restriction is restored on every view and the content settles
        // back inside its panel.
        _scrollViewPSPlayer.restrictWithinPanel = true;
        _scrollViewPSGuild.restrictWithinPanel = true;
        _scrollViewEventPlayer.restrictWithinPanel = true;
        _scrollViewEventGuild.restrictWithinPanel = true;
        _scrollViewPVP.restrictWithinPanel = true;
        _scrollViewFame.restrictWithinPanel = true;
    }

    /// <summary>
    /// Turns off panel restriction on all six views so the user can pull past either end, which
    /// creates the overshoot OnDragFinished measures. It also re-arms paging for this drag.
    /// </summary>
    protected void OnDragStarted()
    {
        _scrollViewPSPlayer.restrictWithinPanel = false;
        _scrollViewPSGuild.restrictWithinPanel = false;
        _scrollViewEventPlayer.restrictWithinPanel = false;
        _scrollViewEventGuild.restrictWithinPanel = false;
        _scrollViewPVP.restrictWithinPanel = false;
        _scrollViewFame.restrictWithinPanel = false;

        _isShowing = false;
    }

    /// <summary>
    /// Runs once after a ScrollToMe window load: it unsubscribes itself first, then moves the event
    /// scroll view so the row named after _myRank sits at the stored top. With a top y of 120 and a
    /// row at y -900, the target y is 1020. The row must be in the grid, or FindChild returns null.
    /// </summary>
    public void StartScrollToMe()
    {
        onAddListDone -= StartScrollToMe;

        switch (_curType)
        {
            case LeaderboardTypes.Event_Player:
                {
                    Vector3 pos = _gridEventPlayer.transform.FindChild(_myRank.ToString()).localPosition;
                    pos.y = -pos.y + _topPosEventPlayer.y;
                    _scrollViewEventPlayer.MoveRelative(pos - _scrollViewEventPlayer.transform.localPosition);
                    // Springs the view back within its bounds on the vertical axis only, so a row
                    // near the end of the list does not leave empty space below it.
                    _scrollViewEventPlayer.RestrictWithinBounds(false, false, true);
                }
                break;
            case LeaderboardTypes.Event_Guild:
                {
                    Vector3 pos = _gridEventGuild.transform.FindChild(_myRank.ToString()).localPosition;
                    pos.y = -pos.y + _topPosEventGuild.y;
                    _scrollViewEventGuild.MoveRelative(pos - _scrollViewEventGuild.transform.localPosition);
                    _scrollViewEventGuild.RestrictWithinBounds(false, false, true);
                }
                break;
        }
    }

    /// <summary>
    /// Toggles the class dropdown; the arrow glyph follows the dropdown's new visibility.
    /// </summary>
    public void OnClickClassTag()
    {
        _player_SelectClass.SetActive(!_player_SelectClass.activeSelf);
        _player_Triangle.text = (_player_SelectClass.activeSelf) ? "▼" : "▲";
    }

    /// <summary>
    /// Each class button first toggles the dropdown through OnClickClassTag, then reloads the
    /// player board from the top only if the class actually changed.
    /// </summary>
    public void OnClickTotal()
    {
        OnClickClassTag();
        if (_curPlayerClassType == LeaderboardPlayerClassTypes.Total)
            return;
        _player_ClassLabel.text = _strTotal;
        _curPlayerClassType = LeaderboardPlayerClassTypes.Total;
        InitList_PS_Player();
    }
    public void OnClickWarrior()
    {
        OnClickClassTag();
        if (_curPlayerClassType == LeaderboardPlayerClassTypes.Warrior)
            return;
        _player_ClassLabel.text = _strWarrior;
        _curPlayerClassType = LeaderboardPlayerClassTypes.Warrior;
        InitList_PS_Player();
    }

    public void OnClickAssassin()
    {
        OnClickClassTag();
        if (_curPlayerClassType == LeaderboardPlayerClassTypes.Assassin)
            return;
        _player_ClassLabel.text = _strAssassin;
        _curPlayerClassType = LeaderboardPlayerClassTypes.Assassin;
        InitList_PS_Player();
    }

    public void OnClickMage()
    {
        OnClickClassTag();
        if (_curPlayerClassType == LeaderboardPlayerClassTypes.Mage)
            return;
        _player_ClassLabel.text = _strMage;
        _curPlayerClassType = LeaderboardPlayerClassTypes.Mage;
        InitList_PS_Player();
    }

    /// <summary>
    /// While the current role's PVP is locked it shows the unlock-level message; otherwise it opens
    /// the PVP intro through CommonDataManager.
    /// </summary>
    public void OnClickArena()
    {
        if (!PlayerAccountManager.Instance.accountInfo.curRoleInfo.pvpInfo.unlocked)
        {
            string node = string.Format(Localization.instance.Get("IDS_UNLOCK_LEVEL"), 10);
            UIMessageBoxManager.Instance.ShowMessageBox(node);
        }
        else
        {
            Singleton<CommonDataManager>.Instance.OpenUIPvPIntro();
        }
    }

    /// <summary>
    /// With spring true it animates toward the stored top through SpringPanel at strength 8; with
    /// spring false it jumps there at once by moving the view by its distance from the current
    /// position. Each loader calls it with false.
    /// </summary>
    protected void ScrollToTop(bool spring)
    {
        switch (_curType)
        {
            case LeaderboardTypes.PS_Player:
                if (spring)
                {
                    SpringPanel.Begin(_scrollViewPSPlayer.panel.cachedGameObject, _topPosPSPlayer, 8f);
                }
                else
                {
                    _scrollViewPSPlayer.MoveRelative(_topPosPSPlayer - _scrollViewPSPlayer.transform.localPosition);
                }

                break;
            case LeaderboardTypes.PS_Guild:
                if (spring)
                {
                    SpringPanel.Begin(_scrollViewPSGuild.panel.cachedGameObject, _topPosPSGuild, 8f);
                }
                else
                {
                    _scrollViewPSGuild.MoveRelative(_topPosPSGuild - _scrollViewPSGuild.transform.localPosition);
                }

                break;
            case LeaderboardTypes.Event_Player:
                if (spring)
                {
                    SpringPanel.Begin(_scrollViewEventPlayer.panel.cachedGameObject, _topPosEventPlayer, 8f);
                }
                else
                {
                    _scrollViewEventPlayer.MoveRelative(_topPosEventPlayer - _scrollViewEventPlayer.transform.localPosition);
                }

                break;
            case LeaderboardTypes.Event_Guild:
                if (spring)
                {
                    SpringPanel.Begin(_scrollViewEventGuild.panel.cachedGameObject, _topPosEventGuild, 8f);
                }
                else
                {
                    _scrollViewEventGuild.MoveRelative(_topPosEventGuild - _scrollViewEventGuild.transform.localPosition);
                }

                break;
            case LeaderboardTypes.PVP:
                if (spring)
                {
                    SpringPanel.Begin(_scrollViewPVP.panel.cachedGameObject, _topPosPVP, 8f);
                }
                else
                {
                    _scrollViewPVP.MoveRelative(_topPosPVP - _scrollViewPVP.transform.localPosition);
                }
                break;
            case LeaderboardTypes.Fame:
                if (spring)
                {
                    SpringPanel.Begin(_scrollViewFame.panel.cachedGameObject, _topPosFame, 8f);
                }
                else
                {
                    _scrollViewFame.MoveRelative(_topPosFame - _scrollViewFame.transform.localPosition);
                }

                break;
        }
    }

    /// <summary>
    /// Loads a window of ranks around the viewer's rank, then scrolls to that row through the
    /// one-shot onAddListDone subscription. The event player board uses the _myRank already set;
    /// the event guild board asks the server first. Rank 230 gives 180–279, and rank 20 gives
    /// 1–100. Other board types do nothing.
    /// </summary>
    public void ScrollToMe()
    {
        switch (_curType)
        {
            case LeaderboardTypes.Event_Player:
                {
                    // When _myRank is 0 nothing is loaded and the mode flag is left unchanged.
                    if (_myRank != 0)
                    {
                        // Subscribed before SetListRange, because when no fetch is needed
                        // SetListRange raises onAddListDone right away.
                        onAddListDone += StartScrollToMe;

                        int half = 50;
                        int newStart = _myRank - half;
                        if (newStart < 1)
                        {
                            newStart = 1;
                        }
                        int newEnd = newStart + 99;

                        SetListRange(newStart, newEnd);
                        _isShowMyRank = true;
                        if (onShowMyRank != null)
                        {
                            onShowMyRank(LeaderboardTypes.Event_Player, true);
                        }
                    }
                }
                break;
            case LeaderboardTypes.Event_Guild:
                {
                    if (string.IsNullOrEmpty(_eventID))
                    {
                        return;
                    }

                    var accInfo = PlayerAccountManager.Instance.accountInfo;
                    // Without a guild there is nothing to scroll to, so the mode is turned off and
                    // the viewer is told.
                    if (string.IsNullOrEmpty(accInfo.guildId))
                    {
                        _isShowMyRank = false;
                        if (onShowMyRank != null)
                        {
                            onShowMyRank(LeaderboardTypes.Event_Guild, false);
                        }
                        UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_MESSAGE_NO_GUILD"));
                        return;
                    }
                    // Reset so that a reply with no ranked row reads as no score.
                    _myRank = 0;
                    string name = "guild_" + _eventID + "_lb";
                    ArrayList idList = new ArrayList();
                    idList.Add(accInfo.guildId);
                    SydanoClient.Instance().SendBnMessage(CGSGenerator.RequestMyLeaderboardRank(name, idList), delegate (BnMessage msg) {

                        Hashtable recvData = null;
                        if (msg.IsMessageSuccess())
                        {
                            recvData = msg.GetRecvPayloadHash();
                            ArrayList returnData = recvData["return_data"] as ArrayList;

                            // Only one guild id was sent; if several rows had a rank, the last one
                            // would win.
                            foreach (Hashtable row in returnData)
                            {
                                if (row["rank"] != null)
                                {
                                    _myRank = (int)(double)row["rank"];
                                }
                            }
                            if (_myRank != 0)
                            {
                                onAddListDone += StartScrollToMe;

                                int half = 50;
                                int newStart = _myRank - half;
                                if (newStart < 1)
                                {
                                    newStart = 1;
                                }
                                int newEnd = newStart + 99;

                                SetListRange(newStart, newEnd);
                                _isShowMyRank = true;
                                if (onShowMyRank != null)
                                {
                                    onShowMyRank(LeaderboardTypes.Event_Guild, true);
                                }
                            }
                            else
                            {
                                _isShowMyRank = false;
                                if (onShowMyRank != null)
                                {
                                    onShowMyRank(LeaderboardTypes.Event_Guild, false);
                                }
                                UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_MESSAGE_GUILD_NO_SCORE"));
                            }
                        }
                        else
                        {
                            int errorCode = msg.ErrorCode;
                            UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
                        }
                        
                    }, true);
                }
                break;
        }
    }

    /// <summary>
    /// Disables the current board's UIScrollView component, which stops dragging and therefore
    /// paging; each loader enables it again.
    /// </summary>
    protected void LockScroll()
    {
        switch (_curType)
        {
            case LeaderboardTypes.PS_Player:
                _scrollViewPSPlayer.enabled = false;
                break;
            case LeaderboardTypes.PS_Guild:
                _scrollViewPSGuild.enabled = false;
                break;
            case LeaderboardTypes.Event_Player:
                _scrollViewEventPlayer.enabled = false;
                break;
            case LeaderboardTypes.Event_Guild:
                _scrollViewEventGuild.enabled = false;
                break;
            case LeaderboardTypes.PVP:
                _scrollViewPVP.enabled = false;
                break;
            case LeaderboardTypes.Fame:
                _scrollViewFame.enabled = false;
                break;
        }
    }

    /// <summary>
    /// Opens the player detail view for the clicked id, creating the view on first use and hiding
    /// the leaderboard root while it is open. Details come from _cachedPlayersInfo when present;
    /// otherwise they come from a server request whose reply is cached only on success.
    /// </summary>
    public void OnPlayerItemClick(string playerId)
    {
        if (_playerDetail == null)
        {
            _playerDetail = UIPlayerDetail.CreateInstance(_playerDetailParent);
        }

        if (_cachedPlayersInfo.ContainsKey(playerId))
        {
            _playerDetail.OpenNode(playerId, _cachedPlayersInfo[playerId], PlayerDetailClosed);
            _root.SetActive(false);
        }
        else
        {
            SydanoClient.Instance().SendBnMessage(CGSGenerator.GetPlayerDetail(playerId), delegate (BnMessage bnMessage) {

                // A null result from GetRecvReturnData counts as failure: the error box is shown,
                // the detail node is closed, and the root stays visible.
                Hashtable recvData = bnMessage.GetRecvReturnData();

                if (recvData != null)
                {
                    _cachedPlayersInfo[playerId] = recvData;

                    _playerDetail.OpenNode(playerId, recvData, PlayerDetailClosed);
                    _root.SetActive(false);
                }
                else
                {
                    int errorCode = bnMessage.ErrorCode;
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);

                    _playerDetail.CloseNode();
                }

                
            }, true);
        }
    }

    /// <summary>
    /// Passed to OpenNode as the close callback; it shows the root that was hidden when the detail
    /// opened.
    /// </summary>
    protected void PlayerDetailClosed()
    {
        _root.SetActive(true);
    }

    public void OnGuildItemClick(string guildId)
    {
    }
}

/*
 * Hosts the leaderboard screen with three tabs: player, guild and fame. OpenNode stores the tab to
 * show in a static field before asking UIManager to open the node. OnOpenNode builds the
 * leaderboard prefab under _boardAnchor, applies that tab and resets the static to the player tab.
 * OnCloseNode clears and destroys the board so the next open rebuilds it. The tab handlers switch
 * the component's current type and then update the tab buttons.
 */
using UnityEngine;

public class UILeaderBoardCommon : UINodeDelegate
{
    public GameObject _player_Select;
    public GameObject _player_Unselect;
    public GameObject _guild_Select;
    public GameObject _guild_Unselect;
    public GameObject _fame_Select;
    public GameObject _fame_Unselect;
    public GameObject _boardAnchor;

    LeaderBoardComponent _leaderboard;

    /// <summary>
    /// Static, so it keeps its value from OpenNode until OnOpenNode; it is reset after use, so an
    /// open that skips OpenNode shows the player board.
    /// </summary>
    protected static LeaderBoardComponent.LeaderboardTypes _initType = LeaderBoardComponent.LeaderboardTypes.PS_Player; 
    static public void OpenNode(LeaderBoardComponent.LeaderboardTypes initType)
    {
        _initType = initType;
        UIManager.Instance.OpenUINode("UILeaderBoardCommon");
    }

    public override void OnOpenNode()
    {
        // Builds the board only when none exists, so reopening without a close keeps the current
        // board and tab.
        if(null == _leaderboard)
        {
            GameObject goLB = EWDataManager.Instance.LoadData("Assets/UI/UINodes/LeaderBoard/LeaderBoards.prefab") as GameObject;
            _leaderboard = NGUITools.AddChild(_boardAnchor, goLB).transform.GetComponent<LeaderBoardComponent>();
            _leaderboard.LeaderboardRoot = gameObject;
            _leaderboard.CurType = _initType;

            RefreshButtons(_initType);

            _initType = LeaderBoardComponent.LeaderboardTypes.PS_Player;
        }
    }

    public override void OnCloseNode()
    {
        if(null != _leaderboard)
        {
            _leaderboard.ClearList();

            NGUITools.Destroy(_leaderboard.gameObject);
            _leaderboard = null;
        }
    }

    protected void Message_back_button ()
    {
        UIManager.Instance.OpenPreviousUINode();
    }

    protected void Message_player_unselect()
    {
        // The player tab also resets the class filter to Total, unlike the other two tabs.
        _leaderboard.CurPlayerClassType = LeaderBoardComponent.LeaderboardPlayerClassTypes.Total;
        _leaderboard.CurType = LeaderBoardComponent.LeaderboardTypes.PS_Player;
        RefreshButtons(LeaderBoardComponent.LeaderboardTypes.PS_Player);
    }

    protected void Message_guild_unselect()
    {
        _leaderboard.CurType = LeaderBoardComponent.LeaderboardTypes.PS_Guild;
        RefreshButtons(LeaderBoardComponent.LeaderboardTypes.PS_Guild);
    }

    protected void Message_fame_unselect()
    {
        _leaderboard.CurType = LeaderBoardComponent.LeaderboardTypes.Fame;
        RefreshButtons(LeaderBoardComponent.LeaderboardTypes.Fame);
    }

    /// <summary>
    /// Each tab has a selected and an unselected object; exactly one of each pair is active,
    /// matching the given type.
    /// </summary>
    protected void RefreshButtons(LeaderBoardComponent.LeaderboardTypes type)
    {
        _player_Select.SetActive(type == LeaderBoardComponent.LeaderboardTypes.PS_Player);
        _player_Unselect.SetActive(!(type == LeaderBoardComponent.LeaderboardTypes.PS_Player));
        _guild_Select.SetActive(type == LeaderBoardComponent.LeaderboardTypes.PS_Guild);
        _guild_Unselect.SetActive(!(type == LeaderBoardComponent.LeaderboardTypes.PS_Guild));
        _fame_Select.SetActive(type == LeaderBoardComponent.LeaderboardTypes.Fame);
        _fame_Unselect.SetActive(!(type == LeaderBoardComponent.LeaderboardTypes.Fame));
    }
}

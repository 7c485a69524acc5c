/*
 * Shows event leaderboards with a player tab and a guild tab, the matching rewards and the time
 * left in the event. OpenNode stores the event id in a static field before opening. OnOpenNode
 * then creates the leaderboard component from a prefab, and OnCloseNode clears, unsubscribes and
 * destroys it so the next open builds a new one. Tab handlers switch the leaderboard and reward
 * types together, and the my-rank button label follows the leaderboard's onShowMyRank event.
 */
using UnityEngine;
using System;

public class UIEventLeaderBoard : UINodeDelegate
{
    public UICommonRewards rewards;
    public GameObject _boardAnchor;
    public GameObject _player_Select;
    public GameObject _player_Unselect;
    public GameObject _guild_Select;
    public GameObject _guild_Unselect;
    public UILabel _myRankLabel;
    public UILabel _remainTime;

    bool _timeUp = false;

    /// <summary>
    /// Static so OpenNode can set it before the node instance exists.
    /// </summary>
    protected static string _eventId = null;

    LeaderBoardComponent _leaderboard = null;

    public static void OpenNode(string eventId)
    {
        UIEventLeaderBoard._eventId = eventId;
        UIManager.Instance.OpenUINode("UIEventLeaderBoard");
    }

    public override void OnOpenNode()
    {
        base.OnOpenNode();
        rewards.CurEventID = _eventId;
        rewards._type = UICommonRewards.RewardTypes.Event_Player;
        rewards.UpdateContent();

        // Builds the leaderboard once per open; OnCloseNode sets it back to null.
        if (_leaderboard == null)
        {
            GameObject leaderboardRcs = EWDataManager.Instance.LoadData("Assets/UI/UINodes/LeaderBoard/LeaderBoards.prefab") as GameObject;
            _leaderboard = ((GameObject)NGUITools.AddChild(_boardAnchor, leaderboardRcs)).transform.GetComponent<LeaderBoardComponent>();
            _leaderboard.LeaderboardRoot = this.gameObject;
            _leaderboard.EventID = _eventId;
            _leaderboard.CurType = LeaderBoardComponent.LeaderboardTypes.Event_Player;
            _leaderboard.onShowMyRank += RefreshMyRankButtonLabel;

            RefreshButtons(LeaderBoardComponent.LeaderboardTypes.Event_Player);
        }
    }

    public override void OnCloseNode()
    {
        if (_leaderboard != null)
        {
            _leaderboard.ClearList();
            _leaderboard.onShowMyRank -= RefreshMyRankButtonLabel;
            NGUITools.Destroy(_leaderboard.gameObject);
            _leaderboard = null;
        }

        rewards.OnCloseNode();
        base.OnCloseNode();
    }

    /// <summary>
    /// Each frame rewrites the remaining time while the event runs; after the end, the ended text
    /// is set only once, guarded by _timeUp.
    /// </summary>
    protected void Update()
    {
        RoleInfo.BossEvent bossEvent = PlayerAccountManager.Instance.accountInfo.curRoleInfo.bossEvent;
        DateTime activityEndTime = Timer.ConvertTimestampToDatetime(bossEvent.endTime);
        if (Timer.ServerTime.Ticks < activityEndTime.Ticks)
        {
            _timeUp = false;
            _remainTime.text = Timer.GetRemainingTimeString(activityEndTime);
        }
        else
        {
            if (!_timeUp)
            {
                _timeUp = true;
                _remainTime.text = Localization.instance.Get("IDS_EVENTBOSS_END");
            }
        }
    }

    void Message_Close()
    {
        // Closing goes back to the world map in event boss mode.
        UIManager.Instance.OpenUINode("UIWorldMap", UIWorldMap.OpenModes.OpenEventBoss);
    }

    /// <summary>
    /// On the player tab this toggles between top ranks and the player's own rank and reloads. On
    /// the guild tab it scrolls to the player's guild when own rank is not shown, otherwise
    /// reloads.
    /// </summary>
    protected void Message_my_rank_button()
    {
        switch (_leaderboard.CurType)
        {
            case LeaderBoardComponent.LeaderboardTypes.Event_Player:
                _leaderboard.IsShowMyRank = !_leaderboard.IsShowMyRank;
                _leaderboard.InitList(true);
                break;
            case LeaderBoardComponent.LeaderboardTypes.Event_Guild:
                if (_leaderboard.IsShowMyRank == false)
                    _leaderboard.ScrollToMe();
                else
                    _leaderboard.InitList(true);
                break;
        }
    }


    protected void Message_PlayerUnselectButton()
    {
        _leaderboard.CurType = LeaderBoardComponent.LeaderboardTypes.Event_Player;
        rewards._type = UICommonRewards.RewardTypes.Event_Player;
        rewards.UpdateContent();
        RefreshButtons(LeaderBoardComponent.LeaderboardTypes.Event_Player);
    }

    protected void Message_GuildUnselectButton()
    {
        _leaderboard.CurType = LeaderBoardComponent.LeaderboardTypes.Event_Guild;
        rewards._type = UICommonRewards.RewardTypes.Event_Guild;
        rewards.UpdateContent();
        RefreshButtons(LeaderBoardComponent.LeaderboardTypes.Event_Guild);
    }

    /// <summary>
    /// Every tab switch resets to the top-rank view and updates the button label to match.
    /// </summary>
    protected void RefreshButtons(LeaderBoardComponent.LeaderboardTypes type)
    {
        _player_Select.SetActive(type == LeaderBoardComponent.LeaderboardTypes.Event_Player);
        _player_Unselect.SetActive(type != LeaderBoardComponent.LeaderboardTypes.Event_Player);

        _guild_Select.SetActive(type == LeaderBoardComponent.LeaderboardTypes.Event_Guild);
        _guild_Unselect.SetActive(type != LeaderBoardComponent.LeaderboardTypes.Event_Guild);

        _leaderboard.IsShowMyRank = false;
        RefreshMyRankButtonLabel(type, _leaderboard.IsShowMyRank);
    }

    /// <summary>
    /// The label offers the other view: top ranks while own rank is shown, otherwise own rank or
    /// own guild.
    /// </summary>
    private void RefreshMyRankButtonLabel(LeaderBoardComponent.LeaderboardTypes type, bool isShowMyRank)
    {
        string labelKey = string.Empty;

        switch (type)
        {
            case LeaderBoardComponent.LeaderboardTypes.Event_Player:
                labelKey = isShowMyRank ? "IDS_SHOW_TOP_RANK" : "IDS_SHOW_MY_RANK";
                break;
            case LeaderBoardComponent.LeaderboardTypes.Event_Guild:
                labelKey = isShowMyRank ? "IDS_SHOW_TOP_RANK" : "IDS_SHOW_MY_GUILD";
                break;
        }

        _myRankLabel.text = Localization.instance.Get(labelKey);
    }
}

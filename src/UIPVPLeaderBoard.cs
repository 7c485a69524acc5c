/*
 * Shows the PVP tournament leaderboard node. On open it points the rewards panel at the current
 * tournament and creates a leaderboard component from a prefab under _boardAnchor. On close it
 * destroys that component, so the next open builds a fresh one. Update refreshes the
 * remaining-time label every frame until the season ends, then shows the ended text once. Button
 * handlers arrive as Message_ calls from UINodeDelegate.Message.
 */
using System;
using UnityEngine;

public class UIPVPLeaderBoard : UINodeDelegate
{
	public UICommonRewards rewards;
	
	#region Components
	public GameObject _boardAnchor;
	public UILabel _myRankLabel;
	public UILabel _remainTimeLabel;
	#endregion
	
	private bool _timeUp = false;
	
	protected string _eventId;
	private LeaderBoardComponent _leaderboard;

	#region Life Cycle	
	public override void OnOpenNode()
	{
		base.OnOpenNode();
		
		_eventId = PlayerAccountManager.Instance.accountInfo.curRoleInfo.pvpConfig.tournamentId;
		
		rewards.CurEventID = _eventId;
		rewards._type = UICommonRewards.RewardTypes.PVP;
		rewards.UpdateContent();

		// The board is built only when none exists; OnCloseNode sets it to null, so each open
		// after a close rebuilds it and resets it to the top-rank view.
		if (_leaderboard == null)
		{
			GameObject board = EWDataManager.Instance.LoadData(@"Assets/UI/UINodes/LeaderBoard/LeaderBoards.prefab") 
											as GameObject;
			
			_leaderboard = NGUITools.AddChild(_boardAnchor, board).transform.GetComponent<LeaderBoardComponent>(); 
			_leaderboard.LeaderboardRoot = gameObject;
			_leaderboard.EventID = _eventId;
			_leaderboard.CurType = LeaderBoardComponent.LeaderboardTypes.PVP;
			
			RefreshButtons();
		}
	}
	
	public override void OnCloseNode()
	{
		if (_leaderboard != null)
		{
			_leaderboard.ClearList();
			NGUITools.Destroy(_leaderboard.gameObject);
			_leaderboard = null;
		}

		rewards.OnCloseNode();
		base.OnCloseNode();
	}
	
	protected void Update()
	{
		DateTime endTime = Timer.ConvertTimestampToDatetime(
			PlayerAccountManager.Instance.accountInfo.curRoleInfo.pvpConfig.endTime);
		// _timeUp makes the ended text be written once per expiry rather than every frame, and it
		// is cleared again if the end time moves into the future.
		if (Timer.ServerTime.Ticks < endTime.Ticks)
		{
			_timeUp = false;
            _remainTimeLabel.text = Timer.GetRemainingTimeString(endTime);
		}
		else if (!_timeUp)
		{
			_timeUp = true;
			_remainTimeLabel.text = Localization.instance.Get("IDS_SEASON_ENDED");
		}
	}
	#endregion
	
	#region GUI Events Function
	void Message_Close()
	{
		UIManager.Instance.OpenPreviousUINode();
	}
	
	protected void Message_my_rank_button()
	{
		_leaderboard.IsShowMyRank = !_leaderboard.IsShowMyRank;
		_leaderboard.InitList(true);
		RefreshMyRankButtonLabel(_leaderboard.IsShowMyRank);
	}

	protected void Message_hall_of_fame_button()
	{
		// Closed as an overlay with CloseTopNode, so the stack-based node underneath is notified
		// before the hall of fame opens.
		UIManager.Instance.CloseTopNode(name);
		UILeaderBoardCommon.OpenNode(LeaderBoardComponent.LeaderboardTypes.Fame);
	}
	#endregion
	
	#region Private Utils
	protected void RefreshButtons()
	{
		//force to show ranklist.
		_leaderboard.IsShowMyRank = false;
		RefreshMyRankButtonLabel(_leaderboard.IsShowMyRank);
	}
	
	void RefreshMyRankButtonLabel(bool isShowMyRank)
	{
		string labelText = isShowMyRank ? "IDS_SHOW_TOP_RANK" : "IDS_SHOW_MY_RANK";
		_myRankLabel.text = Localization.instance.Get(labelText);
	}
	#endregion
}

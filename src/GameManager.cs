using UnityEngine;

/// <summary>
/// Global game state: where the player is (town, battle, inventory), whether the game is paused
/// and whether the battle is PVP (from the mission's category).
/// </summary>
public class GameManager : SingletonPtr<GameManager>
{
	public enum PlayerModStatus
	{
		PMS_TOWN = 0,
		PMS_BATTLE,
		PMS_INVENTORY,
	}

	private PlayerModStatus _curPlayerModeStatus = PlayerModStatus.PMS_TOWN;
	private bool _gamePaused;

	public PlayerModStatus CurPlayerModeStatus
	{
		get { return _curPlayerModeStatus; }
		set { _curPlayerModeStatus = value; }
	}

	public bool GamePaused
	{
		get { return _gamePaused; }
		set { _gamePaused = value; }
	}

	/// <summary>
	/// In a battle of the PvP mission (PlayerTaskManager.InitPvPMission sets its category; the
	/// quest's start puts the game in battle).
	/// </summary>
	public bool IsPVPMode
	{
		get { return _curPlayerModeStatus == PlayerModStatus.PMS_BATTLE && LevelManager.Instance != null && LevelManager.Instance.CurrentGameCategorys == LevelManager.Categorys.PVPAsync; }
	}

	/// <summary>
	/// Back to the start state (the connection was lost or the player logged out).
	/// </summary>
	public void ResetManager()
	{
		_curPlayerModeStatus = PlayerModStatus.PMS_TOWN;
		_gamePaused = false;
	}
}

/*
 * Fills the continue-character screen with the current role's class, name, VIP, level, XP and
 * power score, plus the default server's name and status, and handles its three buttons. The
 * button handlers share _isDoingButton to block repeated taps. The hero and server buttons release
 * it after 0.6 seconds through DisableDoingButton, while the next button releases it only in
 * DoNext. Changing server chains OnSelectedServer, an account-info request and OnAccountUpdated,
 * then reloads the selectChar scene. Continuing loads the town through the loadinglevel scene,
 * after the 3D stage's select animation when a Player3dStage exists.
 */
using UnityEngine;
using IFacebook;

public class UIContinueChar : UINodeDelegate
{
	public UILabel _classTitleLabel;
	public UILabel _playerNameLabel;
	public UILabel _guildNameLabel;
	public UISprite _vipIconSprite;
	public UILabel _vipLabel;
	public UILabel _levelLabel;
	public UIProgressBar _xpProgressBar;
	public UILabel _gsLabel;
	private UILabel _curSever;
	private UISprite serverStatusSprite;
	
	[ObjectToPath(typeof(GameObject))]
	public string _player3dStatePrefabPath;
	private GameObject _player3dStateObj;
	private Player3dStage _player3dState;
	private bool _isDoingButton;

	public override void OnOpenNode ()
	{
		base.OnOpenNode ();
        
		string  curRoleTypeStr = RoleInfo.ConvertRoleTypeFromEnumToStr(PlayerAccountManager.Instance.accountInfo.curRoleType).ToUpper();
		_classTitleLabel.text = Localization.instance.Get("IDS_" + curRoleTypeStr);
		_playerNameLabel.text = PlayerAccountManager.Instance.accountInfo.nickName;
		
		_guildNameLabel.enabled = false;
		
		_vipLabel.text = PlayerAccountManager.Instance.accountInfo.vip.ToString();
		
		RoleInfo role = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
		_levelLabel.text = string.Format(Localization.instance.Get("IDS_LV"), role.level);
		PlayerLevelAttributesDataList playerLevelDataList = EWDataManager.Instance.GetDataFromCache<PlayerLevelAttributesDataList> ("JsonData/PlayerLevelAttributesData");
		float playerLevelXp = playerLevelDataList.GetPlayerLevelXp(role.level);
		// This is exp divided by the XP needed for the level, done in float because playerLevelXp
		// is a float. The bar is capped at 1, so 150 of 100 XP shows a full bar.
		float xpPercentage = role.exp / playerLevelXp;
		_xpProgressBar.value = System.Math.Min(1, xpPercentage);
		_gsLabel.text = role.TotalPowerScore.ToString();

		_curSever = transform.FindChild("ServerTip/Label").GetComponent<UILabel>();
		serverStatusSprite = transform.FindChild("ServerTip/Label/ServerStatus").GetComponent<UISprite>();

		ServerpostUtil.ServerNameInfo serverInfo = ServerpostUtil.GetDefaultServerInfo();
		string serverNameIDS = serverInfo.serverNameIDS;
		// With no localized server key, the label and the status sprite keep their previous text
		// and sprite.
		if (!string.IsNullOrEmpty(serverNameIDS)) {
			_curSever.text = Localization.instance.Get(serverNameIDS);
			serverStatusSprite.spriteName = UIUtils.GetServerStatusSpriteName(serverInfo.serverStats);
		}

		// The stage is looked up in the scene once and kept until OnCloseNode clears and drops it.
		if(_player3dState == null)
		{
			_player3dState = GameObject.FindObjectOfType<Player3dStage>();
		}
		
		if (_player3dState)
		{
			_player3dState.InitPlayer();
		}
		
		_isDoingButton = false;
		
		PluginManager.Instance.ShowPHWindow("game_launch", true);
	}
	
	public override void OnCloseNode ()
    {
		base.OnCloseNode();
		
		if (_player3dState != null)
		{
			_player3dState.Clear();
			_player3dState = null;
		}
	}
	
	void Message_select_hero()
	{
		if (_isDoingButton) return;
		_isDoingButton = true;
		
		// The flag blocks repeated taps, and this delayed call releases it 0.6 seconds later even
		// though another node is being opened.
		Invoke("DisableDoingButton", 0.6f);

		SelectChar.NeedShowSelectChar = true;
		UIManager.Instance.OpenUINode("SelectChar");
	}
	
	void Message_select_server()
	{
		if (_isDoingButton)
			return;
		_isDoingButton = true;
		
		Invoke("DisableDoingButton", 0.6f);
		UIServerList.OpenNode(true);
		SydanoClient.Instance().ReselectServer(OnSelectedServer, delegate(){});
	}
		
	private void OnSelectedServer(bool success, string info) {
		ServerpostUtil.LastTimeServerName = UISelectServer.CurSelectedServerInfo.serverName;
		// OnAccountUpdated removes this callback again, so it runs once per server reselection.
		PlayerAccountManager.Instance.RegisterCallbackOnAccountUpdated(OnAccountUpdated);
		PlayerAccountManager.Instance.RequestAccountInfo();
	}
	
	private void OnAccountUpdated()
	{
		PlayerAccountManager.Instance.DeregisterCallbackOnAccountUpdated(OnAccountUpdated);
		GraphicQualityManager.InitQualitySettings();
		Application.LoadLevel("selectChar");
	}

	void Message_next_button()
	{
		if (_isDoingButton)
			return;
		_isDoingButton = true;
		
		if(_player3dState == null)
		{
			_player3dState = GameObject.FindObjectOfType<Player3dStage>();
		}
		
		if (_player3dState != null)
		{
			// DoNext is passed as the completion callback, so the scene change waits for the
			// select animation; without a stage it runs at once.
			_player3dState.PlaySelectAnimationAndGoNext(DoNext);
		}
		else
		{
			DoNext();
		}
	}
	
	private void DoNext() {
		_isDoingButton = false;
		
		Close();
		LoadingLevel.NextLoadType = LoadingLevel.LoadType.LoadTown;
		Application.LoadLevel("loadinglevel");
	}
	
	private void DisableDoingButton() {
		_isDoingButton = false;
	}
}

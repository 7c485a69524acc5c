/*
 * Shows the currently chosen server's name, its status and the game logo, and keeps them current
 * by listening for the server-list update event. The choice lives in the static
 * CurSelectedServerInfo, which UIServerList sets before pushing that event. An unset name falls
 * back to the default server. The start button copies the chosen name into SydanoConfigs.
 */
using UnityEngine;

public class UISelectServer : UINodeDelegate
{
	private UITexture _logoTexture;
	private UILabel serverNameLabel;
	private UISprite serverStatusSprite;

	public static ServerpostUtil.ServerNameInfo CurSelectedServerInfo;

	private bool isOpened = false;
	
	void Awake()
	{
		serverNameLabel = transform.FindChild("ChangeServerButton/ServerNameLabel").GetComponent<UILabel>();
		serverStatusSprite = transform.FindChild("ChangeServerButton/ServerStatusSprite").GetComponent<UISprite>();

		_logoTexture = transform.FindChild("Texture").GetComponent<UITexture>();
	}

	public override void OnOpenNode ()
	{
		// This guard stops a second open from registering the update handler twice; OnCloseNode
		// clears it.
		if (isOpened) {
			return;
		}
		isOpened = true;

		base.OnOpenNode();

		UIEventManager.RegEventObject(UIEventType._TYPE_ON_UPDATE_SERVERLIST, RefreshCurSelectServer, this);
		
		if (string.IsNullOrEmpty(CurSelectedServerInfo.serverName))
		{
			CurSelectedServerInfo = ServerpostUtil.GetDefaultServerInfo();
		}

		serverNameLabel.text = Localization.instance.Get(CurSelectedServerInfo.serverNameIDS);
		serverStatusSprite.spriteName = UIUtils.GetServerStatusSpriteName(CurSelectedServerInfo.serverStats);

        _logoTexture.mainTexture = UIUtils.GetGameLogoTexture ();
		_logoTexture.MakePixelPerfect ();

        SoundManager.Instance.PlayBGM("bgm_main_theme");
	}
	
	public override void OnCloseNode ()
	{
		isOpened = false;

		UIEventManager.UnRegObject(this, UIEventType._TYPE_UNKOWN_);
		// The logo texture is released on close and fetched again on the next open.
		_logoTexture.mainTexture = null;
		base.OnCloseNode();
	}

	public void RefreshCurSelectServer(UIEventType msgType)
	{
		// Other event types are ignored.
		if (msgType == UIEventType._TYPE_ON_UPDATE_SERVERLIST)
		{
			if (string.IsNullOrEmpty(CurSelectedServerInfo.serverName))
			{
				CurSelectedServerInfo = ServerpostUtil.GetDefaultServerInfo();
			}
			
			serverNameLabel.text = Localization.instance.Get(CurSelectedServerInfo.serverNameIDS);
			serverStatusSprite.spriteName = UIUtils.GetServerStatusSpriteName(CurSelectedServerInfo.serverStats);
		}
	}

	void Message_ChangeServerButton()
	{
		SoundManager.Instance.PlaySoundEffect("sfx_menu_back");
		UIServerList.OpenNode(false);
	}
	
	void Message_StartButton()
	{
		SydanoConfigs.ServerName = CurSelectedServerInfo.serverName;
	}
}

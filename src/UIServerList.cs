/*
 * Builds a paged list of server buttons from ServerpostUtil.ServerNameInfoList, eight per page,
 * with one pagination dot per page, plus a recent-server and a newest-server button. Awake caches
 * the templates and hides them. Each open clones them, and each close destroys the clones and
 * empties objToServerInfoMap. A click looks up the button's server in that map, stores it as
 * UISelectServer.CurSelectedServerInfo, pushes the server-list update event and closes the panel.
 * The static m_bIsFromCharPage, set by OpenNode, decides whether UISelectServer is opened on the
 * way.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIServerList : UINodeDelegate
{
	private const int maxServerCountPerPage = 8;

	private UIScrollView scrollView;
	private UICenterOnChild centerChild;
	private UIGrid serverPagesGrid;
	private UIGrid paginationDotsGrid;
	private UIWidget onePageGridTemplate;
	private UISprite dotTemplate;

	private Dictionary<GameObject, ServerpostUtil.ServerNameInfo> objToServerInfoMap;
	private GameObject[] pagesObjects;
	private UISprite[] paginationDotSprites;
	private UIButton recentServerButton;
	private UIButton newestServerButton;

	private int pageCount = 0;

	void Awake()
	{
		scrollView = transform.FindChild("ServerList/ContentPanel").GetComponent<UIScrollView>();
		centerChild = transform.FindChild("ServerList/ContentPanel/ServerPagesGrid").GetComponent<UICenterOnChild>();
		serverPagesGrid = transform.FindChild("ServerList/ContentPanel/ServerPagesGrid").GetComponent<UIGrid>();
		paginationDotsGrid = transform.FindChild("ServerList/PaginationDots").GetComponent<UIGrid>();
		recentServerButton = transform.FindChild("ServerList/Recently/ServerButton").GetComponent<UIButton>();
		newestServerButton = transform.FindChild("ServerList/Newest/ServerButton").GetComponent<UIButton>();

		onePageGridTemplate = serverPagesGrid.transform.FindChild("OnePageGrid").GetComponent<UIWidget>();
		// The templates stay inactive, so only the clones made in InitServerButtons show.
		dotTemplate = paginationDotsGrid.transform.FindChild("DotSprite").GetComponent<UISprite>();
		onePageGridTemplate.gameObject.SetActive(false);
		dotTemplate.gameObject.SetActive(false);
	}

	public override void OnOpenNode ()
	{
		centerChild.onCenter = OnCenterChildChanged;

		InitServerButtons();
		SoundManager.Instance.PlayBGM("bgm_main_theme");
	}

	public override void OnCloseNode ()
	{
		centerChild.onCenter = null;

		ClearObjects();

		base.OnCloseNode();
	}

	private void InitServerButtons()
	{
		objToServerInfoMap = new Dictionary<GameObject, ServerpostUtil.ServerNameInfo>();
		List<ServerpostUtil.ServerNameInfo> candidate = ServerpostUtil.ServerNameInfoList;
		int candidateSize = candidate.Count;
		if (candidateSize == 0) {
			Debug.LogError("No server candidates!!");
			return;
		}

		ServerpostUtil.ServerNameInfo defaultServerInfo = ServerpostUtil.GetDefaultServerInfo();
		UpdateServerButton(recentServerButton, defaultServerInfo);
		// The recent button shows the default server, and the newest button shows the last entry
		// of the list.
		UpdateServerButton(newestServerButton, candidate[candidate.Count - 1]);

		// This is the ceiling of candidateSize / 8. For example, 17 servers give 2 full pages plus
		// 1 for the remainder, so 3 pages.
		pageCount = candidateSize / maxServerCountPerPage + ((candidateSize % maxServerCountPerPage) > 0 ? 1 : 0);
		pagesObjects = new GameObject[pageCount];
		paginationDotSprites = new UISprite[pageCount];

		for (int pageIndex = 0; pageIndex < pageCount; ++pageIndex)
		{
			InstantiateServerPage(candidate, pageIndex);

			GameObject dotObj = NGUITools.AddChild(paginationDotsGrid.gameObject, dotTemplate.gameObject);
			dotObj.SetActive(true);
			paginationDotSprites[pageIndex] = dotObj.GetComponent<UISprite>();
		}

		serverPagesGrid.Reposition();
		paginationDotsGrid.Reposition();
		// With a single page the dots are hidden and scrolling is turned off.
		paginationDotsGrid.gameObject.SetActive(pageCount > 1);
		scrollView.enabled = pageCount > 1;
		// This marks the first page's dot at start. pagesObjects[0] exists because at least one
		// server was found above.
		OnCenterChildChanged(pagesObjects[0]);
    }

	private void InstantiateServerPage(List<ServerpostUtil.ServerNameInfo> servers, int pageIndex)
	{
		int begin = pageIndex * maxServerCountPerPage;
		// This is the page's last index, clamped to the list. For 17 servers, page 2 runs from
		// index 16 to 16.
		int end = (pageIndex + 1) * maxServerCountPerPage - 1;
		if (end >= servers.Count) end = servers.Count - 1;
		
		GameObject obj = NGUITools.AddChild(serverPagesGrid.gameObject, onePageGridTemplate.gameObject);
		obj.SetActive(true);
		pagesObjects[pageIndex] = obj;
		
		UIWidget pageSize = obj.GetComponent<UIWidget>();
		UIButton serverButton = obj.GetComponentInChildren<UIButton>();
		const int SPACE_BETWEEN_BUTTONS = 10;
		for (int idx = begin; idx <= end; ++idx)
		{
			GameObject button = NGUITools.AddChild(obj, serverButton.gameObject);
			UIButton buttonComponent = button.GetComponent<UIButton>();
			UpdateServerButton(buttonComponent, servers[idx]);
			
			int serverCount = idx % maxServerCountPerPage;
			// Buttons sit in two columns: even slots left of centre and odd slots right, at a
			// quarter of the page width plus 10. Each pair moves down a quarter of the page
			// height. On a 400 by 400 page, slot 5 lands at (110, -200).
			int xPos = (serverCount % 2 == 0) ? -(pageSize.width / 4 + SPACE_BETWEEN_BUTTONS) : (pageSize.width / 4 + SPACE_BETWEEN_BUTTONS);
			int yPos = -pageSize.height / 4 * (serverCount / 2);
			button.transform.localPosition = new Vector3(xPos, yPos, 0);
		}
		// The button inside the template is only a pattern for the clones. It is hidden first
		// because Destroy takes effect later in the frame.
		serverButton.gameObject.SetActive(false);
		Destroy(serverButton.gameObject);
	}
	
	private void ClearObjects()
	{
		if (pagesObjects != null)
		{
			foreach (GameObject go in pagesObjects)
			{
				Destroy(go);
			}
		}
		
		if (paginationDotSprites != null)
		{
			foreach (UISprite dot in paginationDotSprites)
			{
				Destroy(dot.gameObject);
			}
		}
		
		objToServerInfoMap.Clear();
		
		pagesObjects = null;
		paginationDotSprites = null;
	}
	
	private void OnCenterChildChanged(GameObject go)
	{
		// With one page the dots are hidden, so nothing is updated. Otherwise the centred page's
		// dot gets the mark sprite and the others get mark_slot.
		if (pageCount <= 1) return;

		for (int pageIndex = 0; pageIndex < pageCount; ++pageIndex)
		{
			paginationDotSprites[pageIndex].spriteName = (pagesObjects[pageIndex] == go) ? "mark" : "mark_slot";
		}
	}
	
	private void UpdateServerButton(UIButton serverButton, ServerpostUtil.ServerNameInfo serverInfo)
	{
		objToServerInfoMap[serverButton.gameObject] = serverInfo;
		
		serverButton.GetComponentInChildren<UILabel>().text = Localization.instance.Get(serverInfo.serverNameIDS);
		
		// The account icon shows for servers listed as logged in or matching the last server
		// chosen.
		bool logged = ServerpostUtil.LoggedInServers.IndexOf(serverInfo.serverName) != -1 ||
			serverInfo.serverName == ServerpostUtil.LastTimeServerName;

		serverButton.transform.FindChild("AccountIcon").gameObject.SetActive(logged);
		UISprite statusSprite = serverButton.transform.FindChild("ServerStatus").GetComponent<UISprite>();
		statusSprite.spriteName = UIUtils.GetServerStatusSpriteName(serverInfo.serverStats);
	}
	
	public void ServerButtonClicked(GameObject go)
	{
		if (objToServerInfoMap.ContainsKey(go))
		{
			ServerpostUtil.ServerNameInfo serverInfo = objToServerInfoMap[go];
			UISelectServer.CurSelectedServerInfo = serverInfo;
			// OpenNode sets this flag; the continue-character screen passes true.
			if (m_bIsFromCharPage)
			{
				//open UISelectServer
				UIManager.Instance.OpenUINode("UISelectServer");
			}

			UIEventManager.PushEvent(UIEventType._TYPE_ON_UPDATE_SERVERLIST, true);
			
			Message_Close();
		}
	}

	private static bool m_bIsFromCharPage=false;
	public static void OpenNode(bool isFromCharPage=false)
	{
		UIManager.Instance.OpenNodeOnTop("UIServerList");
		// The flag is set after the node is opened and is reset in Message_Close.
		m_bIsFromCharPage=isFromCharPage;
	}

    static string SourceNodeName = null;

    /// <summary>
    /// 关闭服务器列表面板
    /// </summary>
    private void Message_Close()
	{
		UIManager.Instance.CloseTopNode("UIServerList");
        m_bIsFromCharPage = false;
        SoundManager.Instance.PlaySoundEffect("sfx_menu_back");
	}
}

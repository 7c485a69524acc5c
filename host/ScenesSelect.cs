// The scenes and screens between login and the town: server selection (selectServer: UISelectServer,
// UIServerList) and character selection (selectChar: the class choice SelectChar, the continue screen
// ContinueChar, the 3d stage that shows the chosen class).
using UnityEngine;

namespace Host
{
	public partial class Scenes
	{
		/// <summary>The classes in the order of EW_CONST.ROLETYPE, which indexes the class toggles,
		/// level labels, preview models and their turns.</summary>
		public static readonly string[] Classes = { "warrior", "assassin", "mage", "paladin" };

		/// <summary>selectServer: SelectServer opens UISelectServer on its Start.</summary>
		void BuildSelectServer()
		{
			Node<SelectServer>("SelectServer", null);
		}

		/// <summary>
		/// The server choice: the children UISelectServer.Awake finds by path (the chosen server's name
		/// and status on ChangeServerButton, which opens the list; the logo), and the start button.
		/// </summary>
		static void BuildSelectServerScreen(Transform nodes)
		{
			UISelectServer screen = Node<UISelectServer>("UISelectServer", nodes);
			UIButton change = Button("ChangeServerButton", screen.transform, screen);
			Node<UILabel>("ServerNameLabel", change.transform);
			Node<UISprite>("ServerStatusSprite", change.transform);
			Node<UITexture>("Texture", screen.transform);
			Button("StartButton", screen.transform, screen);
		}

		/// <summary>
		/// The server list (opened on top of the server choice or the continue screen): the children
		/// UIServerList.Awake finds by path: the paged grid (its page template "OnePageGrid", a widget
		/// whose size places the server buttons, holding the server button it copies), the page dots,
		/// and the recent and newest servers' buttons. A server button hands itself to ServerButtonClicked.
		/// </summary>
		static void BuildServerList(Transform nodes)
		{
			UIServerList screen = Node<UIServerList>("UIServerList", nodes);
			Transform list = Node("ServerList", screen.transform).transform;
			GameObject content = Node("ContentPanel", list);
			content.AddComponent<UIPanel>();
			content.AddComponent<UIScrollView>();
			GameObject pages = Node("ServerPagesGrid", content.transform);
			pages.AddComponent<UIGrid>();
			pages.AddComponent<UICenterOnChild>();
			UIWidget page = Node<UIWidget>("OnePageGrid", pages.transform);
			page.width = 800;
			page.height = 400;
			ServerButton(page.transform, screen);

			GameObject dots = Node("PaginationDots", list);
			dots.AddComponent<UIGrid>();
			Node<UISprite>("DotSprite", dots.transform);

			ServerButton(Node("Recently", list).transform, screen);
			ServerButton(Node("Newest", list).transform, screen);
			Button("Close", list, screen);
		}

		/// <summary>A server's button: its name, the mark of an account on it, its status.</summary>
		static void ServerButton(Transform parent, UIServerList screen)
		{
			UIButton button = Node<UIButton>("ServerButton", parent);
			button.gameObject.AddComponent<BoxCollider>();
			button.onClick.Add(new EventDelegate(screen, "ServerButtonClicked") { parameters = new[] { new EventDelegate.Parameter(button.gameObject, null) } });
			Node<UILabel>("Label", button.transform);
			Node("AccountIcon", button.transform);
			Node<UISprite>("ServerStatus", button.transform);
		}

		/// <summary>
		/// The class choice, as its prefab holds it: a toggle per class (one group) that sends its name to
		/// the screen when it changes (Message_warrior ...), a level label per class, the class title and
		/// details, the next button.
		/// </summary>
		static void BuildSelectCharScreen(Transform nodes)
		{
			UISelectChar screen = Node<UISelectChar>("SelectChar", nodes);
			screen._classToggles = new UIToggle[Classes.Length];
			screen._playerLevelLabels = new UILabel[Classes.Length];
			for (int i = 0; i < Classes.Length; i++)
			{
				UIToggle toggle = Node<UIToggle>(Classes[i], screen.transform);
				toggle.gameObject.AddComponent<BoxCollider>();
				toggle.group = 1;
				toggle.onChange.Add(new EventDelegate(screen, "Message") { parameters = new[] { new EventDelegate.Parameter(toggle.gameObject, null) } });
				screen._classToggles[i] = toggle;
				screen._playerLevelLabels[i] = Node<UILabel>("Level", toggle.transform);
			}
			screen._classTitle = Node<UILabel>("Title", screen.transform);
			screen._classDetail = Node<UILabel>("Detail", screen.transform);
			Button("next button", screen.transform, screen);
		}

		/// <summary>
		/// The continue screen: the current role's class, name, guild, VIP, level, XP and power score
		/// (serialized fields), the server tip it finds by path ("ServerTip/Label/ServerStatus"), and the
		/// buttons: select hero (back to the class choice), select server, next.
		/// </summary>
		static void BuildContinueChar(Transform nodes)
		{
			UIContinueChar screen = Node<UIContinueChar>("ContinueChar", nodes);
			Transform t = screen.transform;
			screen._classTitleLabel = Node<UILabel>("Class", t);
			screen._playerNameLabel = Node<UILabel>("Name", t);
			screen._guildNameLabel = Node<UILabel>("Guild", t);
			screen._vipIconSprite = Node<UISprite>("VipIcon", t);
			screen._vipLabel = Node<UILabel>("Vip", t);
			screen._levelLabel = Node<UILabel>("Level", t);
			screen._xpProgressBar = Node<UIProgressBar>("Xp", t);
			screen._gsLabel = Node<UILabel>("Gs", t);
			UILabel server = Node<UILabel>("Label", Node("ServerTip", t).transform);
			Node<UISprite>("ServerStatus", server.transform);
			Button("select hero", t, screen);
			Button("select server", t, screen);
			Button("next button", t, screen);
		}

		/// <summary>
		/// selectChar: SelectChar (opens the class choice or the continue screen on its Start) and the 3d
		/// stage that shows the chosen class: the camera's target, the background (CameraBackground with
		/// the camera it pushes), the level's particle effects (hidden at low quality), a preview model
		/// per class and its turn. The camera comes from LevelManager's camera prefab.
		/// </summary>
		void BuildSelectChar()
		{
			Player3dStage stage = Node<Player3dStage>("Player3dStage", null);
			stage._targetTrans = Node("Target", stage.transform).transform;
			Transform parent = stage.transform;
			foreach (string name in new[] { "level_root", "env_root", "particle_effects" })
				parent = Node(name, parent).transform;
			stage._cameraBackground = Node<CameraBackground>("Background", stage.transform);
			stage._cameraBackground._battleEndCamera = stage._cameraBackground.gameObject.AddComponent<EW2Camera>();
			stage._player3dModelsPath = new string[Classes.Length];
			for (int i = 0; i < Classes.Length; i++)
				stage._player3dModelsPath[i] = PreviewModelPath(Classes[i]);
			stage._player3dRotationY = new float[] { 180f, 170f, 160f, 150f };

			Node<SelectChar>("SelectChar", null);
		}

		static string PreviewModelPath(string cls)
		{
			return "Assets/Characters/" + cls + "_preview.prefab";
		}
	}
}

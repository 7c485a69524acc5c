// What each scene holds, as far as the code looks it up: the host builds these objects when the code
// loads the scene (EngineHost.SceneBuilder), with the values the scene would give their fields.
// Unity finds a scene by its name whatever the case ("loadingLevel" is "loadinglevel").
//   boot          Boot
//   splash        GlobalManager (the managers the code reaches through X.Instance), BundleLoader,
//                 UISplashLoading with its widgets; the assets the scenes load by path (ScenesAssets.cs)
//   ui            UIManager with its screens (UINodeDelegate children of _uiNodeRoot) and the message
//                 boxes' camera; UIMessageBoxManager with its box prefabs
//   login         Login
//   selectServer  SelectServer (ScenesSelect.cs)
//   selectChar    SelectChar and the 3d stage that shows the chosen class (ScenesSelect.cs)
//   loadinglevel  LoadingLevel (ScenesTown.cs)
//   Town_Castle   the town's level objects: TriggerAnalyse, StoryManager, level_root (ScenesTown.cs)
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public partial class Scenes
	{
		public const string BootScene = "boot";
		public static readonly string[] BuildOrder = { "boot", "splash", "ui", "login", "selectServer", "selectChar", "loadinglevel", "Town_Castle" };

		/// <summary>
		/// The managers GlobalManager adds at start, in this order: those that the way from the splash
		/// scene through login, server and character selection into the town reaches through their
		/// Instance (UIMessageBoxManager is not one: its Instance finds the ui scene's own object).
		/// </summary>
		public static readonly string[] ManagerNames =
		{
			"AssetBundlesManager",  // BundleLoader, UISplashLoading.Update: download and progress; UITownHUD: downloads
			"EWDataManager",        // BundleLoader.OnDataModFinished: tables; LootManager, MaterialManager
			"PlayerAccountManager", // BundleLoader.OnDataModFinished: Init; UILogin, SelectChar, UITownHUD
			"PluginManager",        // UISplashLoading.Start, BundleLoader: trace events
			"TutorialManager",      // PluginManager.InitPlayHaven (from UISplashLoading.Start); LevelManager.DoLoadTown
			"SoundManager",         // BundleLoader.Start, UISplashLoading.Start, UILogin: music
			"LootManager",          // BundleLoader.OnDownloadSuccess
			"MaterialManager",      // BundleLoader.OnDownloadSuccess; TownManager.UpdateGears
			"CGSErrorCodeManager",  // UILogin.OnLoginFinished: error texts
			"SydanoManager",        // runs the network client (SydanoClient.Update) each frame
			"IAPManager",           // SelectChar.Start: Init; UIMessageBoxManager.ShowMessageBox; logout
			"MailManager",          // UITownHUD.Update: mail badge; logout (SydanoDefaultDelegates.ProcessBacktoLogin)
			"FriendManager",        // UITownHUD: friends button, a player's info; logout
			"UIChatManager",        // UITownHUD.Awake: world chat listener; logout
			"UILoginRewardManager", // UITownHUD.OnOpenNode: login rewards; logout
			"GuildManager",         // UITownHUD: a player's info (guild invite)
			"LevelManager",         // UISelectChar: trace events; LoadingLevel: LoadTown; logout
			"PlayerTaskManager",    // RoleInfo: the role's missions (Reload of the story and dungeon tables)
			"GachaManager",         // SelectChar.Roleupdated, UISelectChar.DoNext: WriteDataFromRecord
			"TownManager",          // LevelManager.DoLoadTown: RequestPlayersInfo (before the town scene), Init
			"CacheObjectPoolManager", // TownManager, LevelManager: the actors' pools
			"InteractiveElementsManager", // TriggerDetector, LevelManager.Clear: interactive elements
			"SkillUpgradeManager",  // UITownHUD.OnOpenNode: the character tip (skills to upgrade)
			"ConstellationManager", // RoleInfo.IsHaveEmptyConstellationSocket: the character tip
			"GearSetDataManager",   // UITownHUD.RefreshGearSetStatus
			"GlobalConfigManager",  // UILoginRewardManager: the day's time break point
			"GeneralTipsManager",   // RoleInfo.ParseCgsResultForItem: the new gear's tip
			"HCExchangeManager",    // UICurrencyBar: the trades of HC for energy and coins (its tables read as it is made)
		};

		readonly Dictionary<string, Action> _builders;
		readonly Dictionary<string, bool> _screenShown = new Dictionary<string, bool>();

		public bool LoginScreenOpen { get; private set; }
		public bool StoppedAtUnknownScene { get; private set; }

		public Scenes()
		{
			_builders = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase)
			{
				{ "boot", BuildBoot },
				{ "splash", BuildSplash },
				{ "ui", BuildUI },
				{ "login", BuildLogin },
				{ "selectServer", BuildSelectServer },
				{ "selectChar", BuildSelectChar },
				{ "loadinglevel", BuildLoadingLevel },
				{ "Town_Castle", BuildTownCastle },
				{ "battleui", BuildBattleUI },
			};
		}

		public void Build(string scene)
		{
			Console.WriteLine("[host] scene: " + scene);
			Action build = BuildMissionLevel;
			if (scene.StartsWith("Level_") || _builders.TryGetValue(scene, out build))
			{
				build();
				return;
			}
			Console.WriteLine("[host] scene \"" + scene + "\" is not built by the host");
			StoppedAtUnknownScene = true;
		}

		static GameObject Node(string name, Transform parent)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
				go.transform.parent = parent;
			return go;
		}

		static T Node<T>(string name, Transform parent) where T : Component
		{
			return Node(name, parent).AddComponent<T>();
		}

		/// <summary>A button (with its collider) whose click sends the screen its name (UINodeDelegate.Message).</summary>
		static UIButton Button(string name, Transform parent, UINodeDelegate screen)
		{
			UIButton button = Node<UIButton>(name, parent);
			button.gameObject.AddComponent<BoxCollider>();
			button.onClick.Add(new EventDelegate(screen, "Message") { parameters = new[] { new EventDelegate.Parameter(button.gameObject, null) } });
			return button;
		}

		/// <summary>A button whose click calls the method on the target (a prefab's onClick).</summary>
		static UIButton Button(string name, Transform parent, MonoBehaviour target, string method)
		{
			UIButton button = Node<UIButton>(name, parent);
			button.gameObject.AddComponent<BoxCollider>();
			button.onClick.Add(new EventDelegate(target, method));
			return button;
		}

		void BuildBoot()
		{
			Node<Boot>("Boot", null);
		}

		void BuildSplash()
		{
			RegisterAssets();
			BuildGlobalManager();

			Node<BundleLoader>("BundleLoader", null);

			UISplashLoading splash = Node<UISplashLoading>("UISplashLoading", null);
			Transform root = splash.transform;
			splash._splashTexture = Node<UITexture>("SplashTexture", root);
			splash._logo = Node<UITexture>("Logo", root);
			GameObject loading = Node("Loading", root);
			splash._uiLoadingObj = loading;
			splash._progressSlider = Node<UIProgressBar>("ProgressBar", loading.transform);
			splash._loadingTips = Node<UILabel>("Tips", loading.transform);
			splash._loadingProgress = Node<UILabel>("Progress", loading.transform);
		}

		/// <summary>GlobalManager, which adds the managers by name on its Awake (it keeps itself).</summary>
		public static GlobalManager BuildGlobalManager()
		{
			GlobalManager global = Node<GlobalManager>("GlobalManager", null);
			global._managerNames = (string[])ManagerNames.Clone();
			// the frame counter the cheat menu switches (LevelManager's object), off at start
			global.gameObject.AddComponent<FpsCounter>().enabled = false;
			return global;
		}

		void BuildUI()
		{
			BuildUIRoot();
			BuildMessageBoxManager();
		}

		/// <summary>
		/// The UI root, kept (UIManager.Awake: DontDestroyOnLoad), so its screens outlive the scene that
		/// loads next. It fits the screen (UIRoot: the town HUD and the pad read its height). The screens
		/// stand under "Camera" (a camera of the UI, UICamera: the town HUD's NPC bars and its taps),
		/// where LevelManager and TutorialManager look them up ("Camera/TownHUD"). Message boxes open
		/// under MessageBoxCamera, beside it. Returns the node root, for more screens before the build ends.
		/// </summary>
		public static Transform BuildUIRoot()
		{
			UIManager manager = Node<UIManager>("UI Root", null);
			manager.gameObject.AddComponent<UIRoot>();
			GameObject camera = Node("Camera", manager.transform);
			camera.AddComponent<Camera>();
			camera.AddComponent<UICamera>();
			Transform nodes = camera.transform;
			manager._uiNodeRoot = nodes;

			BuildLoginMain(nodes);
			Node<UIConnection>("UIConnection", nodes);
			BuildSelectServerScreen(nodes);
			BuildServerList(nodes);
			BuildSelectCharScreen(nodes);
			BuildContinueChar(nodes);
			BuildCurrencyBar(nodes);
			BuildTownHud(nodes);
			BuildSocialScreens(nodes);
			BuildWorldMap(nodes);
			BuildMissionResult(nodes);
			BuildGrowthScreens(nodes);
			BuildLinkAccount(nodes);
			BuildEconomyScreens(nodes);
			BuildTownScreens(nodes);
			BuildPvPScreens(nodes);
			BuildShopScreens(nodes);
			BuildGearScreens(nodes);

			BuildMessageBoxCamera(manager.transform);
			return nodes;
		}

		/// <summary>The camera that message boxes open under (MessageBoxCamera._uiCamera, its own).</summary>
		public static MessageBoxCamera BuildMessageBoxCamera(Transform parent)
		{
			MessageBoxCamera boxCamera = Node<MessageBoxCamera>("MessageBoxCamera", parent);
			boxCamera._uiCamera = boxCamera.gameObject.AddComponent<Camera>();
			return boxCamera;
		}

		/// <summary>The login screen: the children UILogin.Awake finds by path, and its buttons.</summary>
		static void BuildLoginMain(Transform nodes)
		{
			UILogin screen = Node<UILogin>("LoginMain", nodes);
			Transform main = screen.transform;

			GameObject buttonGroup = Node("ButtonGroup", main);
			Node<UITexture>("Texture", buttonGroup.transform);
			Button("Account", buttonGroup.transform, screen);
			Button("PlayAsGuest", buttonGroup.transform, screen);

			GameObject container = Node("LoginSignUpContainer", main);
			GameObject signUpOrLogin = Node("SignUpOrLogin", container.transform);
			signUpOrLogin.AddComponent<UIScrollView>();
			signUpOrLogin.AddComponent<UICenterOnChild>();
			Button("CloseSignupOrLogin", signUpOrLogin.transform, screen);
			Button("Help", signUpOrLogin.transform, screen);
			GameObject customService = Node("CustomService", signUpOrLogin.transform);
			Button("CustomServiceBack", customService.transform, screen);

			Transform tab = Node("Tab", signUpOrLogin.transform).transform;
			TabButton("SignUpTab", tab, screen);
			TabButton("LoginTab", tab, screen);
			GameObject facebook = Node("FacebookSignIn", tab);
			Button("SNSFBLogin", facebook.transform, screen);

			Transform signUp = Node("SignUpContent", tab).transform;
			foreach (string input in new[] { "Account", "Email", "Password", "PasswordConfirm" })
				Input(input, signUp);
			Button("EmailSignUp", signUp, screen);

			Transform login = Node("LoginContent", tab).transform;
			foreach (string input in new[] { "Account", "Password" })
				Input(input, login);
			Button("EmailSignIn", login, screen);
		}

		/// <summary>A tab button with its "Select" and "UnSelect" looks (UILogin.SetTabButtonHighlightStatus),
		/// that hands itself to UILogin.TabButtonClicked.</summary>
		static void TabButton(string name, Transform tab, UILogin screen)
		{
			UIButton button = Node<UIButton>(name, tab);
			button.gameObject.AddComponent<BoxCollider>();
			button.onClick.Add(new EventDelegate(screen, "TabButtonClicked") { parameters = new[] { new EventDelegate.Parameter(button, null) } });
			Node("Select", button.transform);
			Node("UnSelect", button.transform);
		}

		/// <summary>A text input with the label that shows its text.</summary>
		static UIInput Input(string name, Transform parent)
		{
			UIInput input = Node<UIInput>(name, parent);
			input.gameObject.AddComponent<BoxCollider>();
			input.label = Node<UILabel>("Label", input.transform);
			return input;
		}

		/// <summary>
		/// The message box manager (it keeps itself) with a prefab per kind of box, as ShowMessageBox
		/// instantiates them under MessageBoxCamera: a panel (its depth orders the boxes), UIMessageBox
		/// with caption and text, and under "Panel" the buttons whose labels it relabels by path
		/// ("Panel/Button(OK)/Label"), each calling its handler on the box.
		/// </summary>
		public static UIMessageBoxManager BuildMessageBoxManager()
		{
			UIMessageBoxManager boxes = Node<UIMessageBoxManager>("UIMessageBoxManager", null);
			boxes._MB_OK = BoxPrefab("MB_OK", "Button(OK)", "OnClickOK");
			boxes._MB_CANCEL = BoxPrefab("MB_CANCEL", "Button(Cancel)", "OnClickCancel");
			boxes._MB_YESNO = BoxPrefab("MB_YESNO", "Button(Yes)", "OnClickYes", "Button(No)", "OnClickNo");
			boxes._MB_OKCANCEL = BoxPrefab("MB_OKCANCEL", "Button(OK)", "OnClickOK", "Button(Cancel)", "OnClickCancel");
			boxes._MB_Waiting = BoxPrefab("MB_Waiting");
			boxes._MB_Options = BoxPrefab("MB_Options", "OPTION1", "OnInputOption1", "OPTION2", "OnInputOption2", "Button(Close)", "OnInputClose");
			// A text box fades out (TweenAlpha), then closes itself.
			boxes._MB_Text = BoxPrefab("MB_Text");
			TweenAlpha fade = boxes._MB_Text.AddComponent<TweenAlpha>();
			fade.from = 1f;
			fade.to = 0f;
			fade.duration = 2f;
			fade.onFinished.Add(new EventDelegate(boxes._MB_Text.GetComponent<UIMessageBox>(), "OnTextAlpha0"));
			// An item box shows the item's frame, icon, mark and count (MessageBoxShowItem).
			boxes._MB_SHOW_ITEM = BoxPrefab("MB_SHOW_ITEM", "Button(OK)", "OnClickOK", "Button(Cancel)", "OnClickCancel");
			MessageBoxShowItem item = boxes._MB_SHOW_ITEM.AddComponent<MessageBoxShowItem>();
			Transform itemPanel = boxes._MB_SHOW_ITEM.transform.Find("Panel");
			item.bgSprite = Node<UISprite>("ItemBg", itemPanel);
			item.iconTexture = Node<UITexture>("ItemIcon", itemPanel);
			item.extraSprite = Node<UISprite>("ItemExtra", itemPanel);
			item.countLabel = Node<UILabel>("ItemCount", itemPanel);
			// The download box only needs its panel (ShowBundleDownloadMessageBox).
			boxes._MB_AutoDownloading = EngineHost.CreatePrefab("MB_AutoDownloading");
			boxes._MB_AutoDownloading.AddComponent<UIPanel>();
			return boxes;
		}

		/// <summary>A box prefab; buttons: pairs of button name and the UIMessageBox method it calls.</summary>
		static GameObject BoxPrefab(string name, params string[] buttons)
		{
			GameObject box = EngineHost.CreatePrefab(name);
			box.AddComponent<UIPanel>();
			UIMessageBox mb = box.AddComponent<UIMessageBox>();
			Transform panel = Node("Panel", box.transform).transform;
			mb._caption = Node<UILabel>("Caption", panel);
			mb._text = Node<UILabel>("Text", panel);
			for (int i = 0; i < buttons.Length; i += 2)
			{
				UIButton button = Button(buttons[i], panel, mb, buttons[i + 1]);
				Node<UILabel>("Label", button.transform).gameObject.AddComponent<UILocalize>();
			}
			return box;
		}

		void BuildLogin()
		{
			Node<Login>("Login", null);
		}

		/// <summary>Prints each screen (child of UIManager._uiNodeRoot) that was opened or closed since the last call.</summary>
		public void ReportScreens()
		{
			UIManager manager = UIManager.Instance;
			if (manager == null || manager._uiNodeRoot == null)
				return;
			foreach (Transform child in manager._uiNodeRoot)
			{
				string name = child.gameObject.name;
				bool shown = child.gameObject.activeSelf;
				bool before;
				// UIManager.Awake hides every screen first: only changes after that are reported.
				if (!_screenShown.TryGetValue(name, out before))
					before = false;
				if (shown != before)
					Console.WriteLine("[host] screen " + (shown ? "opened: " : "closed: ") + name);
				_screenShown[name] = shown;
				if (name == "LoginMain" && shown)
					LoginScreenOpen = true;
			}
		}
	}
}

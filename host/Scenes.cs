// What each scene holds, as far as the code looks it up: the host builds these objects when the code
// loads the scene (EngineHost.SceneBuilder), with the values the scene would give their fields.
//   boot    Boot
//   splash  GlobalManager (the managers the boot path reaches through X.Instance), BundleLoader,
//           UISplashLoading with its widgets
//   ui      UIManager with its screens (UINodeDelegate children of _uiNodeRoot): LoginMain, UIConnection
//   login   Login
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public class Scenes
	{
		public const string BootScene = "boot";
		public static readonly string[] BuildOrder = { "boot", "splash", "ui", "login" };

		/// <summary>
		/// The managers GlobalManager adds at start, in this order: those that the way from the splash
		/// scene to the login screen reaches through their Instance.
		/// </summary>
		public static readonly string[] ManagerNames =
		{
			"AssetBundlesManager",  // BundleLoader, UISplashLoading.Update: download and progress
			"EWDataManager",        // BundleLoader.OnDataModFinished: tables; LootManager, MaterialManager
			"PlayerAccountManager", // BundleLoader.OnDataModFinished: Init; UILogin
			"PluginManager",        // UISplashLoading.Start, BundleLoader: trace events
			"TutorialManager",      // PluginManager.InitPlayHaven (from UISplashLoading.Start)
			"SoundManager",         // BundleLoader.Start, UISplashLoading.Start, UILogin: music
			"LootManager",          // BundleLoader.OnDownloadSuccess
			"MaterialManager",      // BundleLoader.OnDownloadSuccess
			"CGSErrorCodeManager",  // UILogin.OnLoginFinished: error texts
		};

		readonly Dictionary<string, bool> _screenShown = new Dictionary<string, bool>();

		public bool LoginScreenOpen { get; private set; }
		public bool StoppedAtUnknownScene { get; private set; }

		public void Build(string scene)
		{
			Console.WriteLine("[host] scene: " + scene);
			switch (scene)
			{
				case "boot": BuildBoot(); break;
				case "splash": BuildSplash(); break;
				case "ui": BuildUI(); break;
				case "login": BuildLogin(); break;
				default:
					Console.WriteLine("[host] scene \"" + scene + "\" is not built by the host");
					StoppedAtUnknownScene = true;
					break;
			}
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

		void BuildBoot()
		{
			Node<Boot>("Boot", null);
		}

		void BuildSplash()
		{
			GlobalManager global = Node<GlobalManager>("GlobalManager", null);
			global._managerNames = (string[])ManagerNames.Clone();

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

		void BuildUI()
		{
			// The UI root keeps itself (UIManager.Awake: DontDestroyOnLoad), so its screens outlive
			// the scene that loads next. The screens stand under "Camera", where LevelManager and
			// TutorialManager look them up ("Camera/TownHUD").
			UIManager manager = Node<UIManager>("UI Root", null);
			Transform nodes = Node("Camera", manager.transform).transform;
			manager._uiNodeRoot = nodes;

			BuildLoginMain(nodes);
			Node<UIConnection>("UIConnection", nodes);
		}

		/// <summary>The login screen: the children UILogin.Awake finds by path.</summary>
		static void BuildLoginMain(Transform nodes)
		{
			GameObject main = Node("LoginMain", nodes);
			main.AddComponent<UILogin>();

			GameObject buttonGroup = Node("ButtonGroup", main.transform);
			Node<UITexture>("Texture", buttonGroup.transform);

			GameObject container = Node("LoginSignUpContainer", main.transform);
			GameObject signUpOrLogin = Node("SignUpOrLogin", container.transform);
			signUpOrLogin.AddComponent<UIScrollView>();
			signUpOrLogin.AddComponent<UICenterOnChild>();
			Node("CustomService", signUpOrLogin.transform);

			Transform tab = Node("Tab", signUpOrLogin.transform).transform;
			TabButton("SignUpTab", tab);
			TabButton("LoginTab", tab);
			Node("FacebookSignIn", tab);

			Transform signUp = Node("SignUpContent", tab).transform;
			foreach (string input in new[] { "Account", "Email", "Password", "PasswordConfirm" })
				Node<UIInput>(input, signUp);

			Transform login = Node("LoginContent", tab).transform;
			foreach (string input in new[] { "Account", "Password" })
				Node<UIInput>(input, login);
		}

		/// <summary>A tab button with its "Select" and "UnSelect" looks (UILogin.SetTabButtonHighlightStatus).</summary>
		static void TabButton(string name, Transform tab)
		{
			UIButton button = Node<UIButton>(name, tab);
			Node("Select", button.transform);
			Node("UnSelect", button.transform);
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

// The town: the loading scene (loadinglevel), the town scene (Town_Castle) and the town's screens:
// the currency bar, the town HUD (with its settings menu, rename dialog and pad) and the account link.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public partial class Scenes
	{
		/// <summary>loadinglevel: LoadingLevel, which shows the loading prefab (it keeps itself until the
		/// level has loaded) and asks LevelManager to load the town or a mission.</summary>
		void BuildLoadingLevel()
		{
			Node<LoadingLevel>("LoadingLevel", null);
		}

		/// <summary>
		/// Town_Castle: the objects a level holds: level_root, TriggerAnalyse (TownManager has it build
		/// the hero, NPC and path points from the trigger table), the trigger contacts (an NPC's bar, the
		/// music area), StoryManager (the story triggers) and ShadowRenderMgr (the characters' shadows,
		/// which the cheat menu's LOD buttons switch; with no directional light in the scene it turns
		/// itself off).
		/// </summary>
		void BuildTownCastle()
		{
			Node("level_root", null);
			Node<TriggerAnalyse>("TriggerAnalyse", null);
			Node<TriggerContacts>("TriggerContacts", null);
			Node<StoryManager>("StoryManager", null);
			Node<ShadowRenderMgr>("ShadowRenderMgr", null);
		}

		/// <summary>
		/// The currency bar: its panel and the children UICurrencyBar.Awake finds by path: under
		/// "AnchorTop" a HUD per energy (Stamina, Bp, Ap: its label panel with count and recovery time, each
		/// with its tween, and the add button) and the soft and hard currencies' labels and buttons (_allButtons: the buttons
		/// the tutorial locks).
		/// </summary>
		public static UICurrencyBar BuildCurrencyBar(Transform nodes)
		{
			GameObject bar = Node("CurrencyBar", nodes);
			bar.AddComponent<UIPanel>();
			UICurrencyBar screen = bar.AddComponent<UICurrencyBar>();
			Transform top = Node("AnchorTop", bar.transform).transform;
			List<BoxCollider> buttons = new List<BoxCollider>();
			foreach (string energy in new[] { "Stamina", "Bp", "Ap" })
			{
				UIWidget hud = Node<UIWidget>(energy, top);
				UIPanel labels = Node<UIPanel>("LabelPanel", hud.transform);
				// the count and the recovery time swap places through their tweens while the energy recovers
				foreach (string label in new[] { "CountLabel", "RecoverTimeLabel" })
					Node<UILabel>(label, labels.transform).gameObject.AddComponent<TweenPosition>();
				// The add button calls the bar's handler (AddStaminaButtonClicked ...).
				buttons.Add(Button("AddButton", hud.transform, screen, "Add" + energy + "ButtonClicked").GetComponent<BoxCollider>());
			}
			foreach (string currency in new[] { "SoftCurrency", "HardCurrency" })
			{
				Transform t = Node(currency, top).transform;
				Node<UILabel>(currency + "Label", t);
				buttons.Add(Button(currency + "Button", t, screen).GetComponent<BoxCollider>());
			}
			screen._allButtons = buttons.ToArray();
			return screen;
		}

		/// <summary>The buttons of the HUD that the tutorial and the HUD itself enable by name (_allButtons).</summary>
		static readonly string[] TownHudButtons =
		{
			"world_map_button", "inventory_button", "gacha_button", "charinfo_button", "gear_set_button", "friends_button",
			"mailbox_button", "rewards_button", "guild_button", "leaderboard_button", "achievement_button", "foldout_button",
		};

		/// <summary>
		/// The town HUD, as its prefab holds it: the player's name, level, VIP, power score and XP bar, a
		/// class avatar per class, the badges (mail, rewards, inventory, friends, achievements, help), the
		/// buttons (_allButtons), the settings menu (music, sound, account link, Facebook, change of
		/// character and of name, logout, about), the about panel, the chat line, the download bar, the
		/// NPC bar ("gacha", the town's NPC action), a player's info pop-up, the rename dialog and the pad.
		/// The menus and the pop-up start hidden.
		/// </summary>
		static void BuildTownHud(Transform nodes)
		{
			UITownHUD hud = Node<UITownHUD>("TownHUD", nodes);
			Transform t = hud.transform;

			hud._nickName = Node<UILabel>("NickName", t);
			hud._playerLevelLabel = Node<UILabel>("Level", t);
			hud._vip = Node<UILabel>("Vip", t);
			hud._ps = Node<UILabel>("Ps", t);
			hud._expProgress = Node<UISprite>("ExpProgress", t);
			hud._avatars = new GameObject[Classes.Length];
			for (int i = 0; i < Classes.Length; i++)
				hud._avatars[i] = Node("avatar_" + Classes[i], t);
			hud._sydaNoState = Node<UILabel>("SydaNoState", t);
			hud._charInfoTip = Node("CharInfoTip", t);

			List<BoxCollider> buttons = new List<BoxCollider>();
			foreach (string name in TownHudButtons)
				buttons.Add(Button(name, t, hud).GetComponent<BoxCollider>());
			hud._allButtons = buttons.ToArray();
			hud._gearSetButton = t.Find("gear_set_button").GetComponent<UIButton>();
			hud._gearSetTipSprite = Node<UISprite>("Tip", hud._gearSetButton.transform);
			hud._newMailCountLabel = Node<UILabel>("Count", t.Find("mailbox_button"));
			hud._newRewardSign = Node("New", t.Find("rewards_button"));
			hud._newInventoryCountLabel = Node<UILabel>("Count", t.Find("inventory_button"));
			hud._newFriendCountLabel = Node<UILabel>("Count", t.Find("friends_button"));
			hud._achievementCountLabel = Node<UILabel>("Count", t.Find("achievement_button"));
			Button("setting_button", t, hud);
			hud._newNoteLabel_Settings = Node<UILabel>("Count", t.Find("setting_button"));

			GameObject settings = Node("SettingMenu", t);
			hud._settingMenu = settings;
			Transform s = settings.transform;
			hud._bgmLabel = Node<UILabel>("Label", Button("bgm_button", s, hud).transform);
			hud._sfxLabel = Node<UILabel>("Label", Button("sfx_button", s, hud).transform);
			hud._facebookButton = Button("fb_button", s, hud);
			hud._facebookButtonLabel = Node<UILabel>("Label", hud._facebookButton.transform);
			hud._accountButton = Button("account_button", s, hud);
			hud._newNoteLabel_Support = Node<UILabel>("Count", Button("contact_button", s, hud).transform);
			foreach (string name in new[] { "change_role_button", "change_nickname_button", "logout_button", "about_button", "credit_button", "legal_button", "closeSetting" })
				Button(name, s, hud);
			settings.SetActive(false);

			GameObject about = Node("AboutMenu", t);
			hud._aboutMenu = about;
			about.AddComponent<UIPanel>();
			hud._aboutSV = about.AddComponent<UIScrollView>();
			hud._aboutContent = Node<UILabel>("AboutLabel", about.transform);
			Button("closeAbout", about.transform, hud);
			about.SetActive(false);

			GameObject chat = Node("Chat", t);
			hud.chatRoot = chat;
			hud.chatName = Node<UILabel>("Name", chat.transform);
			hud.chatContent = Node<UILabel>("Content", chat.transform);

			GameObject download = Node("Download", t);
			hud._bundleDownloadRoot = download;
			hud._bundleDownloadProgressBar = Node<UIProgressBar>("ProgressBar", download.transform);
			hud._bundleDownloadProgressBar.foregroundWidget = Node<UISprite>("Foreground", hud._bundleDownloadProgressBar.transform);
			Button("DownloadBtn", download.transform, hud);

			GameObject npcBars = Node("NpcBars", t);
			hud._npcBarRoot = npcBars;
			UITownHUD.NpcBarInfo bar = new UITownHUD.NpcBarInfo();
			bar._npcHUD = Node<UIWidget>("NpcHud", npcBars.transform).gameObject;
			bar._npcBar = Node(TownNpcAction, bar._npcHUD.transform);
			Button("NpcBar", bar._npcBar.transform, hud);
			bar._name = Node<UILabel>("Name", bar._npcHUD.transform);
			bar._occupation = Node<UILabel>("Occupation", bar._npcHUD.transform);
			hud._npcBarInfos = new[] { bar };

			GameObject info = Node("PlayerInfo", t);
			hud._playerInfoPop = info;
			hud._playerInfoTitle = Node<UILabel>("Title", info.transform);
			hud._inviteGuildButton = Button("Invite", info.transform, hud);
			hud._inviteGuildLabel = Node<UILabel>("Label", hud._inviteGuildButton.transform);
			foreach (string name in new[] { "About", "AddFriend", "closePlayerInfo" })
				Button(name, info.transform, hud);
			info.SetActive(false);

			hud.changeNickname = BuildChangeNickName(t);
			hud._townPadManager = BuildPad(t);
		}

		/// <summary>The rename dialog: the children UIChangeNickName.Awake finds by path, its OK and cancel
		/// buttons, and the hint that fades out once a name is taken (then closes the dialog).</summary>
		public static UIChangeNickName BuildChangeNickName(Transform hud)
		{
			GameObject go = Node("ChangeNickName", hud);
			Transform frame = Node("Frame", go.transform).transform;
			Node<UILabel>("CharacterCountLabel", frame);
			UIInput input = Input("Input", frame);
			Node<UILabel>("ErrorHintLabel", Node<UISprite>("ErrorSprite", input.transform).transform);
			TweenAlpha hint = Node<TweenAlpha>("Hint", go.transform);
			hint.from = 1f;
			hint.to = 0f;
			UIChangeNickName dialog = go.AddComponent<UIChangeNickName>();
			hint.onFinished.Add(new EventDelegate(dialog, "AnimFinished"));
			Button("OK", frame, dialog, "OKButtonClicked");
			Button("Cancel", frame, dialog, "CancelButtonClicked");
			return dialog;
		}

		/// <summary>
		/// The town's pad: the joystick (its knob and base, the touch zone that presses and releases it)
		/// and the seven action buttons (press and release: OnPressAttack0 ...). In town no skill buttons
		/// or button groups show.
		/// </summary>
		public static PadManager BuildPad(Transform hud)
		{
			GameObject go = Node("Pad", hud);
			Transform t = go.transform;
			PadManager pad = go.AddComponent<PadManager>();
			pad._joystick = Node("Joystick", t).transform;
			pad._joystick_start = Node("JoystickStart", t).transform;
			pad._joystick_touchzone = Node<BoxCollider>("JoystickZone", t);
			UIEventTrigger zone = pad._joystick_touchzone.gameObject.AddComponent<UIEventTrigger>();
			zone.onPress.Add(new EventDelegate(pad, "OnPressJoystick"));
			zone.onRelease.Add(new EventDelegate(pad, "OnReleaseJoystick"));
			pad._joystickDeadZone = 10f;
			pad._joystickRadius = 60f;
			pad._buttons = new UIEventTrigger[7];
			for (int i = 0; i < pad._buttons.Length; i++)
			{
				UIEventTrigger button = Node<UIEventTrigger>("button" + i, t);
				button.gameObject.AddComponent<BoxCollider>();
				button.onPress.Add(new EventDelegate(pad, "OnPressAttack" + i));
				button.onRelease.Add(new EventDelegate(pad, "OnReleaseAttack" + i));
				pad._buttons[i] = button;
			}
			pad._btnGroupList = new GameObject[0];
			pad._skillButtonCdAgents = new PadManager.SkillButtonCdAgent[0];
			pad._skillButtonCdAgents2 = new PadManager.SkillButtonCdAgent[0];
			return pad;
		}

		/// <summary>
		/// The account link (opened on top of the town from the settings): the inputs UILinkAccount.Awake
		/// finds by path ("Frame/ContentList/Account" ...) and its buttons: link by e-mail, by Facebook, close.
		/// </summary>
		static void BuildLinkAccount(Transform nodes)
		{
			UILinkAccount screen = Node<UILinkAccount>("UILinkAccount", nodes);
			Transform frame = Node("Frame", screen.transform).transform;
			Transform content = Node("ContentList", frame).transform;
			foreach (string input in new[] { "Account", "Email", "Password", "PasswordConfirm" })
				Input(input, content);
			foreach (string button in new[] { "EmailSignUp", "FacebookSignIn", "Close" })
				Button(button, frame, screen);
		}
	}
}

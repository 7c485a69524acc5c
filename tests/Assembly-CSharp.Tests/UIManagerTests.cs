/*
 * Tests the UIManager screen stack with a minimal UINodeDelegate subclass. It logs every lifecycle
 * callback into one shared list, so each test can assert which screens are active and the exact
 * order of the open, close, cover and uncover calls. BuildUI resets the engine and the log and
 * puts one Screen per name under a Nodes root, which it hands to the manager. A leading asterisk
 * marks screens that open on awake.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The screen stack: named UINodeDelegate children of UIManager._uiNodeRoot, of which only the top
// full screen is shown; overlays (OpenNodeOnTop) sit above it without being pushed.
public class UIManagerTests
{
	public class Screen : UINodeDelegate
	{
		/// <summary>
		/// Static and shared by every Screen; BuildUI clears it, and some tests clear it again
		/// after setup so only the calls under test remain.
		/// </summary>
		public static readonly List<string> Log = new List<string>();

		public override void OnOpenNode() { Log.Add("open " + name); }
		public override void OnOpenNode(params object[] args) { Log.Add("open " + name + " " + string.Join(",", args)); }
		public override void OnCloseNode() { Log.Add("close " + name); }
		public override void OnNodeWillBeCovered(string byNode) { Log.Add(name + " covered by " + byNode); }
		public override void OnNodeWillBeAppeared(string fromNode) { Log.Add(name + " uncovered by " + fromNode); }

		/// <summary>
		/// Never called in this file; the last test shows that Message with a sender named "my rank
		/// button" ends up here.
		/// </summary>
		void Message_my_rank_button(GameObject sender) { Log.Add(name + " got " + sender.name); }
	}

	/// <summary>
	/// Maps each screen's name, without its asterisk, to its component; replaced by every BuildUI
	/// call.
	/// </summary>
	static Dictionary<string, Screen> s_screens;

	internal static UIManager BuildUI(params string[] names)
	{
		EngineHost.Reset();
		Screen.Log.Clear();
		s_screens = new Dictionary<string, Screen>();
		EngineHost.BeginBuild();
		UIManager ui = new GameObject("UIRoot").AddComponent<UIManager>();
		GameObject root = new GameObject("Nodes");
		root.transform.parent = ui.transform;
		foreach (string name in names)
		{
			// "*TownHUD" becomes a screen named TownHUD with _openWhenAwake set; names without an
			// asterisk start closed.
			Screen s = new GameObject(name.TrimStart('*')).AddComponent<Screen>();
			s._openWhenAwake = name.StartsWith("*");
			s.transform.parent = root.transform;
			s_screens[s.name] = s;
		}
		ui._uiNodeRoot = root.transform;
		EngineHost.EndBuild();
		return ui;
	}

	static bool Shown(string name)
	{
		return s_screens[name].gameObject.activeSelf;
	}

	[Fact]
	public void OpeningScreensStacksThemAndBackReturnsToThePreviousOne()
	{
		UIManager ui = BuildUI("*TownHUD", "UIMailBox", "UIMailDetail");
		Assert.Same(ui, UIManager.Instance);
		Assert.True(Shown("TownHUD"));
		Assert.False(Shown("UIMailBox"));

		// Extra arguments select the params overload of OnOpenNode, which logs them comma-joined
		// as "from,3".
		ui.OpenUINode("UIMailBox", "from", 3);
		Assert.False(Shown("TownHUD"));
		Assert.True(Shown("UIMailBox"));
		Assert.Equal("UIMailBox", ui.GetCurrentOpenNodeName());

		ui.OpenPreviousUINode();
		Assert.True(Shown("TownHUD"));
		Assert.False(Shown("UIMailBox"));
		// Opening a screen closes the one below it instead of covering it; only overlays raise the
		// covered and uncovered callbacks.
		Assert.Equal(new[] { "open TownHUD", "close TownHUD", "open UIMailBox from,3", "close UIMailBox", "open TownHUD" }, Screen.Log);

		// The last screen is never popped; an unknown name changes nothing.
		ui.OpenPreviousUINode();
		ui.OpenUINode("NoSuchScreen");
		Assert.True(Shown("TownHUD"));
		Assert.Equal("TownHUD", ui.GetCurrentOpenNodeName());
	}

	[Fact]
	public void AnOverlayCoversTheTopWithoutBeingPushed()
	{
		UIManager ui = BuildUI("*UIMailBox", "UIMailDetail");
		Screen.Log.Clear();

		// The covered callback on UIMailBox runs before the overlay's open, and the current node
		// name stays UIMailBox.
		ui.OpenNodeOnTop("UIMailDetail");
		Assert.True(Shown("UIMailBox"));
		Assert.True(Shown("UIMailDetail"));
		Assert.Equal("UIMailBox", ui.GetCurrentOpenNodeName());

		ui.CloseTopNode("UIMailDetail");
		Assert.True(Shown("UIMailBox"));
		Assert.False(Shown("UIMailDetail"));
		Assert.Equal(new[] { "UIMailBox covered by UIMailDetail", "open UIMailDetail",
			"UIMailBox uncovered by UIMailDetail", "close UIMailDetail" }, Screen.Log);
	}

	[Fact]
	public void CloseAllClosesEveryStackedScreenAndCloseAllUIsAlsoTheOverlays()
	{
		UIManager ui = BuildUI("*TownHUD", "UIFriends", "UIPlayerInfo");
		ui.OpenUINode("UIFriends");
		ui.OpenNodeOnTop("UIPlayerInfo");
		Screen.Log.Clear();

		// A screen's own close button (UINodeDelegate.CloseNode) closes the whole stack.
		s_screens["UIFriends"].CloseNode();
		Assert.Equal(new[] { "close UIFriends" }, Screen.Log);
		// With the stack emptied no name is current, yet the overlay opened on top stays shown.
		Assert.Equal(string.Empty, ui.GetCurrentOpenNodeName());
		Assert.True(Shown("UIPlayerInfo"));

		ui.OpenUINode("TownHUD");
		// CloseAllUIs also hides the overlay and empties the stack, so the following back step has
		// nothing to reopen.
		ui.CloseAllUIs();
		Assert.False(Shown("TownHUD"));
		Assert.False(Shown("UIPlayerInfo"));
		ui.OpenPreviousUINode();
		Assert.False(Shown("TownHUD"));
	}

	[Fact]
	public void AButtonMessageReachesTheScreenUnderItsName()
	{
		BuildUI("*UILeaderBoardCommon");
		GameObject button = new GameObject("my rank button");
		s_screens["UILeaderBoardCommon"].Message(button);
		Assert.Contains("UILeaderBoardCommon got my rank button", Screen.Log);
	}
}

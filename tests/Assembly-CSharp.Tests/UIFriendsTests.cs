/*
 * Drives the friends screen end to end against a ServerWorld from SocialScreens. Each test seeds
 * other players and friendships, opens the screen from the HUD and acts through the screen's
 * public handlers. It then polls with SocialScreens.Until until the replies show up. Checks cover
 * the rows in each container, hint labels and message boxes, the mail the server records and the
 * count of requests sent. Each world is disposed by its using block, so server state never
 * outlives a test.
 */
using System.Text.Json.Nodes;
using StandInServer;
using UnityEngine;
using Xunit;

// The friends screen: the town HUD's friends button fetches the list and opens the screen on it; the
// add-friends tab fetches recommended players, whose add button invites them; a friend's details
// (account.get_player_info) can end the friendship.
public class UIFriendsTests
{
	static UIFriends Open()
	{
		SocialScreens.Hud("friends_button");
		// The friends button first fetches the list, so the screen is returned only once UIManager
		// reports it as the current node.
		SocialScreens.Until(() => UIManager.Instance.GetCurrentOpenNodeName() == "UIFriends", "the friends screen");
		return UIManager.Instance._uiNodeRoot.FindChild("UIFriends").GetComponent<UIFriends>();
	}

	static System.Collections.Generic.List<string> Names(UIFriends friends, string container)
	{
		// Reduces each row in the named container to its displayed name, so whole lists compare as
		// plain string arrays.
		return SocialScreens.FriendRows(friends, container).ConvertAll(SocialScreens.FriendName);
	}

	static void AddTab(UIFriends friends)
	{
		friends.TabButtonClicked(friends.transform.FindChild("Container/Tabs/AddFriends").GetComponent<UIButton>());
		// The tab fills its rows from a fetch; waiting for at least one row keeps callers from
		// reading an empty container.
		SocialScreens.Until(() => SocialScreens.FriendRows(friends, "AddFriendsContainer").Count > 0, "recommended players");
	}

	[Fact]
	public void TheFriendsButtonListsFriendsAndARecommendedPlayerIsInvitedFromTheAddTab()
	{
		using (ServerWorld world = SocialScreens.World())
		{
			SocialScreens.Befriend(world, SocialScreens.Other(world, "Ann"));
			// Ann is already a friend, so Nine is the one player expected in the recommended list;
			// the assertion below checks that only one row appears.
			JsonObject nine = SocialScreens.Other(world, "Nine", "assassin", 25);
			UIFriends friends = Open();
			Assert.Equal(new[] { "Ann" }, Names(friends, "MyFriendsContainer"));

			AddTab(friends);
			GameObject row = Assert.Single(SocialScreens.FriendRows(friends, "AddFriendsContainer"));
			Assert.Equal("Nine", SocialScreens.FriendName(row));
			friends.AddFriendButtonClicked(row);
			UILabel hint = friends.transform.FindChild("Container/FloatingHintPanel/FloatingHintLabel").GetComponent<UILabel>();
			// The expected hint is the localized success text with the invitee's name put into its
			// placeholder.
			SocialScreens.Until(() => hint.text == string.Format(Localization.instance.Get("IDS_FRIENDS_MSG_INVITATION_SUCC"), "Nine"), "the invitation");
			// The invite is confirmed on the server side as a friend_invite mail in Nine's
			// mailbox.
			Assert.NotNull(SocialScreens.MailOf(world, nine, "friend_invite"));
		}
	}

	[Fact]
	public void AFullFriendListStopsAnInviteBeforeAskingAndARefusedOneLeavesThePlayerUninvited()
	{
		using (ServerWorld world = SocialScreens.World())
		{
			SocialScreens.Befriend(world, SocialScreens.Other(world, "Ann"));
			string nineId = (string)SocialScreens.Other(world, "Nine", "assassin", 25)["player_id"];
			// The server's data is changed only under its lock; the limit of one makes Ann's
			// friendship fill the list on the server too.
			lock (world.Servers.Data.Lock)
				world.Player["game_info"]["max_friendsize"] = 1;
			UIFriends friends = Open();
			AddTab(friends);
			GameObject nine = SocialScreens.FriendRows(friends, "AddFriendsContainer")[0];
			AccountInfo account = PlayerAccountManager.Instance.accountInfo;
			// One friend against a client limit of one: the click shows a single message box and
			// sends no friend.invite_friend request.
			account.maxFriendSize = 1;
			friends.AddFriendButtonClicked(nine);
			Assert.Single(SocialScreens.Boxes());
			Assert.Equal(0, SocialScreens.Sent(world, "friend.invite_friend"));

			// The client thinks there is room; the server's limit refuses and shows its error.
			account.maxFriendSize = 3;
			friends.AddFriendButtonClicked(nine);
			// The second box is the server's error; Nine stays unadded and the row keeps its add
			// button.
			SocialScreens.Until(() => SocialScreens.Boxes().Count == 2, "the refusal");
			Assert.False(FriendManager.Instance.AlreadyAdded(nineId));
			Assert.True(nine.transform.FindChild("AddButton").gameObject.activeSelf);
			Assert.Null(EngineHost.LastException);
		}
	}

	[Fact]
	public void AFriendDeletedFromTheirDetailsLeavesTheListWhenTheDetailsClose()
	{
		using (ServerWorld world = SocialScreens.World())
		{
			JsonObject ann = SocialScreens.Other(world, "Ann", "mage", 30, 8);
			lock (world.Servers.Data.Lock)
				ann["roles"]["mage"]["inventory"]["item"]["1"]["id"] = "blade_wood";
			SocialScreens.Befriend(world, ann);
			SocialScreens.Befriend(world, SocialScreens.Other(world, "Bob"));
			UIFriends friends = Open();
			friends.FriendItemClicked(SocialScreens.FriendRows(friends, "MyFriendsContainer").Find(r => SocialScreens.FriendName(r) == "Ann"));
			// The details (account.get_player_info) cover the list.
			SocialScreens.Until(() => !friends.transform.FindChild("Container").gameObject.activeSelf, "Ann's details");
			// Steps the engine once more after the list hides, before the details panel's labels
			// and slots are read.
			EngineHost.Step(0.02f);
			UIPlayerDetail detail = friends.GetComponentInChildren<UIPlayerDetail>();
			Transform buttons = detail.transform.FindChild("RolesPanel/Container/Buttons");
			Assert.Equal("Ann", detail.transform.FindChild("RolesPanel/Container/BG/Top/PlayerNameLabel").GetComponent<UILabel>().text);
			Assert.True(buttons.FindChild("DeleteFriendButton").gameObject.activeSelf);
			// The gear Ann wears fills a slot of the gears panel, named after it.
			Assert.NotNull(detail.transform.FindChild("GearsPanel/Container/ContentBG/Grid/blade_wood"));

			detail.Message(buttons.FindChild("DeleteFriendButton").gameObject);
			// Once the deletion is confirmed, the details panel swaps its buttons, showing Add and
			// hiding Delete.
			SocialScreens.Until(() => buttons.FindChild("AddFriendButton").gameObject.activeSelf, "the deletion");
			Assert.False(buttons.FindChild("DeleteFriendButton").gameObject.activeSelf);

			SocialScreens.Press(detail, "Close");
			Assert.True(friends.transform.FindChild("Container").gameObject.activeSelf);
			// Only Bob remains, and the count label is formatted with 1 friend against the
			// account's maxFriendSize.
			Assert.Equal(new[] { "Bob" }, Names(friends, "MyFriendsContainer"));
			Assert.Equal(string.Format(Localization.instance.Get("IDS_FRIEND_COUNT"), 1, PlayerAccountManager.Instance.accountInfo.maxFriendSize),
				friends.transform.FindChild("Container/FriendsCountLabel").GetComponent<UILabel>().text);
			Assert.Null(EngineHost.LastException);
		}
	}
}

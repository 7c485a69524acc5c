using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static SocialEdge;

// The friends screen: the town HUD's friends button fetches the list and opens the screen on it; the
// add-friends tab fetches recommended players, whose add button invites them.
public class UIFriendsTests
{
	static Hashtable Friend(string nickname, string role, int level)
	{
		return Table("nickname", nickname, "vip", "0", "last_login_time", 1500,
			"roles", new ArrayList { Table(role, Table("level", level, "gs", 100)) });
	}

	static Hashtable FriendList(params object[] idsAndFriends)
	{
		return Table("friend", Table("friend_list", Table(idsAndFriends)));
	}

	static UIFriends Open(Hashtable friendList)
	{
		UIManager ui = SocialScreens.World(SocialScreens.Friends);
		PlayerAccountManager.Instance.accountInfo.maxFriendSize = 2;
		GameObject hud = ui._uiNodeRoot.FindChild("TownHUD").gameObject;
		hud.SetActive(true);
		hud.SendMessage("Message_friends_button");
		Assert.Equal("friend.get_friends", Answer(friendList)["messageType"]);
		// The HUD (opened here outside UIManager's stack) closes under the screen, as in town.
		hud.SetActive(false);
		return ui._uiNodeRoot.FindChild("UIFriends").GetComponent<UIFriends>();
	}

	static UIButton Tab(UIFriends friends, string name)
	{
		return friends.transform.FindChild("Container/Tabs/" + name).GetComponent<UIButton>();
	}

	[Fact]
	public void TheFriendsButtonListsFriendsAndARecommendedPlayerIsInvitedFromTheAddTab()
	{
		UIFriends friends = Open(FriendList("f1", Friend("Ann", "mage", 30)));
		Assert.True(friends.gameObject.activeSelf);
		Assert.Equal(new[] { "Ann" }, SocialScreens.FriendRows(friends, "MyFriendsContainer").ConvertAll(SocialScreens.FriendName).ToArray());

		friends.TabButtonClicked(Tab(friends, "AddFriends"));
		Answer(FriendList("p9", Friend("Nine", "assassin", 25)));
		GameObject nine = Assert.Single(SocialScreens.FriendRows(friends, "AddFriendsContainer"));
		Assert.Equal("Nine", SocialScreens.FriendName(nine));
		Assert.True(nine.transform.FindChild("AddButton").gameObject.activeSelf);

		friends.AddFriendButtonClicked(nine);
		Hashtable body = Answer(Table());
		Assert.Equal("friend.invite_friend", body["messageType"]);
		Assert.Equal("p9", body["friend_id"]);
		Assert.Equal(string.Format(Localization.instance.Get("IDS_FRIENDS_MSG_INVITATION_SUCC"), "Nine"),
			friends.transform.FindChild("Container/FloatingHintPanel/FloatingHintLabel").GetComponent<UILabel>().text);
	}

	[Fact]
	public void AFullFriendListStopsAnInviteBeforeAskingAndARefusedOneLeavesThePlayerUninvited()
	{
		UIFriends friends = Open(FriendList("f1", Friend("Ann", "mage", 30), "f2", Friend("Bob", "warrior", 20)));
		friends.TabButtonClicked(Tab(friends, "AddFriends"));
		Answer(FriendList("p9", Friend("Nine", "assassin", 25)));
		GameObject nine = Assert.Single(SocialScreens.FriendRows(friends, "AddFriendsContainer"));
		friends.AddFriendButtonClicked(nine);
		Assert.Equal(0, Pending);
		Assert.Single(SocialScreens.Boxes());

		// With room, a refused invite shows the server's error and leaves the player uninvited.
		PlayerAccountManager.Instance.accountInfo.maxFriendSize = 3;
		friends.AddFriendButtonClicked(nine);
		Answer(null, null, 1152);
		Assert.Equal(2, SocialScreens.Boxes().Count);
		Assert.False(FriendManager.Instance.AlreadyAdded("p9"));
		Assert.True(nine.transform.FindChild("AddButton").gameObject.activeSelf);
	}

	[Fact]
	public void AFriendDeletedFromTheirDetailsLeavesTheListWhenTheDetailsClose()
	{
		UIFriends friends = Open(FriendList("f1", Friend("Ann", "mage", 30), "f2", Friend("Bob", "warrior", 20)));
		SocialScreens.PlayerDetailPrefab();
		GameObject ann = SocialScreens.FriendRows(friends, "MyFriendsContainer").Find(r => SocialScreens.FriendName(r) == "Ann");
		friends.FriendItemClicked(ann);
		Hashtable body = Answer(SocialScreens.PlayerInfo("Ann", "mage", 30));
		Assert.Equal("account.get_player_info", body["messageType"]);
		Assert.Equal("f1", body["user_player_id"]);
		EngineHost.Step(0.02f);
		UIPlayerDetail detail = friends.GetComponentInChildren<UIPlayerDetail>();
		Assert.True(detail.gameObject.activeSelf);
		Assert.False(friends.transform.FindChild("Container").gameObject.activeSelf);
		Transform buttons = detail.transform.FindChild("RolesPanel/Container/Buttons");
		Assert.Equal("Ann", detail.transform.FindChild("RolesPanel/Container/BG/Top/PlayerNameLabel").GetComponent<UILabel>().text);
		Assert.True(buttons.FindChild("DeleteFriendButton").gameObject.activeSelf);
		Assert.False(buttons.FindChild("AddFriendButton").gameObject.activeSelf);

		detail.Message(buttons.FindChild("DeleteFriendButton").gameObject);
		body = Answer(Table());
		Assert.Equal("friend.del_friend", body["messageType"]);
		Assert.Equal("f1", body["friend_id"]);
		Assert.False(buttons.FindChild("DeleteFriendButton").gameObject.activeSelf);
		Assert.True(buttons.FindChild("AddFriendButton").gameObject.activeSelf);

		SocialScreens.Press(detail, "Close");
		Assert.False(detail.gameObject.activeSelf);
		Assert.True(friends.transform.FindChild("Container").gameObject.activeSelf);
		Assert.Equal(new[] { "Bob" }, SocialScreens.FriendRows(friends, "MyFriendsContainer").ConvertAll(SocialScreens.FriendName).ToArray());
		Assert.Equal(string.Format(Localization.instance.Get("IDS_FRIEND_COUNT"), 1, 2),
			friends.transform.FindChild("Container/FriendsCountLabel").GetComponent<UILabel>().text);
		Assert.Null(EngineHost.LastException);
	}
}

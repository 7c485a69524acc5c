using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static SocialEdge;

// Friends: FriendManager asks the edge server for the list, invites and deletes, and keeps the
// list, the friend lookup and the ids invited this session.
public class FriendsTests
{
	static Hashtable Friend(string nickname, params object[] roles)
	{
		ArrayList list = new ArrayList();
		for (int i = 0; i < roles.Length; i += 2)
			list.Add(Table(roles[i], Table("level", 10, "gs", roles[i + 1])));
		return Table("nickname", nickname, "vip", "3.0", "last_login_time", 1500, "roles", list);
	}

	static Hashtable FriendsReply(Hashtable friendList)
	{
		return Table("friend", Table("friend_list", friendList));
	}

	static void Start()
	{
		EngineHost.Reset();
		SocialEdge.Reset();
		Managers();
	}

	[Fact]
	public void TheFriendListReplyFillsTheListBeforeTheScreenHearsOfIt()
	{
		Start();
		FriendManager friends = FriendManager.Instance;
		int seen = -1;
		friends.SendGetFriendListCGS(m => seen = FriendManager.Instance.friendsList.Count);
		Hashtable body = Answer(FriendsReply(Table(
			"f1", Friend("Ann", "warrior", 300, "mage", 900),
			"f2", Friend("Bob", "paladin", 100),
			"f3", Friend("NoRoles"))));

		Assert.Equal("friend.get_friends", body["messageType"]);
		Assert.Equal(2, seen);
		FriendInfo ann = friends.friendsList.Find(f => f.id == "f1");
		Assert.Equal(3, ann.vipLevel);
		Assert.Equal(EW_CONST.ROLETYPE.MAGE, ann.GetBestRoleInfo().roleType);
		Assert.True(friends.IsMyFriend("f2"));
		Assert.False(friends.IsMyFriend("f3"));
	}

	[Fact]
	public void AnAcceptedInviteIsRememberedUntilThePlayerTurnsUpAsAFriend()
	{
		Start();
		FriendManager friends = FriendManager.Instance;
		friends.SendInviteFriendCGS("p9", null);
		Assert.Equal("p9", Answer(null)["friend_id"]);
		Assert.False(friends.AlreadyAdded("p9"));

		friends.SendInviteFriendCGS("p9", null);
		Assert.Equal("friend.invite_friend", Answer(Table())["messageType"]);
		Assert.True(friends.AlreadyAdded("p9"));

		friends.SendGetFriendListCGS(null);
		Answer(FriendsReply(Table("p9", Friend("Nine", "assassin", 50))));
		Assert.False(friends.AlreadyAdded("p9"));
		Assert.True(friends.IsMyFriend("p9"));
	}

	[Fact]
	public void ADeletedFriendLeavesTheListOnlyWhenTheServerAgrees()
	{
		Start();
		FriendManager friends = FriendManager.Instance;
		friends.SendGetFriendListCGS(null);
		Answer(FriendsReply(Table("f1", Friend("Ann", "warrior", 1), "f2", Friend("Bob", "mage", 1))));
		Assert.True(friends.IsMyFriend("f1"));

		bool finished = false;
		friends.SendDeleteFriendCGS("f1", m => finished = true);
		Answer(null, null, 1150);
		Assert.True(finished);
		Assert.True(friends.IsMyFriend("f1"));

		friends.SendDeleteFriendCGS("f1", null);
		Assert.Equal("friend.del_friend", Answer(Table())["messageType"]);
		Assert.False(friends.IsMyFriend("f1"));
		Assert.True(friends.IsMyFriend("f2"));
		Assert.Single(friends.friendsList);
	}
}

using System.Text.Json.Nodes;
using StandInServer;
using Xunit;

// Friends: FriendManager asks the edge server for the list, invites and deletes, and keeps the list,
// the friend lookup and the ids invited this session; an invitation becomes a friendship when the
// other player accepts its mail.
public class FriendsTests
{
	static BnMessage Wait(System.Action<SydanoDelegateType.void_delegate_BnMessage> send)
	{
		BnMessage reply = null;
		send(m => reply = m);
		SocialScreens.Until(() => reply != null, "a reply");
		return reply;
	}

	[Fact]
	public void AnAcceptedInviteIsRememberedUntilThePlayerTurnsUpAsAFriend()
	{
		using (ServerWorld world = SocialScreens.World())
		{
			FriendManager friends = FriendManager.Instance;
			JsonObject ann = SocialScreens.Other(world, "Ann", "mage", 30, 900);
			string annId = (string)ann["player_id"];
			Assert.True(Wait(done => friends.SendInviteFriendCGS(annId, done)).IsMessageSuccess());
			Assert.True(friends.AlreadyAdded(annId));
			Assert.False(friends.IsMyFriend(annId));

			string invite = SocialScreens.MailOf(world, ann, "friend_invite");
			SocialScreens.Act(world, ann, "mail.handle_mails", new JsonObject { ["read_list"] = new JsonArray(), ["handle_list"] = new JsonArray(new JsonArray(invite, true)) });
			int seen = -1;
			Wait(done => friends.SendGetFriendListCGS(done + (m => seen = friends.friendsList.Count)));
			Assert.Equal(1, seen);
			Assert.True(friends.IsMyFriend(annId));
			Assert.False(friends.AlreadyAdded(annId));
			FriendInfo info = friends.friendsList[0];
			Assert.Equal("Ann", info.nickname);
			Assert.Equal(EW_CONST.ROLETYPE.MAGE, info.GetBestRoleInfo().roleType);
			Assert.Equal(900, info.GetBestRoleInfo().gs);
		}
	}

	[Fact]
	public void ADeletedFriendLeavesTheListOnlyWhenTheServerAgrees()
	{
		using (ServerWorld world = SocialScreens.World())
		{
			FriendManager friends = FriendManager.Instance;
			JsonObject ann = SocialScreens.Other(world, "Ann"), bob = SocialScreens.Other(world, "Bob");
			SocialScreens.Befriend(world, ann);
			SocialScreens.Befriend(world, bob);
			Wait(done => friends.SendGetFriendListCGS(done));
			string annId = (string)ann["player_id"];

			// Inviting a friend again is refused: the invite is not remembered.
			Assert.Equal(1152, Wait(done => friends.SendInviteFriendCGS(annId, done)).ErrorCode);
			Assert.False(friends.AlreadyAdded(annId));

			Assert.True(Wait(done => friends.SendDeleteFriendCGS(annId, done)).IsMessageSuccess());
			Assert.False(friends.IsMyFriend(annId));
			Assert.True(friends.IsMyFriend((string)bob["player_id"]));
			// Not a friend any more: the server refuses and the list stays.
			Assert.False(Wait(done => friends.SendDeleteFriendCGS(annId, done)).IsMessageSuccess());
			Assert.Single(friends.friendsList);
			lock (world.Servers.Data.Lock)
				Assert.Empty((JsonArray)ann["friends"]);
		}
	}
}

using System.Collections;
using UnityEngine;
using Xunit;

public class TownTests
{
	static TownManager Town()
	{
		WorldKit.Tutorials();
		WorldMapTests.SignIn(12, new Hashtable());
		TownConfig config = ScriptableObject.CreateInstance<TownConfig>();
		config._updatePlayerInterval = 120f;
		Resources.RegisterPrefab("Assets/Town/town_config.asset", config);
		WorldKit.UIRoot(WorldKit.CurrencyBar());
		TownManager town = new GameObject("TownManager").AddComponent<TownManager>();
		EngineHost.Step(0.02f);
		return town;
	}

	static Hashtable Player(string id, string nickname, string role, int vip, params object[] gear)
	{
		return WorldKit.H("player_id", id, "nickname", nickname, "role_type", role, "vip", vip,
			"guild_name", "Owls", "equipment", WorldKit.A(gear));
	}

	[Fact]
	public void EnteringTownAsksTheServerWhoIsAroundAndKnowsThemByTheirId()
	{
		TownManager town = Town();

		town.RequestPlayersInfo();
		WorldKit.Reply(WorldKit.Request("town.enter_town"), 0, WorldKit.A(
			Player("p7", "Ann", "mage", 3, "gear_a", "gear_b"),
			Player("p9", "Bo", "warrior", 0)));

		TownPlayerInfo ann = town.GetPlayerInfo("p7");
		Assert.Equal("Ann", ann._nickname);
		Assert.Equal(3, ann._VIP);
		Assert.Equal(new[] { "gear_a", "gear_b" }, ann._gearList);
		Assert.Equal("mage_townai", ann.GetTownAIActorID());
		Assert.Equal("warrior_townai", town.GetPlayerInfo("p9").GetTownAIActorID());
		Assert.Null(town.GetPlayerInfo("p8"));
	}

	[Fact]
	public void PlayersAreAskedForAgainOnlyAfterTheCooldownThatAnyReplyStarts()
	{
		TownManager town = Town();
		town.RequestPlayersInfo();
		WorldKit.Reply(WorldKit.Request("town.enter_town"), 0, WorldKit.A(Player("p7", "Ann", "mage", 3)));

		town.RequestPlayersInfo();
		Assert.Equal(0, WorldKit.Queued("town.enter_town"));

		EngineHost.Step(121f);
		town.RequestPlayersInfo();
		// A refused request keeps the players already known and still starts the cooldown.
		WorldKit.Reply(WorldKit.Request("town.enter_town"), 1203, null);
		Assert.Equal("Ann", town.GetPlayerInfo("p7")._nickname);
		Assert.Single(WorldKit.Boxes());
		town.RequestPlayersInfo();
		Assert.Equal(0, WorldKit.Queued("town.enter_town"));
	}
}

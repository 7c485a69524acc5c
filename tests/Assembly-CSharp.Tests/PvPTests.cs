using System.Collections;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// The arena on the stand-ins: the opponents screen (UIPvPIntro) from pvp.match_making (the store's other
/// players), Fight -> the PvP battle_start -> the battle in PvP mode -> battle_end -> the server's
/// pvp_result (Elo scores) on the HUD's result panel -> back to town; the combat log (UIPVPCombatLog) of
/// pvp.records after other players attacked, and the revenge of a lost defence.
/// </summary>
public class PvPTests : System.IDisposable
{
	public void Dispose()
	{
		BattleKit.End();
		StandInServer.EdgeGame.ClockBehind = 0;
	}

	/// <summary>A warrior of level 20 in the arena's world, the server's clock set an hour before the season's
	/// end while the machine's is past it (the arena is closed from then until the next season).</summary>
	static ServerWorld Arena()
	{
		long now = StandInServer.EdgeGame.Now(), end = (long)StandInServer.EdgeGame.Season(now)["end_time"];
		StandInServer.EdgeGame.ClockBehind = now >= end ? now - end + 3600 : 0;
		return BattleKit.Play(20, "{}", null);
	}

	/// <summary>A screen of the host's UI root.</summary>
	static T HostScreen<T>(string name) where T : Component
	{
		return UIManager.Instance._uiNodeRoot.Find(name).GetComponent<T>();
	}

	/// <summary>Another player of the server: an account of the store with a mage of level 20 and full AP.</summary>
	static JsonObject Rival(ServerWorld world, string nickname)
	{
		JsonObject player = new JsonObject
		{
			["player_id"] = "p" + world.Servers.Data.NextId(),
			["game_info"] = new JsonObject { ["nickname"] = nickname, ["current_role"] = "mage", ["vip"] = 0 },
			["roles"] = new JsonObject { ["mage"] = new JsonObject {
				["role_info"] = new JsonObject { ["level"] = 20, ["ps"] = 900 },
				["energy"] = new JsonObject { ["_ap"] = 5, ["max_ap"] = 5 } } },
		};
		world.Servers.Data.Accounts.Add(new JsonObject { ["id"] = "a" + world.Servers.Data.NextId(), ["players"] = new JsonObject { [ServerWorld.ServerName] = player } });
		return player;
	}

	/// <summary>The rival attacks the signed-in warrior through the edge's routes, as its own client would, and wins or loses.</summary>
	static void Attack(ServerWorld world, JsonObject rival, bool wins)
	{
		JsonObject account = world.Servers.Data.FindAccount(a => a["players"]?[ServerWorld.ServerName] == rival);
		string session = world.Servers.Data.OpenSession(account);
		foreach (JsonObject body in new[] {
			new JsonObject { ["messageType"] = "pvp.match_making" },
			new JsonObject { ["messageType"] = "mission.battle_start", ["battle_type"] = "PVPAsync", ["pvp_player_id"] = PlayerAccountManager.Instance.accountInfo.curPlayerID, ["pvp_role_id"] = "warrior", ["is_revenge"] = 0 },
			new JsonObject { ["messageType"] = "mission.battle_end", ["battle_type"] = "PVPAsync", ["succ"] = wins } })
		{
			body["session_id"] = session;
			body["sname"] = ServerWorld.ServerName;
			body["role_id"] = "mage";
			Assert.Equal(0, world.Servers.Game.Handle(new StandInServer.EdgeRequest { Type = "bnre", Payload = body.ToJsonString() }).Status);
		}
	}

	/// <summary>The arena's level entered from a fight's battle_start, in PvP mode.</summary>
	static void UntilInArena()
	{
		BattleKit.Until(() => LevelManager.Instance.LevelState == LevelManager.LevelStates.InLevel, "the arena");
		Assert.True(GameManager.Instance.IsPVPMode);
	}

	/// <summary>The opponents screen (UIPvPIntro) opened with the rival Ivy, a player of the server, offered.</summary>
	static UIPvPIntro OpponentsWithIvy(ServerWorld world)
	{
		UIPvPIntro intro = HostScreen<UIPvPIntro>("UIPvPIntro");
		Rival(world, "Ivy");
		Singleton<CommonDataManager>.Instance.OpenUIPvPIntro();
		BattleKit.Until(() => intro.gameObject.activeSelf, "the opponents");
		return intro;
	}

	[Fact]
	public void FightingTheChosenOpponentPlaysAPvPBattleWonByKillingItAndTheServersScoresShowThenGoBackToTown()
	{
		using (ServerWorld world = Arena())
		{
			UIPvPIntro intro = OpponentsWithIvy(world);
			// the server's players first, then AI bros (AIBroData)
			Assert.Equal("Ivy", Singleton<CommonDataManager>.Instance.curPvPPlayerList[0].roleNickName);

			intro.SendMessage("Message_Fight");
			UntilInArena();
			Assert.Equal(4, PlayerAccountManager.Instance.accountInfo.curRoleInfo.ap.curCount);

			// the opponent killed: its trigger done, the level's Victory action ends the fight (QuestData pvp_arena)
			ActionController player = ActionControllerManager.Instance.GetSelfPlayer();
			System.Func<ActionController> opponent = () => Object.FindObjectsOfType<ActionController>().FirstOrDefault(a => a.IsAlive && a.gameObject.activeInHierarchy && a.name.Contains("mage_pvp"));
			BattleKit.Until(() => opponent() != null, "the opponent");
			for (int i = 0; i < 100 && opponent() != null; i++)
				CombatTests.Shoot(player, opponent());
			UIPVPCombatResult result = BattleHudManager.Instance._pvpResult;
			BattleKit.Until(() => result.gameObject.activeSelf, "the result");
			BattleKit.Steps(45);

			// even scores: the winner takes half the Elo factor from the loser
			Assert.True(result.victoryObj.activeSelf);
			Assert.Equal("1016", result.myInfo.scoreLabel.text);
			Assert.Equal("(+16)", result.myInfo.scoreDeltaLabel.text);
			Assert.Equal("(-16)", result.oppoInfo.scoreDeltaLabel.text);
			Assert.Equal(Color.red, result.oppoInfo.scoreDeltaLabel.color);
			Assert.False(result.revengeHintLabel.enabled);
			RoleInfo.PVPInfo pvp = PlayerAccountManager.Instance.accountInfo.curRoleInfo.pvpInfo;
			Assert.Equal(1016, pvp.curScore);
			Assert.Equal(1, pvp.winMatchCount);
			Assert.Equal(0, EngineHost.ExceptionCount);

			result.ContinueButtonClicked();
			BattleKit.Until(() => LoginWorld.LoadedScenes.Contains("Town_Castle"), "the town");
		}
	}

	[Fact]
	public void WhenTheArenasTimeIsUpTheFightIsLostAndTheServerScoresTheDefeat()
	{
		using (ServerWorld world = Arena())
		{
			UIPvPIntro intro = OpponentsWithIvy(world);
			intro.SendMessage("Message_Fight");
			UntilInArena();

			// the level's time-up element (QuestData pvp_arena): 125 seconds, counted down on the HUD
			BattleKit.Steps(10, 1f);
			Assert.Equal(UIUtils.GetBattleTimerString(125 - LevelManager.Instance.ElapsedTime), BattleHudManager.Instance._countDownTimerLabel.text);
			Assert.NotEqual("00:00", BattleHudManager.Instance._countDownTimerLabel.text);
			BattleKit.Steps(120, 1f);
			UIPVPCombatResult result = BattleHudManager.Instance._pvpResult;
			BattleKit.Until(() => result.gameObject.activeSelf, "the result");
			BattleKit.Steps(45);

			// its Defeated action: the attacker loses half the Elo factor to the defender
			Assert.Equal("00:00", BattleHudManager.Instance._countDownTimerLabel.text);
			Assert.True(LevelManager.Instance.ElapsedTime >= 125);
			Assert.False(result.victoryObj.activeSelf);
			Assert.Equal("(-16)", result.myInfo.scoreDeltaLabel.text);
			Assert.Equal("(+16)", result.oppoInfo.scoreDeltaLabel.text);
			Assert.Equal(984, PlayerAccountManager.Instance.accountInfo.curRoleInfo.pvpInfo.curScore);
			Assert.Equal(0, EngineHost.ExceptionCount);
		}
	}

	[Fact]
	public void TheCombatLogOffersRevengeOnlyForALostDefenceAndTheRevengeIsFoughtAndMarked()
	{
		using (ServerWorld world = Arena())
		{
			UIPvPIntro intro = HostScreen<UIPvPIntro>("UIPvPIntro");
			UIPVPCombatLog log = HostScreen<UIPVPCombatLog>("UIPVPCombatLog");
			Attack(world, Rival(world, "Zed"), true);
			Attack(world, Rival(world, "Ivy"), false);

			Singleton<CommonDataManager>.Instance.OpenUIPvPIntro();
			BattleKit.Until(() => intro.gameObject.activeSelf, "the opponents");
			intro.SendMessage("Message_CombatLog");
			BattleKit.Until(() => log.gameObject.activeSelf, "the combat log");
			EngineHost.Step(0.1f);
			UIPVPCombatLogItem[] rows = log.wrapContent.GetComponentsInChildren<UIPVPCombatLogItem>();
			UIPVPCombatLogItem zed = rows.Single(r => r.nameLabel.text == "Zed"), ivy = rows.Single(r => r.nameLabel.text == "Ivy");
			// lost to Zed while defending: revenge; won against Ivy: none
			Assert.True(zed.revengeContainer.gameObject.activeSelf);
			Assert.Equal("-16", zed.scoreDeltaLabel.text);
			Assert.False(ivy.revengeContainer.gameObject.activeSelf);
			Assert.True(ivy.victoryObj.activeSelf);

			zed.RevengeButtonClicked();
			UntilInArena();
			LevelManager.Instance.EndLevel(LevelManager.EndLevelResult.Victory);
			UIPVPCombatResult result = BattleHudManager.Instance._pvpResult;
			BattleKit.Until(() => result.gameObject.activeSelf, "the result");
			Assert.True(result.revengeHintLabel.enabled);
			Assert.Contains(((JsonObject)world.Player["pvp_records"]["warrior"]).Select(r => r.Value), r => (string)r["oppo_nickname"] == "Zed" && (int)r["revenged"] == 1);
			// the revenge counts toward the arena's revenge achievement
			Assert.Equal(1, PlayerAccountManager.Instance.accountInfo.curRoleInfo.pvpInfo.progress["PVPRevenge"]);
			Assert.Equal(0, EngineHost.ExceptionCount);
		}
	}
}

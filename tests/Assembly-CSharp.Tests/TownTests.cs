using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// Entering the town: the town.enter_town reply of the edge stand-in (stubs/Server) names the players
// around, whom the town shows in turn beside the local player, its NPCs and its triggers.
public class TownTests : System.IDisposable
{
	/// <summary>EngineHost.Reset ends objects without OnDestroy: the town's handlers leave the dispatcher here.</summary>
	public void Dispose()
	{
		Leave();
	}

	/// <summary>The player signed in by SignIn (EnterTown), until the test ends.</summary>
	internal static ServerWorld World;

	internal static void Leave()
	{
		if (World != null)
			World.Dispose();
		World = null;
		BattleKit.End();
	}

	/// <summary>
	/// A warrior signed in to the stand-ins (World) in the host's world; its level, story progress (story
	/// id -> -1 unlocked, 0 new, 1..4 rating C..S) and finished tutorials as the server keeps them.
	/// prepare: what the test puts over the host's world before the sign-in (tables, screens).
	/// </summary>
	internal static ServerWorld SignIn(int level, Hashtable progress, Hashtable tutorial, System.Action prepare)
	{
		Leave();
		// Analytics off (their device getters are native calls); a fresh UI event registry.
		EWCheat._enableTraceEvent = false;
		new UIEventManager();
		World = new ServerWorld(EW_CONST.ROLETYPE.WARRIOR, prepare);
		JsonObject role = (JsonObject)World.Player["roles"]["warrior"];
		role["role_info"]["level"] = level;
		role["role_info"]["tutorial"] = JsonNode.Parse(SydanoJson.jsonEncode(tutorial ?? new Hashtable()));
		role["mission"]["mission_progress"] = JsonNode.Parse(SydanoJson.jsonEncode(progress));
		World.SignInAs(EW_CONST.ROLETYPE.WARRIOR);
		return World;
	}

	/// <summary>n new players on the server (the test.add_friend_by_num cheat: a warrior, then an assassin ...); their ids.</summary>
	static string[] Others(int n)
	{
		World.Send(CGSGenerator.TestAddFriend(n.ToString()));
		return World.Servers.Data.Players(ServerWorld.ServerName).Skip(1).Select(p => (string)p["player_id"]).ToArray();
	}

	/// <summary>The requests of a route that reached the edge stand-in, as sent.</summary>
	internal static List<Hashtable> Received(string messageType)
	{
		return World.Servers.Edge.Received.Select(r => SydanoJson.jsonDecode(r.Payload) as Hashtable)
			.Where(sent => sent != null && (string)sent["messageType"] == messageType).ToList();
	}

	/// <summary>A signed-in warrior of level 12 with the town's manager (and the town's config: players asked for every 120 s).</summary>
	static TownManager Town()
	{
		SignIn(12, new Hashtable(), null, null);
		EngineHost.Step(0.02f);
		return TownManager.Inst;
	}

	[Fact]
	public void EnteringTownAsksTheServerWhoIsAroundAndKnowsThemByTheirId()
	{
		TownManager town = Town();
		string[] others = Others(2);

		town.RequestPlayersInfo();
		Assert.True(ServerWorld.StepUntil(() => town.GetPlayerInfo(others[1]) != null));

		TownPlayerInfo first = town.GetPlayerInfo(others[0]);
		Assert.Equal((string)World.Servers.Data.Player(ServerWorld.ServerName, others[0])["game_info"]["nickname"], first._nickname);
		Assert.Empty(first._gearList);
		Assert.Equal("warrior_townai", first.GetTownAIActorID());
		Assert.Equal("assassin_townai", town.GetPlayerInfo(others[1]).GetTownAIActorID());
		Assert.Null(town.GetPlayerInfo(PlayerAccountManager.Instance.accountInfo.curPlayerID));
	}

	[Fact]
	public void PlayersAreAskedForAgainOnlyAfterTheCooldownThatTheReplyStarts()
	{
		TownManager town = Town();
		string[] others = Others(1);
		town.RequestPlayersInfo();
		Assert.True(ServerWorld.StepUntil(() => town.GetPlayerInfo(others[0]) != null));

		town.RequestPlayersInfo();
		EngineHost.Step(0.02f);
		Assert.Single(Received("town.enter_town"));

		EngineHost.Step(121f);
		town.RequestPlayersInfo();
		Assert.True(ServerWorld.StepUntil(() => Received("town.enter_town").Count == 2));
	}

	/// <summary>
	/// A signed-in warrior entering the town from the loading scene, as after the character select, in
	/// the host's world: the managers GlobalManager adds, the assets the town loads (config, actors,
	/// camera, NPCs, tutorial highlight, the trigger table), the UI root with its screens (the currency
	/// bar, the town HUD), and the scenes loadinglevel and Town_Castle.
	/// </summary>
	internal static UITownHUD EnterTown(Hashtable tutorial)
	{
		return EnterTown(tutorial, LoadingLevel.LoadType.LoadTown, null);
	}

	/// <summary>load: what the loading scene is asked to do; screen: one more screen of the UI root; tables:
	/// further tables, registered over the program's own.</summary>
	internal static UITownHUD EnterTown(Hashtable tutorial, LoadingLevel.LoadType load, System.Func<UINodeDelegate> screen,
		System.Action tables = null, Hashtable progress = null)
	{
		UITownHUD hud = SignInForTown(tutorial, screen, tables, progress);
		Load(load);
		return hud;
	}

	/// <summary>EnterTown up to the loading scene: the sign-in, with the finished tutorials (null: past the host's
	/// tutorial) and tables, and the UI root again with the extra screen.</summary>
	static UITownHUD SignInForTown(Hashtable tutorial, System.Func<UINodeDelegate> screen, System.Action tables, Hashtable progress)
	{
		SignIn(12, progress ?? new Hashtable(), tutorial ?? BattleKit.TutorialsDone(), () =>
		{
			if (tables != null)
				tables();
			if (screen != null)
			{
				Object.DestroyImmediate(UIManager.Instance.gameObject);
				EngineHost.BeginBuild();
				Transform nodes = Host.Scenes.BuildUIRoot();
				Component made = screen();
				// in place of the host's screen of that name
				Transform own = nodes.Find(made.name);
				if (own != null)
					Object.DestroyImmediate(own.gameObject);
				made.transform.parent = nodes;
				EngineHost.EndBuild();
			}
		});
		return UIManager.Instance._uiNodeRoot.Find("TownHUD").GetComponent<UITownHUD>();
	}

	/// <summary>The loading scene, asked to do load; a frame of it.</summary>
	static void Load(LoadingLevel.LoadType load)
	{
		LoginWorld.LoadedScenes.Clear();
		LoadingLevel.NextLoadType = load;
		Application.LoadLevel("loadinglevel");
		EngineHost.Step(0.02f);
		Assert.True(EngineHost.LastException == null, "" + EngineHost.LastException);
	}

	/// <summary>EnterTown with no tutorial left and n other players on the server (their ids), of whom the
	/// town shows shown at a time (0: as many as the town's config), and frames until the town is loaded.</summary>
	static string[] InTown(out UITownHUD hud, int n, int shown = 0)
	{
		hud = SignInForTown(null, null, null, null);
		string[] others = Others(n);
		if (shown > 0)
			((TownConfig)Resources.Load("Assets/Town/town_config.asset"))._playerMaxCount = shown;
		Load(LoadingLevel.LoadType.LoadTown);
		Arrive();
		return others;
	}

	/// <summary>Frames until the town has loaded (the edge stand-in names the players around).</summary>
	internal static void Arrive()
	{
		Assert.True(ServerWorld.StepUntil(() => LevelManager.Instance.IsTownLoaded), "town not loaded: " + EngineHost.LastException);
		EngineHost.Step(0.1f);
		Assert.True(EngineHost.LastException == null, "" + EngineHost.LastException);
	}

	[Fact]
	public void EnteringTownPlacesThePlayerAtTheHeroPointTheOthersOnThePathsAndTheNpcsAndOpensTheHud()
	{
		UITownHUD hud;
		string[] others = InTown(out hud, 2, 1);

		Assert.True(LevelManager.Instance.IsTownLoaded);
		Assert.Equal(new[] { "loadinglevel", "Town_Castle" }, LoginWorld.LoadedScenes);
		Assert.True(hud.gameObject.activeSelf);
		Assert.Equal("TownHUD", UIManager.Instance.GetCurrentOpenNodeName());
		Assert.Null(GameObject.Find("LoadingLevel"));

		ActionController self = ActionControllerManager.Instance.GetSelfPlayer();
		Assert.Equal("warrior_town", self.name);
		Assert.Equal(new Vector3(5f, 0f, 7f), self.spawnLocation);
		Assert.True(self.InTown);
		// One shown at a time (_playerMaxCount 1): the first walks the path, the second waits his turn.
		ActionController first = TownManager.Inst.GetPlayerInfo(others[0])._ac;
		Assert.Equal("warrior_townai", first.name);
		Assert.Equal(new Vector3(10f, 0f, 0f), first.spawnLocation);
		Assert.Null(TownManager.Inst.GetPlayerInfo(others[1])._ac);
		ActorTown npc = Object.FindObjectOfType<ActorTown>();
		Assert.Equal(new Vector3(1f, 0f, 1f), npc.transform.position);
		Assert.True(npc.GetComponent<Collider>().enabled);
		Assert.Same(CameraController.Instance._coreCamera, Object.FindObjectOfType<CameraController>()._coreCamera);
		Assert.True(hud.SelectPlayerEnabled);
		// in town the camera follows without smoothing
		Assert.Equal(0f, CameraController._smoothFactorPos);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void WithMorePlayersAroundThanShownTheShownOneMakesWayForTheNextInTurn()
	{
		UITownHUD hud;
		string[] others = InTown(out hud, 2, 1);
		ActionController first = TownManager.Inst.GetPlayerInfo(others[0])._ac;

		EngineHost.Step(30.5f);
		BattleKit.Steps(3);
		Assert.False(first);
		Assert.Null(TownManager.Inst.GetPlayerInfo(others[0])._ac);
		Assert.Equal(others[1], TownManager.Inst.GetPlayerInfo(others[1])._ac.ACDataConfig.PlayerID);

		// after the last one the list starts again from the first
		EngineHost.Step(30.5f);
		BattleKit.Steps(3);
		Assert.NotNull(TownManager.Inst.GetPlayerInfo(others[0])._ac);
		Assert.Null(TownManager.Inst.GetPlayerInfo(others[1])._ac);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void TheLocalPlayerWalkingIntoAStoryTriggerPlaysItsStoryOnceAndOthersDoNot()
	{
		// the town's story trigger (the shipped trigger table's)
		SignInForTown(null, null, null, null);
		string other = Others(1)[0];
		Load(LoadingLevel.LoadType.LoadTown);
		Arrive();
		StoryTrigger trigger = Object.FindObjectOfType<StoryTrigger>();
		Assert.Equal(new Vector3(3f, 0f, 3f), trigger.transform.position);

		trigger.SendMessage("OnTriggerEnter", TownManager.Inst.GetPlayerInfo(other)._ac.GetComponent<Collider>());
		Assert.False(StoryManager.Instance._inStoryMode);

		trigger.SendMessage("OnTriggerEnter", ActionControllerManager.Instance.GetSelfPlayer().GetComponent<Collider>());
		Assert.True(StoryManager.Instance._inStoryMode);
		Assert.False(trigger.GetComponent<Collider>().enabled);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void AnAreaWithItsOwnMusicPlaysItWhileThePlayerStandsInItThenGivesTheTownMusicBack()
	{
		// the shop's area in the shipped trigger table: an interactive element on the player entering and
		// leaving (persist mode, 2) that plays the shop's music
		EnterTown(null);
		Arrive();
		Assert.Equal("bgm_town", SoundManager.Instance.CurrentPlayingMusicName);
		InteractiveElementTrigger area = Object.FindObjectOfType<InteractiveElementTrigger>();
		Assert.Equal(new Vector3(2f, 0f, 2f), area.transform.position);
		Collider self = ActionControllerManager.Instance.GetSelfPlayer().GetComponent<Collider>();

		area.SendMessage("OnTriggerEnter", self);
		EngineHost.Step(0.02f);
		Assert.Equal("bgm_shop", SoundManager.Instance.CurrentPlayingMusicName);

		area.SendMessage("OnTriggerExit", self);
		EngineHost.Step(0.02f);
		Assert.Equal("bgm_town", SoundManager.Instance.CurrentPlayingMusicName);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void BackFromAMissionForTheInventoryTheTownOpensItUnlessATutorialNeedsTheHud()
	{
		UITownHUD hud = EnterTown(null, LoadingLevel.LoadType.LoadTownForInventory, null);
		Arrive();
		Assert.Equal("UIInventory", UIManager.Instance.GetCurrentOpenNodeName());
		Assert.False(hud.gameObject.activeSelf);

		// the first mission played: the equip step is next
		hud = EnterTown(BattleKit.TutorialsDone("Equip"), LoadingLevel.LoadType.LoadTownForInventory, null);
		Arrive();
		Assert.Equal("TownHUD", UIManager.Instance.GetCurrentOpenNodeName());
		Assert.True(hud.gameObject.activeSelf);
	}

	[Fact]
	public void AnNpcsBarShowsWhileTheLocalPlayerStandsByItAndNotForOthers()
	{
		UITownHUD hud;
		string other = InTown(out hud, 1)[0];
		GameObject bar = hud._npcBarInfos[0]._npcBar;
		ActorTown npc = Object.FindObjectOfType<ActorTown>();
		Assert.False(bar.activeSelf);

		npc.SendMessage("OnTriggerEnter", TownManager.Inst.GetPlayerInfo(other)._ac.GetComponent<Collider>());
		Assert.False(bar.activeSelf);
		Collider self = ActionControllerManager.Instance.GetSelfPlayer().GetComponent<Collider>();
		npc.SendMessage("OnTriggerEnter", self);
		Assert.True(bar.activeSelf);
		EngineHost.Step(0.02f);
		npc.SendMessage("OnTriggerExit", self);
		Assert.False(bar.activeSelf);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void ThePadsStickWalksThePlayerFromTheHeroPointToTheNpcWhoseBarOpens()
	{
		UITownHUD hud = EnterTown(null);
		Arrive();
		// the finger drawn down-left: toward the goddess at 1,1 from 5,7
		MissionTests.Type("touch 200 200 0.1", "press TownHUD/Pad/JoystickZone", "touch 160 140 0.1", "wait 1.3", "release TownHUD/Pad/JoystickZone");
		Vector3 at = ActionControllerManager.Instance.GetSelfPlayer().transform.position;
		Assert.InRange(at.x, 0f, 2f);
		Assert.InRange(at.z, 0f, 2f);
		Assert.True(hud._npcBarInfos[0]._npcBar.activeSelf);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void ATouchOnAnotherPlayerOpensHisInfoAndOneAsideNothing()
	{
		UITownHUD hud;
		string other = InTown(out hud, 1)[0];
		Vector3 at = CameraController.Instance._coreCamera.WorldToScreenPoint(TownManager.Inst.GetPlayerInfo(other)._ac.transform.position);

		MissionTests.Type("touch " + Mathf.RoundToInt(at.x + 300f) + " " + Mathf.RoundToInt(at.y) + " 0.1");
		Assert.False(hud._playerInfoPop.activeSelf);
		MissionTests.Type("touch " + Mathf.RoundToInt(at.x) + " " + Mathf.RoundToInt(at.y) + " 0.1");
		Assert.True(hud._playerInfoPop.activeSelf);
		Assert.Equal(TownManager.Inst.GetPlayerInfo(other)._nickname, hud._playerInfoTitle.text);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void WithEveryTutorialDoneTheTownShowsTheDaysLoginRewardWhichIsClaimedOnce()
	{
		// the shipped table's first day of each month gives 20 HC
		EnterTown(null);
		Arrive();
		UILoginRewards screen = UIManager.Instance._uiNodeRoot.Find("UILoginRewards").GetComponent<UILoginRewards>();
		Assert.True(ServerWorld.StepUntil(() => screen.gameObject.activeSelf));
		Assert.True(screen._uiClaimButton.isEnabled);
		AccountInfo account = PlayerAccountManager.Instance.accountInfo;
		int hc = account.HCCount;

		screen.SendMessage("Message_Claim_Button");
		Assert.True(ServerWorld.StepUntil(() => account.HCCount == hc + 20));
		Assert.False(screen.gameObject.activeSelf);

		// claimed for today: shown again, the screen says so and asks nothing more
		UILoginRewardManager.Instance.PopLoginRewards();
		Assert.True(screen.gameObject.activeSelf);
		Assert.False(screen._uiClaimButton.isEnabled);
		screen.SendMessage("Message_Claim_Button");
		EngineHost.Step(0.02f);
		Assert.Single(Received("login.get_reward"));
		Assert.True(EngineHost.ExceptionCount == 0, "" + EngineHost.LastException);
	}

	[Fact]
	public void AfterABackToLoginTheRewardsButtonShowsTheDaysRewardThatTheServerHasShownAlready()
	{
		UITownHUD hud = EnterTown(null);
		Arrive();
		UILoginRewards screen = UIManager.Instance._uiNodeRoot.Find("UILoginRewards").GetComponent<UILoginRewards>();
		Assert.True(ServerWorld.StepUntil(() => screen.gameObject.activeSelf));
		UILoginRewardManager.Instance.CloseLoginRewards();

		// the session's reward data forgotten, as the way back to the login screen does
		UILoginRewardManager.Instance.ResetManager();
		hud.SendMessage("Message_rewards_button");
		Assert.True(ServerWorld.StepUntil(() => screen.gameObject.activeSelf));
	}
}

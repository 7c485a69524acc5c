using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The host's tutorial (its TutorialDataObject.asset): its steps' progress kept by the edge stand-in
// (stubs/Server) in the role's tutorial record, which tutorial.start_tutorial and
// tutorial.complete_tutorial write, and what each step lets the player tap in town and on the world map.
public class TutorialTests : System.IDisposable
{
	public void Dispose()
	{
		TownTests.Leave();
	}

	/// <summary>The host's tutorial chain (its asset's): from its head, the first normal step, each step's next.</summary>
	static List<TutorialData> Chain()
	{
		List<TutorialData> steps = BattleKit.TutorialSteps();
		List<TutorialData> chain = new List<TutorialData>();
		for (TutorialData step = steps.First(s => s._type == default(TutorialTypes)); step != null; )
		{
			chain.Add(step);
			string next = step._nextTutorialName;
			step = steps.FirstOrDefault(s => s._name == next);
		}
		return chain;
	}

	/// <summary>A warrior of level 3 signed in with the host's tutorial finished as given.</summary>
	static void SignIn(Hashtable tutorial)
	{
		TownTests.SignIn(3, new Hashtable(), tutorial, null);
	}

	/// <summary>The tutorials named in the requests of a route that reached the edge stand-in.</summary>
	static string[] Sent(string messageType)
	{
		return TownTests.Received(messageType).Select(r => (string)r["tutorial"]).ToArray();
	}

	[Fact]
	public void OpeningTownStartsTheCurrentTutorialOnTheServerOnce()
	{
		// the chain's first step ahead, every other step done
		string head = Chain()[0]._name;
		TownTests.EnterTown(BattleKit.TutorialsDone(head));
		TutorialManager tutorials = TutorialManager.Instance;
		Assert.Equal(head, tutorials.CurrentTutorialName);

		TownTests.Arrive();
		Assert.True(tutorials.IsTutorialActive(head));
		Assert.True(ServerWorld.StepUntil(() => tutorials.SaveData.ContainsKey(head)));
		Assert.False(tutorials.IsCompleteTutorial(head));

		// the town UI opened again
		tutorials.CheckCondition(TriggerConditions.OnOpenTownUI);
		EngineHost.Step(0.02f);
		Assert.Equal(new[] { head }, Sent("tutorial.start_tutorial"));
		Assert.Equal(head, tutorials.CurrentTutorialName);
	}

	[Fact]
	public void SavedProgressMovesTheChainPastDoneSteps()
	{
		// the chain's last step and a step of its own trigger (not on the chain) ahead, every other step done
		List<TutorialData> chain = Chain();
		string head = chain[0]._name, last = chain[chain.Count - 1]._name;
		string trigger = BattleKit.TutorialSteps().First(s => s._type == TutorialTypes.TriggerType)._name;
		SignIn(BattleKit.TutorialsDone(last, trigger));
		TutorialManager tutorials = TutorialManager.Instance;
		Assert.Equal(last, tutorials.CurrentTutorialName);
		Assert.False(tutorials.IsCompleteAllNormalTutorial());
		Assert.True(tutorials.CanStart(last));
		Assert.False(tutorials.CanStart(head));
		Assert.True(tutorials.CanStart(trigger));

		// The cheat panel finishes the last step on the server; the role's info brings it back.
		TownTests.World.Send(CGSGenerator.TestCompleteTutorial(last));
		TownTests.World.SignInAs(EW_CONST.ROLETYPE.WARRIOR);
		Assert.True(TutorialManager.Instance.IsCompleteAllNormalTutorial());
		Assert.Equal(string.Empty, TutorialManager.Instance.CurrentTutorialName);
	}

	/// <summary>Where the highlight stands and what it shows: "parent arrow tips" (null when none is shown).</summary>
	static string Highlighted()
	{
		UIPanel panel = null;
		foreach (UIPanel p in Object.FindObjectsOfType<UIPanel>())
			if (p.name.StartsWith("TutorialHighlight"))
				panel = p;
		if (panel == null)
			return null;
		string shown = panel.transform.parent.name;
		foreach (string part in new[] { "Arrows", "tips" })
			foreach (Transform child in panel.transform.FindChild(part))
				if (child.gameObject.activeSelf && child.parent.gameObject.activeSelf)
					shown += " " + child.name;
		return shown;
	}

	static string[] Tappable(UITownHUD hud)
	{
		List<string> names = new List<string>();
		foreach (BoxCollider b in hud._allButtons)
			if (b.enabled)
				names.Add(b.name);
		return names.ToArray();
	}

	/// <summary>In town (its clock set by the server's) with the tutorial as given, the first mission's story new.</summary>
	static UITownHUD AtTheFirstMission(Hashtable tutorial)
	{
		return InTown(tutorial, WorldKit.H("chapter_1_1", 0));
	}

	/// <summary>In town (its clock set by the server's) with the tutorial and the stories' progress as given.</summary>
	static UITownHUD InTown(Hashtable tutorial, Hashtable progress)
	{
		UITownHUD hud = TownTests.EnterTown(tutorial, LoadingLevel.LoadType.LoadTown, null,
			() => Timer.TrySyncServerTime(WorldKit.H("server_time", (double)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds())), progress);
		TownTests.Arrive();
		return hud;
	}

	[Fact]
	public void AfterTheTutorialMissionTheTownAndThenTheMapLetOnlyTheWayToTheNextStoryBeTappedAndPointAtIt()
	{
		UITownHUD hud = AtTheFirstMission(BattleKit.TutorialsDone("EnterMission1_1"));
		UIWorldMap map = UIManager.Instance._uiNodeRoot.Find("UIWorldMap").GetComponent<UIWorldMap>();

		Assert.True(ServerWorld.StepUntil(() => TutorialManager.Instance.SaveData.ContainsKey("EnterMission1_1")));
		Assert.Equal(new[] { "EnterMission1_1" }, Sent("tutorial.start_tutorial"));
		Assert.Equal(false, TutorialManager.Instance.SaveData["EnterMission1_1"]);
		Assert.Equal(new[] { "world_map_button" }, Tappable(hud));
		Assert.Equal("world_map_button Right EnterMission1_1_1", Highlighted());
		Assert.False(hud._npcBarRoot.activeSelf);

		hud.Message(hud.transform.FindChild("world_map_button").gameObject);
		Assert.True(ServerWorld.StepUntil(() => map.gameObject.activeSelf));
		Assert.Contains("inventory_button", Tappable(hud));
		Assert.Equal("1 Left", Highlighted());
		Assert.False(map._closeButtonObj.GetComponent<BoxCollider>().enabled);

		UIWorldMapItem chapter = map._uiQuestGrid.GetComponentInChildren<UIWorldMapItem>();
		chapter.OnClickButton(chapter.transform.FindChild("1").gameObject);
		Assert.True(map._uiQuestDetial.activeSelf);
		Assert.Equal("quest_next_button Down", Highlighted());
		Assert.False(map._uiQuestDetial.transform.FindChild("quest_close_button").GetComponent<BoxCollider>().enabled);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	/// <summary>In town with the first mission's step ahead (started in an earlier session when started is
	/// true) and the step after it, every other step done: the map opened from the HUD, the step's story
	/// chosen and its helpers' menu asked for, then the fight started as UIWorldMap.Fight tells it.</summary>
	static UITownHUD ToTheFirstMission(bool started)
	{
		Hashtable tutorial = BattleKit.TutorialsDone("EnterMission1_1", "Equip");
		if (started)
			tutorial["EnterMission1_1"] = false;
		UITownHUD hud = AtTheFirstMission(tutorial);
		UIWorldMap map = UIManager.Instance._uiNodeRoot.Find("UIWorldMap").GetComponent<UIWorldMap>();
		hud.Message(hud.transform.FindChild("world_map_button").gameObject);
		Assert.True(ServerWorld.StepUntil(() => map.gameObject.activeSelf));
		Assert.False(map._uiAiBroMenu.gameObject.activeInHierarchy);
		UIWorldMapItem chapter = map._uiQuestGrid.GetComponentInChildren<UIWorldMapItem>();
		chapter.OnClickButton(chapter.transform.FindChild("1").gameObject);
		map.Message(map._uiQuestDetial.transform.FindChild("quest_next_button").gameObject);
		// the helpers' list comes from the edge stand-in; the menu then shows and points at the solo fight
		Assert.True(ServerWorld.StepUntil(() => Highlighted() == "solo_fight_button Down"), "the helpers' menu: " + Highlighted());
		Assert.True(map._uiAiBroMenu.gameObject.activeInHierarchy);
		TutorialManager.Instance.CheckCondition(TriggerConditions.MissionStart, LevelManager.Categorys.PlayerStory, "chapter_1_1");
		EngineHost.Step(0.02f);
		Assert.Null(Highlighted());
		return hud;
	}

	[Fact]
	public void WinningTheStepsStorySendsItsCompletionAndBackInTownTheEquipStepLeadsToTheInventory()
	{
		UITownHUD hud = ToTheFirstMission(false);

		// the battle_end reply of a won chapter_1_1, as LevelManager hands it on
		TutorialManager.Instance.CheckCondition(TriggerConditions.MissionComplete, LevelManager.Categorys.PlayerStory, "chapter_1_1");
		EngineHost.Step(0.02f);
		Assert.True(ServerWorld.StepUntil(() => TutorialManager.Instance.CurrentTutorialName == "Equip"));
		Assert.Equal(new[] { "EnterMission1_1" }, Sent("tutorial.complete_tutorial"));

		// Back to town for the world map: the tutorial's town screen comes first.
		LevelManager.Instance.ClearAndGoToTownForNode(LoadingLevel.LoadType.LoadTownForWorldmap);
		Assert.True(ServerWorld.StepUntil(() => TutorialManager.Instance.SaveData.ContainsKey("Equip")));
		EngineHost.Step(0.02f);
		Assert.Equal("TownHUD", UIManager.Instance.GetCurrentOpenNodeName());
		Assert.Equal(new[] { "EnterMission1_1", "Equip" }, Sent("tutorial.start_tutorial"));
		Assert.Equal(new[] { "inventory_button" }, Tappable(hud));
		Assert.Equal("inventory_button Down Equip_1", Highlighted());
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void OnlyTheStepsOwnStoryEndsItAndAStepStartedInAnEarlierSessionIsNotStartedAgain()
	{
		ToTheFirstMission(true);

		TutorialManager.Instance.CheckCondition(TriggerConditions.MissionComplete, LevelManager.Categorys.PlayerStory, "chapter_1_2");
		TutorialManager.Instance.CheckCondition(TriggerConditions.MissionComplete, LevelManager.Categorys.DailyDungeon, "chapter_1_1");
		EngineHost.Step(0.02f);
		Assert.Equal("EnterMission1_1", TutorialManager.Instance.CurrentTutorialName);
		TutorialManager.Instance.CheckCondition(TriggerConditions.MissionComplete, LevelManager.Categorys.PlayerStory, "chapter_1_1");
		Assert.True(ServerWorld.StepUntil(() => TutorialManager.Instance.CurrentTutorialName == "Equip"));
		Assert.Empty(Sent("tutorial.start_tutorial"));
		Assert.Equal(new[] { "EnterMission1_1" }, Sent("tutorial.complete_tutorial"));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void TheFourthMissionsStepPointsAtTheStrongestHelperWhoThenFightsBesideThePlayer()
	{
		UITownHUD hud = InTown(BattleKit.TutorialsDone("EnterMission1_4", "Gacha"), WorldKit.H("chapter_1_1", 4, "chapter_1_2", 4, "chapter_1_3", 4, "chapter_1_4", 0));
		// two other players of the server, whom the edge stand-in offers as helpers
		SocialScreens.Other(TownTests.World, "Weak", "mage", 5, 10);
		string strong = (string)SocialScreens.Other(TownTests.World, "Strong", "warrior", 5, 90)["player_id"];
		UIWorldMap map = UIManager.Instance._uiNodeRoot.Find("UIWorldMap").GetComponent<UIWorldMap>();
		Assert.True(ServerWorld.StepUntil(() => Highlighted() == "world_map_button Right"), "the town: " + Highlighted());

		hud.Message(hud.transform.FindChild("world_map_button").gameObject);
		Assert.True(ServerWorld.StepUntil(() => map.gameObject.activeSelf));
		Assert.Equal("4 Left", Highlighted());
		UIWorldMapItem chapter = map._uiQuestGrid.GetComponentInChildren<UIWorldMapItem>();
		chapter.OnClickButton(chapter.transform.FindChild("4").gameObject);
		map.Message(map._uiQuestDetial.transform.FindChild("quest_next_button").gameObject);
		Assert.True(ServerWorld.StepUntil(() => (Highlighted() ?? string.Empty).EndsWith(" Left EnterMission1_5_1")), "the helpers' menu: " + Highlighted());
		UIAiBroItem card = map._uiAiBroMenu.transform.FindChild(Highlighted().Split(' ')[0]).GetComponent<UIAiBroItem>();
		Assert.Equal("Strong", card._playerNameLabel.text);

		// the card tapped a frame after the menu opened, then the fight with the helper
		EngineHost.Step(0.02f);
		card.GetComponent<UIToggle>().value = true;
		Assert.Equal("fight_button Down", Highlighted());
		map._uiAiBroMenu.OnFight();
		// the helper (a warrior) comes into the level beside the player
		Assert.True(ServerWorld.StepUntil(() => Object.FindObjectsOfType<ActionController>().Any(a => a.gameObject.activeInHierarchy && a.name.Contains("warrior_ai_follower"))),
			"the helper: " + LevelManager.Instance.LevelState);
		Assert.Equal(strong, (string)Assert.Single(TownTests.Received("mission.battle_start"))["aibro_id"]);
		// the level's wave before its exit (QuestData m_1_4): two goblins to fight
		Assert.True(ServerWorld.StepUntil(() => Object.FindObjectsOfType<ActionController>().Count(a => a.IsAlive && a.gameObject.activeInHierarchy && a.name.Contains("goblin")) == 2), "the wave");
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void AfterTheGachaStepTheTownAsksForANicknameAndTheServerRecordsThatStepAsDone()
	{
		// the chain done, the nickname's step ahead
		UITownHUD hud = TownTests.EnterTown(BattleKit.TutorialsDone("NickName"));
		TownTests.Arrive();
		Assert.True(hud.changeNickname.gameObject.activeSelf);

		// done as soon as it has started (kept as done once the server has it): the dialog stays until a name is given
		Assert.True(ServerWorld.StepUntil(() => TutorialManager.Instance.SaveData["NickName"] as bool? == true));
		Assert.Equal(new[] { "NickName" }, Sent("tutorial.start_tutorial"));
		Assert.Equal(new[] { "NickName" }, Sent("tutorial.complete_tutorial"));
		Assert.True(hud.changeNickname.gameObject.activeSelf);

		hud.changeNickname.Close();
		UIManager.Instance.OpenTownhudUINode("UIWorldMap");
		EngineHost.Step(0.02f);
		Assert.False(hud.changeNickname.gameObject.activeSelf);
		Assert.Single(Sent("tutorial.start_tutorial"));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void TheEquipStepPointsAtTheGearWonInTheFirstMissionBehindTheStartingOutfitAndEquippingItEndsTheStep()
	{
		UITownHUD hud = TownTests.EnterTown(BattleKit.TutorialsDone("Equip"));
		TownTests.Arrive();
		Assert.Equal("inventory_button Down Equip_1", Highlighted());
		// the program's new role, its outfit worn, and the gloves the tutorial's win of mission 1_1 gives (QuestData's TutorialLoot)
		TownTests.World.Change(role =>
		{
			role["inventory"] = TownTests.World.StartingBag.DeepClone();
			role["inventory"]["item"]["110"] = System.Text.Json.Nodes.JsonNode.Parse("{\"id\":\"gloves_leather\",\"num\":1,\"Part\":\"gloves\",\"new\":1}");
		});

		// the tenth item of the bag, behind the nine worn parts, is the only one to tap, then only Equip
		hud.Message(hud.transform.FindChild("inventory_button").gameObject);
		UIInventory inventory = TutorialManager.Instance.GetUIInventory();
		Assert.True(ServerWorld.StepUntil(() => inventory.gameObject.activeSelf));
		Transform cell = inventory.transform.FindChild("Package/ItemsPanel/ScrollView/Wrap/2/Cell1");
		Assert.Equal("Cell1 Down", Highlighted());
		Assert.Equal("gloves_leather", cell.GetComponent<UIInventoryItem>().curItemData.itemID);
		Assert.Equal(1, inventory.GetComponentsInChildren<UIInventoryItem>().Count(i => i.collider.enabled));
		cell.gameObject.SendMessage("OnClick");
		Assert.Equal("Equip Down Equip_2", Highlighted());
		inventory.Message(inventory.transform.FindChild("BottomButtons/Equip").gameObject);

		Assert.True(ServerWorld.StepUntil(() => TutorialManager.Instance.IsCompleteTutorial("Equip")));
		Assert.Equal(new[] { "Equip" }, Sent("tutorial.complete_tutorial"));
		Assert.Equal(110L, (long)TownTests.World.Role()["inventory"]["equipment"]["gloves"]);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}
}

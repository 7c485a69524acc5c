using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The tutorials: their steps' progress kept by the edge stand-in (stubs/Server) in the role's tutorial
// record, which tutorial.start_tutorial and tutorial.complete_tutorial write, and what each step lets
// the player tap in town and on the world map.
public class TutorialTests : System.IDisposable
{
	public void Dispose()
	{
		TownTests.Leave();
	}

	static TutorialData Step(string name, TutorialTypes type, string next, bool needTownUI = true, bool enabled = true, string storyId = "")
	{
		TutorialData td = Step(name, type, next, needTownUI, enabled);
		td._storyId = storyId;
		return td;
	}

	static TutorialData Step(string name, TutorialTypes type, string next, bool needTownUI, bool enabled)
	{
		TutorialData td = new TutorialData();
		td._name = name;
		td._type = type;
		td._nextTutorialName = next;
		td._needCheckTownUI = needTownUI;
		td._isEnable = enabled;
		return td;
	}

	/// <summary>A trigger tutorial listed first, then the chain Welcome -> Tour -> Farewell (Tour switched off).</summary>
	static void Chain()
	{
		WorldKit.Tutorials(
			Step("Move", TutorialTypes.TriggerType, string.Empty, false),
			Step("Welcome", TutorialTypes.NormalType, "Tour"),
			Step("Tour", TutorialTypes.NormalType, "Farewell", true, false),
			Step("Farewell", TutorialTypes.NormalType, string.Empty));
	}

	/// <summary>A warrior of level 3 signed in with the chain's tutorials finished as given.</summary>
	static void SignIn(Hashtable tutorial)
	{
		TownTests.SignIn(3, new Hashtable(), tutorial, Chain);
	}

	/// <summary>The tutorials named in the requests of a route that reached the edge stand-in.</summary>
	static string[] Sent(string messageType)
	{
		return TownTests.Received(messageType).Select(r => (string)r["tutorial"]).ToArray();
	}

	[Fact]
	public void OpeningTownStartsTheCurrentTutorialOnTheServerOnce()
	{
		SignIn(null);
		TutorialManager tutorials = TutorialManager.Instance;
		Assert.Equal("Welcome", tutorials.CurrentTutorialName);

		tutorials.CheckCondition(TriggerConditions.OnOpenTownUI);
		Assert.True(tutorials.IsTutorialActive("Welcome"));
		Assert.True(ServerWorld.StepUntil(() => tutorials.SaveData.ContainsKey("Welcome")));
		Assert.False(tutorials.IsCompleteTutorial("Welcome"));

		tutorials.CheckCondition(TriggerConditions.OnOpenTownUI);
		EngineHost.Step(0.02f);
		Assert.Equal(new[] { "Welcome" }, Sent("tutorial.start_tutorial"));
		Assert.Equal("Welcome", tutorials.CurrentTutorialName);
	}

	[Fact]
	public void SavedProgressMovesTheChainPastDoneAndSwitchedOffSteps()
	{
		// Tour was started but is switched off in the data: it counts as done.
		SignIn(WorldKit.H("Welcome", true, "Tour", false));
		TutorialManager tutorials = TutorialManager.Instance;
		Assert.Equal("Farewell", tutorials.CurrentTutorialName);
		Assert.False(tutorials.IsCompleteAllNormalTutorial());
		Assert.True(tutorials.CanStart("Farewell"));
		Assert.False(tutorials.CanStart("Welcome"));
		Assert.True(tutorials.CanStart("Move"));

		// The cheat panel finishes the last step on the server; the role's info brings it back.
		TownTests.World.Send(CGSGenerator.TestCompleteTutorial("Farewell"));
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

	[Fact]
	public void AfterTheTutorialMissionTheTownAndThenTheMapLetOnlyTheWayToTheNextStoryBeTappedAndPointAtIt()
	{
		UITownHUD hud = TownTests.EnterTown(WorldKit.H("StoryTutorial", true), LoadingLevel.LoadType.LoadTown, null,
			new[] {
				Step("StoryTutorial", TutorialTypes.NormalType, "EnterMission1_1", false),
				Step("EnterMission1_1", TutorialTypes.NormalType, "Equip", true, true, "chapter_1_1"),
				Step("Equip", TutorialTypes.NormalType, string.Empty) },
			() => Timer.TrySyncServerTime(WorldKit.H("server_time", (double)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds())), WorldKit.H("chapter_1_1", 0));
		TownTests.Arrive();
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

	[Fact]
	public void WinningTheStepsStorySendsItsCompletionAndBackInTownTheEquipStepLeadsToTheInventory()
	{
		UITownHUD hud = TownTests.EnterTown(WorldKit.H("StoryTutorial", true),
			Step("StoryTutorial", TutorialTypes.NormalType, "EnterMission1_3", false),
			Step("EnterMission1_3", TutorialTypes.NormalType, "Equip", true, true, "story_1_1"),
			Step("Equip", TutorialTypes.NormalType, string.Empty));
		TownTests.Arrive();
		Assert.True(ServerWorld.StepUntil(() => TutorialManager.Instance.SaveData.ContainsKey("EnterMission1_3")));
		// This step only points at the map: every button stays usable.
		Assert.Equal("world_map_button Right", Highlighted());
		Assert.Contains("inventory_button", Tappable(hud));

		// the battle_end reply of a won story_1_1, as LevelManager hands it on
		TutorialManager.Instance.CheckCondition(TriggerConditions.MissionComplete, LevelManager.Categorys.PlayerStory, "story_1_1");
		EngineHost.Step(0.02f);
		Assert.Null(Highlighted());
		Assert.True(ServerWorld.StepUntil(() => TutorialManager.Instance.CurrentTutorialName == "Equip"));
		Assert.Equal(new[] { "EnterMission1_3" }, Sent("tutorial.complete_tutorial"));

		// Back to town for the world map: the tutorial's town screen comes first.
		LevelManager.Instance.ClearAndGoToTownForNode(LoadingLevel.LoadType.LoadTownForWorldmap);
		Assert.True(ServerWorld.StepUntil(() => TutorialManager.Instance.SaveData.ContainsKey("Equip")));
		EngineHost.Step(0.02f);
		Assert.Equal("TownHUD", UIManager.Instance.GetCurrentOpenNodeName());
		Assert.Equal(new[] { "EnterMission1_3", "Equip" }, Sent("tutorial.start_tutorial"));
		Assert.Equal(new[] { "inventory_button" }, Tappable(hud));
		Assert.Equal("inventory_button Down Equip_1", Highlighted());
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void OnlyTheStepsOwnStoryEndsItAndAStepStartedInAnEarlierSessionIsNotStartedAgain()
	{
		TownTests.EnterTown(WorldKit.H("StoryTutorial", true, "EnterMission1_3", false),
			Step("StoryTutorial", TutorialTypes.NormalType, "EnterMission1_3", false),
			Step("EnterMission1_3", TutorialTypes.NormalType, "Equip", true, true, "story_1_1"),
			Step("Equip", TutorialTypes.NormalType, string.Empty));
		TownTests.Arrive();

		TutorialManager.Instance.CheckCondition(TriggerConditions.MissionComplete, LevelManager.Categorys.PlayerStory, "story_1_2");
		TutorialManager.Instance.CheckCondition(TriggerConditions.MissionComplete, LevelManager.Categorys.DailyDungeon, "story_1_1");
		TutorialManager.Instance.CheckCondition(TriggerConditions.MissionComplete, LevelManager.Categorys.PlayerStory, "story_1_1");
		Assert.True(ServerWorld.StepUntil(() => TutorialManager.Instance.CurrentTutorialName == "Equip"));
		Assert.Empty(Sent("tutorial.start_tutorial"));
		Assert.Equal(new[] { "EnterMission1_3" }, Sent("tutorial.complete_tutorial"));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void AfterTheGachaStepTheTownAsksForANicknameAndTheServerRecordsThatStepAsDone()
	{
		UITownHUD hud = TownTests.EnterTown(WorldKit.H("Gacha", true), Step("Gacha", TutorialTypes.NormalType, string.Empty));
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
		UITownHUD hud = TownTests.EnterTown(WorldKit.H("EnterMission1_1", true),
			Step("EnterMission1_1", TutorialTypes.NormalType, "Equip", true, true, "chapter_1_1"),
			Step("Equip", TutorialTypes.NormalType, string.Empty));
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

using System.Collections;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	static TutorialData Step(string name, TutorialTypes type, string next, bool needTownUI = true, bool enabled = true)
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

	[Fact]
	public void OpeningTownStartsTheCurrentTutorialOnTheServerOnce()
	{
		Chain();
		WorldMapTests.SignIn(3, new Hashtable());
		WorldKit.UIRoot(WorldKit.CurrencyBar());
		TutorialManager tutorials = TutorialManager.Instance;
		Assert.Equal("Welcome", tutorials.CurrentTutorialName);

		tutorials.CheckCondition(TriggerConditions.OnOpenTownUI);
		BnMessage start = WorldKit.Request("tutorial.start_tutorial");
		Assert.True(tutorials.IsTutorialActive("Welcome"));
		WorldKit.Reply(start, 0, new Hashtable());
		Assert.False(tutorials.IsCompleteTutorial("Welcome"));

		tutorials.CheckCondition(TriggerConditions.OnOpenTownUI);
		Assert.Equal(0, WorldKit.Queued("tutorial.start_tutorial"));
		Assert.Equal("Welcome", tutorials.CurrentTutorialName);
	}

	[Fact]
	public void SavedProgressMovesTheChainPastDoneAndSwitchedOffSteps()
	{
		Chain();
		// Tour was started but is switched off in the data: it counts as done.
		WorldMapTests.SignIn(3, new Hashtable(), WorldKit.H("Welcome", true, "Tour", false));
		TutorialManager tutorials = TutorialManager.Instance;
		Assert.Equal("Farewell", tutorials.CurrentTutorialName);
		Assert.False(tutorials.IsCompleteAllNormalTutorial());
		Assert.True(tutorials.CanStart("Farewell"));
		Assert.False(tutorials.CanStart("Welcome"));
		Assert.True(tutorials.CanStart("Move"));

		WorldMapTests.SignIn(3, new Hashtable(), WorldKit.H("Welcome", true, "Tour", true, "Farewell", true));
		Assert.True(TutorialManager.Instance.IsCompleteAllNormalTutorial());
		Assert.Equal(string.Empty, TutorialManager.Instance.CurrentTutorialName);
	}

	[Fact]
	public void AStartTheServerRefusesLeavesTheTutorialUnsavedAndShowsTheError()
	{
		Chain();
		WorldMapTests.SignIn(3, new Hashtable());
		WorldKit.UIRoot(WorldKit.CurrencyBar());
		TutorialManager.Instance.CheckCondition(TriggerConditions.OnOpenTownUI);

		WorldKit.Reply(WorldKit.Request("tutorial.start_tutorial"), 1203, null);

		Assert.Single(WorldKit.Boxes());
		Assert.False(TutorialManager.Instance.SaveData.ContainsKey("Welcome"));
	}
}

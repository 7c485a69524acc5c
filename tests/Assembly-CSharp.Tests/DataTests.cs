/*
 * Each test writes its own modification.json into a fresh temporary cache folder, adds a new data
 * manager to a "GlobalManager" object and asks it for one data object, then compares that object's
 * fields with the shipped tables read through GameTables. The engine host is reset both before and
 * after each test, so no manager or cached object carries over between tests; Dispose also deletes
 * the folder.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// EWDataManager: tables (DataObjects) read from Resources under their path, one cached object per
// key (a combined key "a;b;c" joins the parts into one object), with the data modification kept in
// the download cache (modification.json) laid over them; here the program's item tables under the
// key its screens use.
public class DataTests : IDisposable
{
	/// <summary>
	/// The item tables for gear, materials and crystals, joined by ";", are read into the one list
	/// object the items below are looked up in.
	/// </summary>
	const string Items = "JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData";

	/// <summary>
	/// A GUID in the folder name keeps each test instance's cache folder apart from every other.
	/// </summary>
	readonly string _folder = Path.Combine(Path.GetTempPath(), "boot-data-" + Guid.NewGuid().ToString("N"));

	public DataTests()
	{
		EngineHost.Reset();
		// The manager looks for modification.json under the temporary cache path, so this must
		// point at the test's folder before any manager is made.
		Application.temporaryCachePath = _folder;
		Directory.CreateDirectory(_folder);
	}

	public void Dispose()
	{
		EngineHost.Reset();
		if (Directory.Exists(_folder))
			Directory.Delete(_folder, true);
	}

	[Fact]
	public void ACombinedKeyJoinsItsTablesAndTheModificationIsLaidOver()
	{
		// Shipped rarity plus 5 (a shipped 3 gives 8) can only be read back if the override was
		// applied.
		int modified = GameTables.Number("GearData", "sword_iron", "RareLevel") + 5;
		// The override is keyed "ItemData", not "GearData", yet it reaches the sword row read from
		// GearData.
		File.WriteAllText(Path.Combine(_folder, "modification.json"), "{\"ItemData\":{\"sword_iron\":{\"RareLevel\":" + modified + "}}}");

		ItemDisplayDataList items = new GameObject("GlobalManager").AddComponent<EWDataManager>().GetDataFromCache<ItemDisplayDataList>(Items);

		Assert.Equal(GameTables.Number("GearData", "sword_bronze", "RareLevel"), items.GetItemDisplayData("sword_bronze").itemRareLevel);
		Assert.Equal(modified, items.GetItemDisplayData("sword_iron").itemRareLevel);
		Assert.Equal(GameTables.Number("MaterialData", "ore", "RareLevel"), items.GetItemDisplayData("ore").itemRareLevel);
		Assert.Equal(GameTables.Number("CrystalData", "c_red_2", "RareLevel"), items.GetItemDisplayData("c_red_2").itemRareLevel);
		// The same key gives the cached object.
		Assert.Same(items, EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>(Items));
	}

	[Fact]
	public void AnEmptyModificationLeavesTheShippedRewards()
	{
		// An empty file must count as no modification: the row count stays the shipped table's.
		File.WriteAllText(Path.Combine(_folder, "modification.json"), "");

		PVPLeadboardRewardDataObject rewards = new GameObject("GlobalManager").AddComponent<EWDataManager>().GetDataFromCache<PVPLeadboardRewardDataObject>(EWDataManagerConfig.CACHE_KEY_PVPLeadboardRewardData);

		Assert.Equal(GameTables.Shipped("PVPLeadboardRewardData").Count, rewards._dataList.Count);
	}

	[Fact]
	public void AModifiedSettingWithTextKeepsItsTextAndTheOtherSettings()
	{
		File.WriteAllText(Path.Combine(_folder, "modification.json"), "{\"PlayerBasicData\":{\"news_page\":{\"Value\":\"news/today\"}}}");

		PlayerBasicDataList settings = new GameObject("GlobalManager").AddComponent<EWDataManager>().GetDataFromCache<PlayerBasicDataList>("JsonData/PlayerBasicData");

		Assert.Equal("news/today", settings.GetPlayerBasicData("news_page").configStrVal);
		Assert.Equal(GameTables.Number("PlayerBasicData", "pvp_unlock_level", "Value"), (int)settings.GetPlayerBasicData("pvp_unlock_level").configVal);
	}

	[Fact]
	public void AModifiedTopSkillLevelKeepsItsNewLevelCostAndCoolDown()
	{
		// One above the shipped level, so the assertion proves the new level replaced the old one.
		int level = GameTables.Number("SkillLevelData", "warrior_whirl_level3", "Level") + 1;
		File.WriteAllText(Path.Combine(_folder, "modification.json"), "{\"SkillLevelData\":{\"warrior_whirl_level3\":{\"SkillLevelId\":\"warrior_whirl_level3\",\"SkillId\":\"warrior_whirl\",\"Level\":" + level + ",\"CostSc\":900,\"CooldownTime\":5.5}}}");

		SkillLevelDataList levels = new GameObject("GlobalManager").AddComponent<EWDataManager>().GetDataFromCache<SkillLevelDataList>(EWDataManagerConfig.CACHE_KEY_SkillLevelData);

		SkillLevelData top = levels.GetConfig("warrior_whirl_level3");
		Assert.Equal("warrior_whirl", top._skillId);
		Assert.Equal(level, top._level);
		Assert.Equal(900, top._costSc);
		Assert.Equal(5.5f, top._CD);
		// The level-2 row, absent from the modification, keeps its shipped cost.
		Assert.Equal(GameTables.Number("SkillLevelData", "warrior_whirl_level2", "CostSc"), levels.GetConfig("warrior_whirl_level2")._costSc);
	}
}

using System;
using System.IO;
using UnityEngine;
using Xunit;

// EWDataManager: tables (DataObjects) read from Resources under their path, one cached object per
// key (a combined key "a;b;c" joins the parts into one object), with the data modification kept in
// the download cache (modification.json) laid over them.
public class DataTests : IDisposable
{
	readonly string _folder = Path.Combine(Path.GetTempPath(), "boot-data-" + Guid.NewGuid().ToString("N"));
	readonly string _oldResources = Resources.RootPath;
	// Paths of this test only: Resources keeps what it loaded by path.
	readonly string _tables = "DataTest" + Guid.NewGuid().ToString("N");

	public DataTests()
	{
		EngineHost.Reset();
		Application.temporaryCachePath = Path.Combine(_folder, "cache");
		Resources.RootPath = Path.Combine(_folder, "Resources");
		Directory.CreateDirectory(Path.Combine(Resources.RootPath, _tables));
	}

	public void Dispose()
	{
		Resources.RootPath = _oldResources;
		EngineHost.Reset();
		if (Directory.Exists(_folder))
			Directory.Delete(_folder, true);
	}

	void Table(string name, string json)
	{
		File.WriteAllText(Path.Combine(Resources.RootPath, _tables, name + ".json"), json);
	}

	static EWDataManager Manager()
	{
		return new GameObject("GlobalManager").AddComponent<EWDataManager>();
	}

	[Fact]
	public void ACombinedKeyJoinsItsTablesAndTheModificationIsLaidOver()
	{
		Table("Gear", "{\"g1\":{\"RareLevel\":1},\"g2\":{\"RareLevel\":2}}");
		Table("Material", "{\"m1\":{\"RareLevel\":3}}");
		File.WriteAllText(Path.Combine(Application.temporaryCachePath, "modification.json"), "{\"ItemData\":{\"g2\":{\"RareLevel\":9}}}");
		string key = _tables + "/Gear;" + _tables + "/Material";

		ItemDisplayDataList items = Manager().GetDataFromCache<ItemDisplayDataList>(key);

		Assert.Equal(1, items.GetItemDisplayData("g1").itemRareLevel);
		Assert.Equal(9, items.GetItemDisplayData("g2").itemRareLevel);
		Assert.Equal(3, items.GetItemDisplayData("m1").itemRareLevel);
		// The same key gives the cached object, not a new read.
		Table("Material", "{\"m2\":{\"RareLevel\":4}}");
		Assert.Same(items, EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>(key));
		Assert.Null(items.GetItemDisplayData("m2"));
	}
}

using System.IO;
using System.Text.Json.Nodes;

/// <summary>
/// The game's data tables in a test: both sides read the program's own (src/Resources/JsonData), which a
/// test reads through Shipped and Number.
/// </summary>
internal static class GameTables
{
	/// <summary>The program's own table (src/Resources/JsonData/&lt;name&gt;), for a test to read a row of.</summary>
	public static JsonObject Shipped(string name)
	{
		return (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(UnityEngine.Resources.RootPath, "JsonData", name + ".json")));
	}

	/// <summary>A whole number of a row of the program's own table (JsonData/&lt;name&gt;: row, then field).</summary>
	public static int Number(string name, string row, string field)
	{
		return (int)Shipped(name)[row][field];
	}
}

using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text.Json.Nodes;
using StandInServer;

/// <summary>
/// The game's data tables in a test: both sides read the program's own (src/Resources/JsonData), which a
/// test reads through Shipped; a test that reaches a state no shipped row shows (the training cap)
/// gives both sides a changed copy through Set: the client reads it by path
/// (Resources, EWDataManager), the edge stand-in through its TableText (on its own threads, so from a
/// copy of its own).
/// </summary>
internal static class GameTables
{
	static readonly ConcurrentDictionary<string, string> s_tables = new ConcurrentDictionary<string, string>();

	public static void Set(string path, string json)
	{
		s_tables[path] = json;
		WorldKit.Table(path, json);
	}

	/// <summary>The stand-ins read the tables set so far and later.</summary>
	public static void Serve(StandIns servers)
	{
		Func<string, string> files = servers.Game.TableText;
		servers.Game.TableText = path =>
		{
			string json;
			return s_tables.TryGetValue(path, out json) ? json : files(path);
		};
	}

	/// <summary>The program's own table (src/Resources/JsonData/&lt;name&gt;), for a test to read a row or change one value of.</summary>
	public static JsonObject Shipped(string name)
	{
		return (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(UnityEngine.Resources.RootPath, "JsonData", name + ".json")));
	}

	/// <summary>A whole number of a row of the program's own table (JsonData/&lt;name&gt;: row, then field).</summary>
	public static int Number(string name, string row, string field)
	{
		return (int)Shipped(name)[row][field];
	}

	/// <summary>After a test: the program's own tables again.</summary>
	public static void Clear()
	{
		s_tables.Clear();
	}
}

// Stand-in's reading of the game's data tables (the game server reads the same tables as the client):
// the JSON files JsonData/<name>.json that the client loads from its Resources folder, read here for
// the prices, costs, drops and limits of the routes. The folder is the Resources folder beside the build
// output (the host's and the tests' builds copy src/Resources there; stubs/Server links src/Resources
// into its own output), or another one that the host sets (a test that writes its tables elsewhere).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandInServer
{
	public class Tables
	{
		/// <summary>The folder holding JsonData/ (the client's Resources folder).</summary>
		public string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

		class Loaded
		{
			public DateTime Stamp;
			public JsonObject Table;
		}

		readonly Dictionary<string, Loaded> _loaded = new Dictionary<string, Loaded>();

		/// <summary>JsonData/&lt;name&gt;.json as an object (empty where the file is missing); read again when the file changes.</summary>
		public JsonObject Get(string name)
		{
			string file = Path.Combine(Root, "JsonData", name + ".json");
			if (!File.Exists(file))
				return new JsonObject();
			DateTime stamp = File.GetLastWriteTimeUtc(file);
			Loaded loaded;
			if (!_loaded.TryGetValue(file, out loaded) || loaded.Stamp != stamp)
			{
				loaded = new Loaded { Stamp = stamp, Table = JsonNode.Parse(File.ReadAllText(file)) as JsonObject ?? new JsonObject() };
				_loaded[file] = loaded;
			}
			return loaded.Table;
		}

		/// <summary>One row of a table by its key, or null.</summary>
		public JsonObject Row(string name, string key)
		{
			return key == null ? null : Get(name)[key] as JsonObject;
		}

		/// <summary>An item's row: the client joins GearData, MaterialData and CrystalData into one item list.</summary>
		public JsonObject Item(string itemId)
		{
			foreach (string table in new[] { "GearData", "MaterialData", "CrystalData" })
			{
				JsonObject row = Row(table, itemId);
				if (row != null)
					return row;
			}
			return null;
		}

		/// <summary>A row's field, its name matched in any case as the client's parsers do; null where missing.</summary>
		public static JsonNode Field(JsonObject row, string name)
		{
			if (row == null)
				return null;
			foreach (KeyValuePair<string, JsonNode> field in row)
				if (string.Equals(field.Key, name, StringComparison.OrdinalIgnoreCase))
					return field.Value;
			return null;
		}

		/// <summary>A numeric field (numbers and numeric text both), 0 where missing.</summary>
		public static double Number(JsonObject row, string name)
		{
			JsonNode node = Field(row, name);
			if (node == null)
				return 0;
			return node.GetValueKind() == JsonValueKind.String ? double.Parse((string)node, System.Globalization.CultureInfo.InvariantCulture) : node.GetValue<double>();
		}

		/// <summary>A text field, null where missing.</summary>
		public static string Text(JsonObject row, string name)
		{
			JsonNode node = Field(row, name);
			return node == null ? null : node.GetValueKind() == JsonValueKind.String ? (string)node : node.ToJsonString();
		}

		/// <summary>PlayerBasicData's value of a setting ("level_limit", "energy_limit" ...), or fallback where missing.</summary>
		public double Setting(string key, double fallback)
		{
			JsonObject row = Row("PlayerBasicData", key);
			return row == null ? fallback : Number(row, "Value");
		}
	}
}

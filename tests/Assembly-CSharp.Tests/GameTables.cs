using System.Collections.Concurrent;
using StandInServer;

/// <summary>
/// The game's data tables of a test, as both sides read them: the client by path from Resources
/// (EWDataManager), the edge stand-in through its TableText (on its own threads, so from a copy of its own).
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
		servers.Game.TableText = path =>
		{
			string json;
			return s_tables.TryGetValue(path, out json) ? json : null;
		};
	}

	/// <summary>The energies' table (RoleInfo reads it with each role's energy): a refill of one every five minutes.</summary>
	public static void Energies()
	{
		string energy = "{\"EnergyIcon\":\"\",\"EnergyNameIDS\":\"\",\"RecoverAmount\":1,\"RecoverInterval\":5}";
		Set("JsonData/EnergyData", "{\"stamina\":" + energy + ",\"bp\":" + energy + ",\"ap\":" + energy + "}");
	}
}

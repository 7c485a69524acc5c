// Stand-in for the game's edge server: the routes test.* (the cheats of EWCheat and LogicCheatManager).
using System.Text.Json.Nodes;

namespace StandInServer
{
	public partial class EdgeGame
	{
		partial void AddTestRoutes()
		{
		}
	}
}

// Stand-in for the game's edge server: the routes mission.*, dungeon.*, pvp.*, raidboss.*.
using System.Text.Json.Nodes;

namespace StandInServer
{
	public partial class EdgeGame
	{
		partial void AddBattleRoutes()
		{
		}
	}
}

// Stand-in for the game's edge server: the routes account.*, town.*, tutorial.*, login.* (the login rewards).
using System.Text.Json.Nodes;

namespace StandInServer
{
	public partial class EdgeGame
	{
		partial void AddAccountRoutes()
		{
		}
	}
}

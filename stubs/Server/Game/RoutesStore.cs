// Stand-in for the game's edge server: the routes store.*, gacha.*, equipment.*, training.*, skill.*, constellation.*, iap.*.
using System.Text.Json.Nodes;

namespace StandInServer
{
	public partial class EdgeGame
	{
		partial void AddStoreRoutes()
		{
		}
	}
}

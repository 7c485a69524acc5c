// Stand-in for the game's edge server: the routes mail.*, friend.*, guild.*, leaderboard.*.
using System.Text.Json.Nodes;

namespace StandInServer
{
	public partial class EdgeGame
	{
		partial void AddSocialRoutes()
		{
		}
	}
}

// Stand-in for the A* Pathfinding Project's Pathfinding.Util.ListPool: the game only imports the
// namespace.
namespace Pathfinding.Util
{
	public static class ListPool<T>
	{
	}
}

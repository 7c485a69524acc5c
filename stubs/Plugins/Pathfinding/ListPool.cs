// Stand-in for the A* Pathfinding Project's Pathfinding.Util.ListPool (small working replacement):
// reuses lists. The game only imports the namespace.
using System.Collections.Generic;

namespace Pathfinding.Util
{
	public static class ListPool<T>
	{
		static readonly Stack<List<T>> mPool = new Stack<List<T>>();

		/// <summary>
		/// An empty list, reused when one was released.
		/// </summary>
		public static List<T> Claim()
		{
			lock (mPool)
			{
				return mPool.Count > 0 ? mPool.Pop() : new List<T>();
			}
		}

		public static void Release(List<T> list)
		{
			if (list == null) return;
			list.Clear();
			lock (mPool)
			{
				mPool.Push(list);
			}
		}
	}
}

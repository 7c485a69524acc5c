// Part of the stand-in for the Unity engine: list lookups by reference. Unity's Object equality makes all
// destroyed objects equal to each other, so the engine's own lists must not use it.
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class RefList
	{
		internal static int IndexOf<T>(List<T> list, T item) where T : class
		{
			for (int i = 0; i < list.Count; i++)
				if (ReferenceEquals(list[i], item))
					return i;
			return -1;
		}

		internal static bool Contains<T>(List<T> list, T item) where T : class
		{
			return IndexOf(list, item) >= 0;
		}

		internal static bool Remove<T>(List<T> list, T item) where T : class
		{
			int i = IndexOf(list, item);
			if (i < 0)
				return false;
			list.RemoveAt(i);
			return true;
		}
	}
}

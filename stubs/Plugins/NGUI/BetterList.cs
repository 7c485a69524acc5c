// Stand-in for NGUI's BetterList (small working replacement): a growable list with a public size.
using System.Collections;
using System.Collections.Generic;

public class BetterList<T> : IEnumerable<T>
{
	readonly List<T> mList = new List<T>();

	/// <summary>
	/// Number of items.
	/// </summary>
	public int size { get { return mList.Count; } }

	public T this[int i]
	{
		get { return mList[i]; }
		set { mList[i] = value; }
	}

	public void Add(T item) { mList.Add(item); }
	public void Clear() { mList.Clear(); }
	public int IndexOf(T item) { return mList.IndexOf(item); }

	public IEnumerator<T> GetEnumerator() { return mList.GetEnumerator(); }
	IEnumerator IEnumerable.GetEnumerator() { return mList.GetEnumerator(); }
}

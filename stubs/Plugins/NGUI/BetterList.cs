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
	public bool Contains(T item) { return mList.Contains(item); }
	public int IndexOf(T item) { return mList.IndexOf(item); }
	public bool Remove(T item) { return mList.Remove(item); }
	public void RemoveAt(int index) { mList.RemoveAt(index); }
	public T[] ToArray() { return mList.ToArray(); }
	public void Sort(System.Comparison<T> comparer) { mList.Sort(comparer); }

	public IEnumerator<T> GetEnumerator() { return mList.GetEnumerator(); }
	IEnumerator IEnumerable.GetEnumerator() { return mList.GetEnumerator(); }
}

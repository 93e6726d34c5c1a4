using System.Collections.Generic;

/// <summary>
/// Reuses lists: GetList hands out an empty list, RecycleList takes it back.
/// </summary>
public static class GenericListPool<T>
{
	static readonly Stack<List<T>> pool = new Stack<List<T>>();

	public static List<T> GetList()
	{
		return pool.Count > 0 ? pool.Pop() : new List<T>();
	}

	public static void RecycleList(List<T> list)
	{
		if (list == null)
		{
			return;
		}
		list.Clear();
		if (!pool.Contains(list))
		{
			pool.Push(list);
		}
	}
}

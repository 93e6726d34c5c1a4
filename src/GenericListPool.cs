using System.Collections.Generic;

/// <summary>
/// Reuses lists of T, so the match searches that run every swap do not allocate a new list each time.
/// GetList hands out an empty list; RecycleList empties it and keeps it for the next GetList.
/// </summary>
public static class GenericListPool<T>
{
    private static readonly Stack<List<T>> pool = new Stack<List<T>>();

    public static List<T> GetList()
    {
        if (pool.Count > 0)
        {
            return pool.Pop();
        }
        return new List<T>();
    }

    /// <summary>
    /// A list handed back twice is kept once, so two later GetList calls never share it.
    /// </summary>
    public static void RecycleList(List<T> list)
    {
        if (list == null || pool.Contains(list))
        {
            return;
        }
        list.Clear();
        pool.Push(list);
    }
}

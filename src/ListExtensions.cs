using System;
using System.Collections.Generic;

/// <summary>
/// List helpers: a deep copy of lists of cloneable items, and an in-place shuffle.
/// </summary>
public static class ListExtensions
{
    /// <summary>
    /// A new list holding a Clone of every item, so changing the copies leaves the original items alone.
    /// </summary>
    public static IList<T> CloneList<T>(this IList<T> listToClone) where T : ICloneable
    {
        List<T> clone = new List<T>(listToClone.Count);
        for (int i = 0; i < listToClone.Count; i++)
        {
            clone.Add(listToClone[i] == null ? default(T) : (T)listToClone[i].Clone());
        }
        return clone;
    }

    /// <summary>
    /// Fisher-Yates shuffle in place with UnityEngine.Random, so a seeded Random gives the same order.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T value = list[i];
            list[i] = list[j];
            list[j] = value;
        }
    }

    /// <summary>
    /// A new array holding the items of this one and then the item.
    /// </summary>
    public static T[] AddItemToArray<T>(this T[] array, T item)
    {
        T[] result = new T[array == null ? 1 : array.Length + 1];
        if (array != null)
        {
            Array.Copy(array, result, array.Length);
        }
        result[result.Length - 1] = item;
        return result;
    }
}

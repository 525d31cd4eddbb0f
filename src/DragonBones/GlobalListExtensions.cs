/*
 * Sets a list's length: cut from the end, or grown with the fill value (default when not given).
 */
using System.Collections.Generic;

public static class GlobalListExtensions
{
    public static void ResizeList<T>(this List<T> list, int size, T fill = default(T))
    {
        if (size < list.Count)
        {
            list.RemoveRange(size, list.Count - size);
        }
        while (list.Count < size)
        {
            list.Add(fill);
        }
    }
}

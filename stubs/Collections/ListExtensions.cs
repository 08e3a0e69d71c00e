// Replacement for the maker's library MelriNo.Collections: list helpers.
using System.Collections.Generic;

namespace MelriNo.Collections
{
    /// <summary>Helpers for lists.</summary>
    public static class ListExtensions
    {
        /// <summary>Removes every list entry equal to one of the items; returns how many were removed.</summary>
        public static int RemoveItems<T>(this IList<T> list, IEnumerable<T> items)
        {
            HashSet<T> remove = new HashSet<T>(items);
            int removed = 0;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (remove.Contains(list[i]))
                {
                    list.RemoveAt(i);
                    removed++;
                }
            }
            return removed;
        }
    }
}

using System.Collections;
using System.Collections.Generic;

namespace ZALVITIX.Core
{
    public static class EnumerationExtensions
    {
        /// <summary>
        /// The items that are a T, in order; items of other types and nulls are left out.
        /// </summary>
        public static List<T> ConvertAllFilterNull<T>(this IEnumerable source)
        {
            var result = new List<T>();
            foreach (var item in source)
            {
                if (item is T)
                    result.Add((T)item);
            }
            return result;
        }

        public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
        {
            foreach (var item in items)
                set.Add(item);
        }
    }
}

/*
 * Small LINQ-style helpers: emptiness tests that accept null, iteration with side effects, index
 * search, a one-item sequence, and splitting two sequences into differences and intersection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalnoTia.Modules.Quote
{
    public static class EnumerableEx
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            // Any stops after the first element, so a lazy sequence is not walked in full.
            return source == null || !source.Any();
        }

        public static bool IsNotEmpty<T>(this IEnumerable<T> source)
        {
            return !source.IsNullOrEmpty();
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            // Unlike IsNullOrEmpty, this helper does not accept a null source; iterating null
            // throws.
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>第一个满足条件的元素的下标；没有时为 -1</summary>
        public static int FindIndex<T>(this IList<T> source, Predicate<T> match)
        {
            for (int i = 0; i < source.Count; i++)
            {
                if (match(source[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        public static IEnumerable<T> Return<T>(T item)
        {
            yield return item;
        }

        /// <summary>
        /// 按 comparer 分出：只在 first 中的、只在 second 中的、两者都有的（取 first 中的项）
        /// </summary>
        public static void GetSets<T>(this IEnumerable<T> first, IEnumerable<T> second, IEqualityComparer<T> comparer,
            out IEnumerable<T> onlyInFirst, out IEnumerable<T> onlyInSecond, out IEnumerable<T> inBoth)
        {
            // first is enumerated three times and second twice, so pass materialised collections.
            // The results are arrays and keep input duplicates: first {1,2,2} and second {2,3}
            // give onlyInFirst {1}, onlyInSecond {3} and inBoth {2,2}.
            var firstSet = new HashSet<T>(first, comparer);
            var secondSet = new HashSet<T>(second, comparer);
            onlyInFirst = first.Where(x => !secondSet.Contains(x)).ToArray();
            onlyInSecond = second.Where(x => !firstSet.Contains(x)).ToArray();
            inBoth = first.Where(x => secondSet.Contains(x)).ToArray();
        }
    }
}

/*
 * Builds IEqualityComparer instances that compare objects by a projected key, for use with hash
 * sets and GetSets.
 */
using System;
using System.Collections.Generic;

namespace DalnoTia.Modules.Quote.Model
{
    public static class EqualityComparerExtensions
    {
        /// <summary>
        /// 按 keySelector 取出的键比较
        /// </summary>
        public static IEqualityComparer<T> Create<T, TKey>(Func<T, TKey> keySelector)
        {
            // A null selector is rejected here, when the comparer is created, rather than at the
            // first comparison.
            return new KeyEqualityComparer<T, TKey>(keySelector ?? throw new ArgumentNullException(nameof(keySelector)));
        }

        class KeyEqualityComparer<T, TKey> : IEqualityComparer<T>
        {
            private readonly Func<T, TKey> keySelector;

            public KeyEqualityComparer(Func<T, TKey> keySelector)
            {
                this.keySelector = keySelector;
            }

            public bool Equals(T x, T y)
            {
                // Keys are compared with TKey's default equality, so Create((string s) =>
                // s.Length) treats "ab" and "cd" as equal.
                return EqualityComparer<TKey>.Default.Equals(keySelector(x), keySelector(y));
            }

            public int GetHashCode(T obj)
            {
                // Hashes the same key that Equals compares, so equal items always get equal hash
                // codes, as hash sets require.
                return EqualityComparer<TKey>.Default.GetHashCode(keySelector(obj));
            }
        }
    }
}

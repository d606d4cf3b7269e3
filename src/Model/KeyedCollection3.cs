/*
 * A keyed collection whose key comes from a delegate given at construction, plus a TryGetValue
 * that works whether or not the lookup dictionary exists yet.
 */
using System;
using System.Collections.ObjectModel;

namespace DalnoTia.Modules.Quote.Model
{
    /// <summary>
    /// 以 keySelector 取键的集合
    /// </summary>
    public class KeyedCollection3<TKey, TItem> : KeyedCollection<TKey, TItem>
    {
        private readonly Func<TItem, TKey> keySelector;

        public KeyedCollection3(Func<TItem, TKey> keySelector)
        {
            this.keySelector = keySelector ?? throw new ArgumentNullException(nameof(keySelector));
        }

        protected override TKey GetKeyForItem(TItem item) => keySelector(item);

        public bool TryGetValue(TKey key, out TItem item)
        {
            // The base class creates its lookup dictionary lazily. Until it exists, the items are
            // scanned linearly with the collection's key comparer, and both paths give the same
            // answer.
            if (Dictionary != null)
            {
                return Dictionary.TryGetValue(key, out item);
            }
            foreach (var x in Items)
            {
                if (Comparer.Equals(keySelector(x), key))
                {
                    item = x;
                    return true;
                }
            }
            item = default(TItem);
            return false;
        }
    }
}

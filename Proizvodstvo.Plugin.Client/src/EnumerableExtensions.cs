using System;
using System.Collections.Generic;

namespace Proizvodstvo.Plugin.Client
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The first item with the greatest key, or the default value for an empty sequence.
        /// </summary>
        public static T MaxBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> selector)
        {
            Comparer<TKey> comparer = Comparer<TKey>.Default;
            T result = default(T);
            TKey max = default(TKey);
            bool first = true;
            foreach (T item in source)
            {
                TKey key = selector(item);
                if (first || comparer.Compare(key, max) > 0)
                {
                    result = item;
                    max = key;
                    first = false;
                }
            }
            return result;
        }
    }
}

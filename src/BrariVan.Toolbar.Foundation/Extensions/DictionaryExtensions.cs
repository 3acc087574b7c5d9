using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Copies the pairs into a new dictionary; a repeated key throws.
        /// </summary>
        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> pairs)
        {
            var dictionary = new Dictionary<TKey, TValue>();
            foreach (var pair in pairs)
            {
                dictionary.Add(pair.Key, pair.Value);
            }

            return dictionary;
        }

        /// <summary>
        /// The value under the key, or the predefined value when the key is missing.
        /// </summary>
        public static TValue GetValueOrPredefined<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue predefined = default(TValue))
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : predefined;
        }

        /// <summary>
        /// The value stored under the key; when there is none, the given value is stored and returned.
        /// </summary>
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (dictionary.TryGetValue(key, out var existing))
            {
                return existing;
            }

            dictionary.Add(key, value);
            return value;
        }
    }
}

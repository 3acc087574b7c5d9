using System.Collections.Generic;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    /// <summary>
    /// Copies of per-area mappings restricted to, or cleared of, a set of keys, and merged mappings.
    /// </summary>
    public static class DictionarySubsetExtensions
    {
        /// <summary>
        /// A new dictionary with only the entries whose key is among the given keys.
        /// </summary>
        public static Dictionary<TKey, TValue> GetDictionarySubset<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<TKey> keys)
        {
            var wanted = new HashSet<TKey>(keys);
            return dictionary.Where(kvp => wanted.Contains(kvp.Key)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        /// <summary>
        /// A new dictionary without the entries whose key is among the given keys.
        /// </summary>
        public static Dictionary<TKey, TValue> RemoveDictionarySubset<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<TKey> keys)
        {
            var removed = new HashSet<TKey>(keys);
            return dictionary.Where(kvp => !removed.Contains(kvp.Key)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        /// <summary>
        /// A new dictionary with the entries of both; where a key is in both, this dictionary's value stays.
        /// </summary>
        public static Dictionary<TKey, TValue> MergeDictionaries<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IDictionary<TKey, TValue> other)
        {
            var merged = dictionary.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            foreach (var kvp in other)
            {
                if (!merged.ContainsKey(kvp.Key))
                {
                    merged.Add(kvp.Key, kvp.Value);
                }
            }

            return merged;
        }
    }
}

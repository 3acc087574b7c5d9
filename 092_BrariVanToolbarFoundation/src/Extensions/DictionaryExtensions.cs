using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    public static class DictionaryExtensions
    {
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

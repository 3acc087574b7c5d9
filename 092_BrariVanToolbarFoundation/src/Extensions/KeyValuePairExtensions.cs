using System.Collections.Generic;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    /// <summary>
    /// Copies key/value pairs (a dictionary or a query over one) into a new dictionary.
    /// </summary>
    public static class KeyValuePairExtensions
    {
        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> pairs)
        {
            return pairs.ToDictionary(x => x.Key, x => x.Value);
        }
    }
}

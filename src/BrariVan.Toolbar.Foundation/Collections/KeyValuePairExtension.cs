/*
 * Swaps a pair's key and value, so the pair ("a", 1) becomes (1, "a"), with the type parameters
 * swapped to match.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Collections
{
    internal static class KeyValuePairExtension
    {
        public static KeyValuePair<TFirst, TSecond> Reverse<TFirst, TSecond>(this KeyValuePair<TSecond, TFirst> item)
        {
            return new KeyValuePair<TFirst, TSecond>(item.Value, item.Key);
        }
    }
}

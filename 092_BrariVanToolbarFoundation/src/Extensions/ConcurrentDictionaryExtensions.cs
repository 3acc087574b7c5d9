using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    public static class ConcurrentDictionaryExtensions
    {
        /// <summary>
        /// Applies the change to the set stored under the key, retrying when another thread stored a
        /// new set in between. False, with the set as it stands, when the key has no set or the
        /// change left the set as it was.
        /// </summary>
        public static bool TryUpdateImmutableSet<TKey, T>(this ConcurrentDictionary<TKey, ImmutableHashSet<T>> dictionary,
            TKey key, Func<ImmutableHashSet<T>.Builder, bool> change, out ImmutableHashSet<T> result)
        {
            while (dictionary.TryGetValue(key, out var current))
            {
                var builder = current.ToBuilder();
                if (!change(builder))
                {
                    result = current;
                    return false;
                }

                var updated = builder.ToImmutable();
                if (dictionary.TryUpdate(key, updated, current))
                {
                    result = updated;
                    return true;
                }
            }

            result = null;
            return false;
        }
    }
}

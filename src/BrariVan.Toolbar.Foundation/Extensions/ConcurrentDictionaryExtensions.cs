using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    public static class ConcurrentDictionaryExtensions
    {
        /// <summary>
        /// Applies the change to the set stored under the key, or to an empty set that is added when
        /// the key has none, retrying when another thread stored a new set in between. False, with
        /// the set as it stands, when the change left the set as it was.
        /// </summary>
        public static bool TryUpdateImmutableSet<TKey, T>(this ConcurrentDictionary<TKey, ImmutableHashSet<T>> dictionary,
            TKey key, Func<ImmutableHashSet<T>.Builder, bool> change, out ImmutableHashSet<T> result)
        {
            while (true)
            {
                var exists = dictionary.TryGetValue(key, out var current);
                var builder = (exists ? current : ImmutableHashSet<T>.Empty).ToBuilder();
                if (!change(builder))
                {
                    result = current ?? ImmutableHashSet<T>.Empty;
                    return false;
                }

                var updated = builder.ToImmutable();
                if (exists ? dictionary.TryUpdate(key, updated, current) : dictionary.TryAdd(key, updated))
                {
                    result = updated;
                    return true;
                }
            }
        }
    }
}

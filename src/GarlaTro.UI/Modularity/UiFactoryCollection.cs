/*
 * Holds registered factories and hands readers an array snapshot. Add changes the list under a
 * lock and clears the cached array. GetItems returns the cached array or rebuilds it under the
 * same lock.
 */
using System.Collections.Generic;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.UI.Modularity
{
    // ReSharper disable once InconsistentNaming
    internal sealed class UiFactoryCollection
    {
        private readonly List<IUiFactory> _factories = new List<IUiFactory>();
        /// <summary>
        /// Volatile, so a reader outside the lock sees the null that Add writes.
        /// </summary>
        private volatile IUiFactory[] _cachedFactories;

        public IEnumerable<IUiFactory> GetItems()
        {
            var cachedFactories = _cachedFactories;
            if (cachedFactories != null)
                return cachedFactories;

            // A caller that already holds an older array keeps it after later Adds.
            lock (_factories)
                return _cachedFactories = _factories.ToArray();
        }

        public void Add(IUiFactory factory)
        {
            lock (_factories)
            {
                _factories.Add(factory);
                _cachedFactories = null;
            }
        }
    }
}

using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation
{
    /// <summary>
    /// Maps app keys to alternative names used for package storage.
    /// </summary>
    public static class WellKnownAppStorageAlias
    {
        private static readonly Dictionary<string, string> AppPackageStorageAliases = new Dictionary<string, string>
        {
            {WellKnownAppKeys.ToolbarJdkAppKey, "JRE"}
        };

        /// <summary>
        /// Returns the storage alias for the given app key.
        /// </summary>
        /// <returns>The alias for the specified app key, or the app key itself if it has none.</returns>
        public static string GetAppPackageStorageAlias(string appKey)
        {
            // Any key without an alias maps to itself. A null appKey makes the dictionary lookup
            // throw.
            return AppPackageStorageAliases.ContainsKey(appKey)
                ? AppPackageStorageAliases[appKey]
                : appKey;
        }
    }
}

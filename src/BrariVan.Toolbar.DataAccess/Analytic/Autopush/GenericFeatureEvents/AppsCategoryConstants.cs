/*
 * Holds fixed string labels for analytics events about apps: object keys, action keys and action
 * values for the apps panel and for single applications. Each member is a const string, so the C#
 * compiler copies its value into any code that reads it, and a changed value only reaches other
 * assemblies once they are rebuilt.
 */
using System;
using System.Linq;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents
{
    public static class AppsCategoryConstants
    {
        // Object keys
        public const string AppsPanelObjectKey = "Apps Panel";
        public const string ApplicationObjectKey = "Application";

        // Common action keys
        public const string OpenActionKey = "Open";

        // Common action values
        public const string AppFound = "App Found";
        /// <summary>
        /// The casing differs from AppFound ("not" is lower case), so any exact text comparison
        /// against these values must match it.
        /// </summary>
        public const string AppNotFound = "App not Found";

        // App action keys
        public const string ShowMoreInfoActionKey = "Show More Info";
        public const string LaunchActionKey = "Launch";
        public const string RemoveFromShortcutsActionKey = "Remove from Shortcuts";
        public const string AddToFavoritesActionKey = "Add to Favorites";
        public const string RemoveFromFavoritesActionKey = "Remove from Favorites";
        public const string DeleteAppActionKey = "Delete App";
        public const string ToggleLaunchOnStartupActionKey = "Toggle Launch on Startup";
        public const string RepairAppActionKey = "Repair App";

        // AppsPanel action keys
        public const string DropToAppsPanel = "Drop to Apps Panel";
        public const string CreateConfiguration = "Create Configuration";
        public const string EditConfiguration = "Edit Configuration";
        public const string RemoveConfiguration = "Remove Configuration";
        public const string ToggleConfiguration = "Toggle Configuration";

    }
}

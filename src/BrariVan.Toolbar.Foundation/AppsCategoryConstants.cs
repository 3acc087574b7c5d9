/*
 * Groups fixed string keys for the apps panel: two object keys, a set of action and outcome
 * labels, and four configuration labels.
 */
namespace BrariVan.Toolbar.Foundation
{
    public static class AppsCategoryConstants
    {
        /// <summary>
        /// Because these are const fields, their values are copied into calling assemblies at
        /// compile time, so changing one means rebuilding every assembly that uses it.
        /// </summary>
        public const string AppsPanelObjectKey = "Apps Panel";
        public const string ApplicationObjectKey = "Application";

        /// <summary>
        /// Casing is not uniform across these values, e.g. AppNotFound is "App not Found" with a
        /// lowercase "not", so exact string matches depend on that spelling.
        /// </summary>
        public const string OpenActionKey = "Open";
        public const string AppFound = "App Found";
        public const string AppNotFound = "App not Found";
        public const string ShowMoreInfoActionKey = "Show More Info";
        public const string LaunchActionKey = "Launch";
        public const string RemoveFromShortcutsActionKey = "Remove from Shortcuts";
        public const string AddToFavoritesActionKey = "Add to Favorites";
        public const string RemoveFromFavoritesActionKey = "Remove from Favorites";
        public const string DeleteAppActionKey = "Delete App";
        public const string ToggleLaunchOnStartupActionKey = "Toggle Launch on Startup";
        public const string RepairAppActionKey = "Repair App";
        public const string DropToAppsPanel = "Drop to Apps Panel";

        /// <summary>
        /// These four lack the ActionKey suffix; each value is the member name with a space
        /// inserted, e.g. "Create Configuration".
        /// </summary>
        public const string CreateConfiguration = "Create Configuration";
        public const string EditConfiguration = "Edit Configuration";
        public const string RemoveConfiguration = "Remove Configuration";
        public const string ToggleConfiguration = "Toggle Configuration";
    }
}

/*
 * Holds fixed string labels for analytics events about the layouts panel and single layouts,
 * including found and not-found values shaped like the app ones.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents
{
    public static class LayoutsCategoryConstants
    {
        // Object keys
        public const string LayoutsPanelObjectKey = "Layouts Panel";
        public const string LayoutObjectKey = "Layout";
        /// <summary>
        /// Has the same text as OpenLayoutActionKey, so the two cannot be told apart by their
        /// string value.
        /// </summary>
        public const string OpenPanelActionKey = "Open";

        // Common action keys
        public const string NewActionKey = "New";

        // Common action values
        public const string LayoutFoundActionKey = "Layout Found";
        public const string LayoutNotFoundActionKey = "Layout not Found";

        // Layout action keys
        public const string ShareActionKey = "Share";
        public const string OpenLayoutActionKey = "Open";
        public const string SaveActionKey = "Save";
        public const string SaveAsActionKey = "Save As";
        public const string RenameActionKey = "Rename";
        public const string DeleteActionKey = "Delete";
    }
}

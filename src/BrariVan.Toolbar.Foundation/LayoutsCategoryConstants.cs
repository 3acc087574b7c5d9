/*
 * Holds the object and action key strings for recording layout feature usage. It also declares the
 * LayoutSelection enum, which JSON serializes by member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrariVan.Toolbar.Foundation
{
    public static class LayoutsCategoryConstants
    {
        #region Feature Usage Monitoring (FUM)

        public const string LayoutsPanelObjectKey = "Layouts Panel";
        public const string LayoutObjectKey = "Layout";

        public const string OpenPanelActionKey = "Open";
        public const string NewActionKey = "New";
        public const string LayoutFoundActionKey = "Layout Found";
        public const string LayoutNotFoundActionKey = "Layout not Found";
        public const string ShareActionKey = "Share";

        /// <summary>
        /// This shares the value "Open" with OpenPanelActionKey, so the string alone cannot tell
        /// the two actions apart.
        /// </summary>
        public const string OpenLayoutActionKey = "Open";
        public const string SaveActionKey = "Save";
        public const string SaveAsActionKey = "Save As";
        public const string RenameActionKey = "Rename";
        public const string DeleteActionKey = "Delete";
        public const string ReloadActionKey = "Reload";

        #endregion
    }

    // Used to determine if we should load the saved layout or the running layout
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LayoutSelection
    {
        /// <summary>
        /// StringEnumConverter writes these as "Running" and "Saved" rather than numbers, so
        /// renaming a member changes the JSON that is stored.
        /// </summary>
        Running,
        Saved,
    }
}

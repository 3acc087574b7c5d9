/*
 * Fixed string labels for downloads: a few nouns first, then labels for actions taken on them.
 */
namespace BrariVan.Toolbar.Foundation
{
    public static class DownloadConstants
    {
        public const string Download = "Download";
        public const string Downloads = "Downloads";
        public const string File = "File";
        public const string CanceledIncoming = "Canceled Incoming";
        public const string CanceledInProgress = "Canceled In Progress";
        /// <summary>
        /// From here the values are past-tense phrases that can differ from the member names, e.g.
        /// ShowCompleted is "Showed In Folder", so search by value, not only by name.
        /// </summary>
        public const string SaveAllIncoming = "Saved All Incoming";
        public const string SaveIncoming = "Saved Incoming";
        public const string OpenIncoming = "Opened Incoming";
        public const string OpenCompleted = "Opened Completed";
        public const string ShowCompleted = "Showed In Folder";
        public const string DeleteCompleted = "Deleted";
        public const string RemoveInterrupted = "Removed";
        public const string ClearDownloads = "Cleared Download History";
        public const string User = "User";
    }
}

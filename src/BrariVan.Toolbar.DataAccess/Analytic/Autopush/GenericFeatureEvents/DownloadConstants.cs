/*
 * Holds fixed string labels for analytics events about downloads: which object an event concerns,
 * what happened to it, and whether the user or the browser started it.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents
{
    public static class DownloadConstants
    {
        // Object Keys
        public const string Download = "Download";
        public const string Downloads = "Downloads";
        public const string File = "File";

        // Action Keys
        public const string Started = "Initiated";
        public const string Completed = "Completed";
        public const string Failed = "Failed";
        public const string CanceledIncoming = "Canceled Incoming";
        public const string CanceledInProgress = "Canceled In Progress";
        public const string SaveAllIncoming = "Saved All Incoming";
        public const string SaveIncoming = "Saved Incoming";
        public const string OpenIncoming = "Opened Incoming";
        public const string OpenCompleted = "Opened Completed";
        public const string ShowCompleted = "Showed In Folder";
        public const string DeleteCompleted = "Deleted";
        public const string RemoveInterrupted = "Removed";
        public const string ClearDownloads = "Cleared Download History";

        // ObjectOrigin Values
        public const string User = "User";
        public const string Browser = "Browser";
    }
}

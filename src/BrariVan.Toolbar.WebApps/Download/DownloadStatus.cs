/*
 * Lists six download states; Preview is zero, so it is the default value.
 */
namespace BrariVan.Toolbar.WebApps.Download {
    public enum DownloadStatus {
        Preview,
        InProgress,
        Complete,
        Failed,
        Cancelled,
        Deleted
    }
}

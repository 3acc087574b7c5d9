/*
 * Lists four download actions; None is zero, so it is the default value.
 */
namespace BrariVan.Toolbar.WebApps.Download {
    public enum DownloadAction {
        None,
        Cancel,
        Save,
        Open
    }
}

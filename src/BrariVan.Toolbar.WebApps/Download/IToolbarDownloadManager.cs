/*
 * Receives download lifecycle events, each keyed by a browser id and a download id pair.
 * DownloadStarted returns a string, and progress percent may be null.
 */
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebApps.Download {
    public interface IToolbarDownloadManager {
        string DownloadStarted(int browserId, uint downloadId, DownloadInfoDto downloadInfoDto);
        void DownloadUpdated(int browserId, uint downloadId, int? percentComplete);
        void DownloadComplete(int browserId, uint downloadId);
        void DownloadCanceled(int browserId, uint downloadId);
        void DownloadFailed(int browserId, uint downloadId);
    }
}

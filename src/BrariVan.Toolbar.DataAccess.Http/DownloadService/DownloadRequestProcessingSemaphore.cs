namespace BrariVan.Toolbar.DataAccess.Http.DownloadService;

using BrariVan.Toolbar.Foundation.Synchronization;

/// <summary>
/// Restricts the number of active download requests.
/// </summary>
internal class DownloadRequestProcessingSemaphore : AsyncSemaphore, IDownloadRequestProcessingSemaphore
{
    /// <inheritdoc cref="AsyncSemaphore" />
    public DownloadRequestProcessingSemaphore() : base(numberOfSimultaneousConnections: DownloadSettings.MaxConcurrentDownloadRequestCount)
    {
    }
}

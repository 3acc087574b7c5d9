namespace BrariVan.Toolbar.DataAccess.Http.DownloadService;

using BrariVan.Toolbar.Foundation.Synchronization;

/// <summary>
/// Semaphore for downloading files from the download service
/// </summary>
internal class DownloadProcessingSemaphore : AsyncSemaphore, IDownloadProcessingSemaphore
{
    /// <inheritdoc cref="AsyncSemaphore" />
    public DownloadProcessingSemaphore() : base(numberOfSimultaneousConnections: DownloadSettings.MaxConcurrentDownloadCount)
    {
    }
}

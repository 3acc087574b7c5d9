namespace BrariVan.Toolbar.DataAccess.Http.DownloadService;

/// <summary>
/// Common download settings.
/// </summary>
internal static class DownloadSettings
{
    /// <summary>
    /// The number of Download operations that can be performed simultaneously when requesting the download operations.
    /// This is lower than the <see cref="MaxConcurrentDownloadCount"/>.
    /// </summary>
    public const int MaxConcurrentDownloadRequestCount = 3;

    /// <summary>
    /// The number of Download operations that can be performed simultaneously.
    /// </summary>
    public const int MaxConcurrentDownloadCount = 6;
}

namespace BrariVan.Toolbar.DataAccess.DownloadService
{
    public static class DownloadSettings
    {
        /// <summary>
        /// Limits concurrency per host. The download cap is derived from the request cap: 3 × 2 =
        /// 6.
        /// </summary>
        public const int MaxConcurrentDownloadRequestCount = 3; // Cap on the number of concurrent download request on any one host
        public const int MaxConcurrentDownloadCount = MaxConcurrentDownloadRequestCount * 2; // Approximate cap on the number of downloads on any one host
    }

    public enum DownloadStatus
    {
        NotModified,
        Ok
    }
}

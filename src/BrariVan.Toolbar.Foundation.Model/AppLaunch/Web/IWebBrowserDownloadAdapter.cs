namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <summary>
    /// Cancels file download on a crashed web browser.
    /// </summary>
    public interface IWebBrowserDownloadAdapter
    {
        /// <summary>
        /// A download is addressed by browser id plus an unsigned download id.
        /// </summary>
        void CancelDownload(int browserId, uint downloadId);
    }
}

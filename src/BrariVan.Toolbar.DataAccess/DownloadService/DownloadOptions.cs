/*
 * Per-download settings: whether to supply a WebSSO token, and the download type. The defaults are
 * no token and DownloadType.Concurrent.
 */
namespace BrariVan.Toolbar.DataAccess.DownloadService
{
    public class DownloadOptions
    {
        public DownloadOptions(bool provideWebSsoToken = false, DownloadType downloadType = DownloadType.Concurrent)
        {
            ProvideWebSsoToken = provideWebSsoToken;
            DownloadType = downloadType;
        }

        public DownloadType DownloadType { get; private set; }

        public bool ProvideWebSsoToken { get; private set; }

        public override string ToString()
        {
            return $"[DownloadType: {DownloadType}, ProvideWebSsoToken: {ProvideWebSsoToken}]";
        }
    }
}

using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebBrowsers.Common
{
    /// <summary>
    /// Asks the toolbar process for a web app's popup details over the host callback channel; null
    /// when the toolbar knows no such web app.
    /// </summary>
    public class WebAppDetailsProvider : IWebAppDetailsProvider
    {
        private readonly IToolbarAdaptor _toolbarAdaptor;

        public WebAppDetailsProvider(IToolbarAdaptor toolbarAdaptor)
        {
            _toolbarAdaptor = toolbarAdaptor;
        }

        public WebAppDetailsForPopupDto GetWebAppDetails(string appKey, string appConfig = null)
        {
            return _toolbarAdaptor.GetWebAppDetails(appKey, appConfig);
        }
    }
}

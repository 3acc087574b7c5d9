using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebBrowsers.Common
{
    /// <summary>
    /// The browser host's view of the toolbar: everything the host reports back through the
    /// callback channel.
    /// </summary>
    public interface IWebBrowserHostCallbackAdaptor : IToolbarAdaptor, IWebWindowAdapter, IWebBrowserDownloadCallback
    {
    }
}

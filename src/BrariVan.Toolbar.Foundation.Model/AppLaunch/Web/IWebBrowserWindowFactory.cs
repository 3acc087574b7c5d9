/*
 * Creates the window for an existing browser app from window properties, with cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    public interface IWebBrowserWindowFactory
    {
        Task<IWebBrowserWindow> Create(IWebBrowserApp webBrowserApp, WebBrowserWindowProperties properties, CancellationToken cancellationToken);
    }
}

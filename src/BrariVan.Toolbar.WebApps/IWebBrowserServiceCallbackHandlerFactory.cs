/*
 * Declares an asynchronous factory that builds an IWebBrowserServiceCallback from an engine
 * descriptor, a host adapter and a browser cache.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.WebApps {
    internal interface IWebBrowserServiceCallbackHandlerFactory {
        Task<IWebBrowserServiceCallback> Create(BrowserEngineDescriptor browserEngineDescriptor, IWebBrowserHostAdapter browserHost, IWebBrowserCache webBrowserCache);
    }
}

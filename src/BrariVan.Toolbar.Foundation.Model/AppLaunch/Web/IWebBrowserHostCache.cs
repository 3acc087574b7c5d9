/*
 * Supplies a browser host for each engine descriptor, obtained asynchronously with progress and
 * cancellation. A synchronous lookup maps an existing browser id back to the host that owns it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Instrumentation;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    public interface IWebBrowserHostCache
    {
        Task<IWebBrowserHost> GetHost(BrowserEngineDescriptor browserEngineDescriptor, 
                                      IProgress<IProgressStatus> progress,
                                      CancellationToken cancellationToken);

        IWebBrowserHost GetBrowserHostByBrowserId(int browserId);
    }
}

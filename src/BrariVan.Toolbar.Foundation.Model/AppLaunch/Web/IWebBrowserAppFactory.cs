/*
 * Builds a browser app from its properties on a given browser host. The launch context, progress
 * reporter and performance monitor are optional and default to null, and cancellation defaults to
 * none.
 */
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Instrumentation;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    public interface IWebBrowserAppFactory
    {
        Task<IWebBrowserApp> Create(WebBrowserAppProperties properties, IWebBrowserHost host, AppLaunchContext launchContext = null, 
                                    System.IProgress<IProgressStatus> progress = null,
                                    IPerformanceMonitor perfMonitor = null,
                                    CancellationToken cancellationToken = default);
    }
}

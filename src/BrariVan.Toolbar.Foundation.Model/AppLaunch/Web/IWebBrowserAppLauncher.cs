/*
 * Turns a web app launch message into a running browser app while reporting progress and timings
 * and honoring cancellation. Unlike the factory, none of these parameters is optional.
 */
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Instrumentation;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    public interface IWebBrowserAppLauncher
    {
        Task<IWebBrowserApp> LaunchWebBrowserApp(IWebAppLaunchMessage webAppLaunchMessage, System.IProgress<IProgressStatus> progress, 
                                                 IPerformanceMonitor perfMonitor, CancellationToken cancellationToken);
    }
}

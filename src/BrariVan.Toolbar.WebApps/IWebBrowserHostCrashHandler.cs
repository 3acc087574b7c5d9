/*
 * Receives the engine descriptor and exit code when a browser host is reported as crashed.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;

namespace BrariVan.Toolbar.WebApps
{
    public interface IWebBrowserHostCrashHandler
    {
        void OnWebBrowserHostCrashed(BrowserEngineDescriptor browserEngineDescriptor, int exitCode);
    }
}

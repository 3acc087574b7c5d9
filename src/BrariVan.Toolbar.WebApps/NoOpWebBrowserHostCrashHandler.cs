/*
 * Handles browser host crashes by doing nothing. The module registers it as the single crash
 * handler instance.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;

namespace BrariVan.Toolbar.WebApps
{
    internal sealed class NoOpWebBrowserHostCrashHandler : IWebBrowserHostCrashHandler
    {
        public void OnWebBrowserHostCrashed(BrowserEngineDescriptor browserEngineDescriptor, int exitCode)
        {
        }
    }
}

/*
 * Looks up the .NET app that hosts browsers for a given browser engine type.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;

namespace BrariVan.Toolbar.WebApps
{
    internal interface IGetWebBrowserHostAppService
    {
        IDotNetApp GetEngineHostApp(BrowserEngineType browserEngineType);
    }
}

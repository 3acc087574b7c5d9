/*
 * Lists three browser engine choices, numbered from zero in declaration order.
 */
namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web
{
    public enum BrowserEngineType
    {
        InternetExplorer,

        InternetExplorerCompatible,

        Chromium
    }
}

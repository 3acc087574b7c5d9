/*
 * Answers synchronously whether a given exe app is installed.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Exe;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe
{
    internal interface IExeAppInstalledChecker
    {
        bool IsAppInstalled(IExeApp app);
    }
}

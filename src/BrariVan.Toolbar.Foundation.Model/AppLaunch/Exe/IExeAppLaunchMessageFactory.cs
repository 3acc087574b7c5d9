/*
 * Builds an exe launch message from an exe app and launch parameters; the interface is internal to
 * its assembly.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Exe;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe
{
    internal interface IExeAppLaunchMessageFactory
    {
        IExeAppLaunchMessage Create(IExeApp app, LaunchParameters launchParameters);
    }
}

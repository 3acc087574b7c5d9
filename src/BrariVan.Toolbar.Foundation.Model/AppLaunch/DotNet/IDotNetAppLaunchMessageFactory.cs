/*
 * Builds a .NET app launch message from a .NET app and launch parameters. It is public, unlike the
 * desktop-shell and exe message factories.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DotNet
{
    public interface IDotNetAppLaunchMessageFactory
    {
        IDotNetAppLaunchMessage Create(IDotNetApp dotNetApp, LaunchParameters launchParameters);
    }
}

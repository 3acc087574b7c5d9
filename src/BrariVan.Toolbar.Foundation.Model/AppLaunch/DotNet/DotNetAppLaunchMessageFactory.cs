/*
 * Creates .NET launch messages from an app and launch parameters, returning a new message on every
 * call with no caching or checks.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DotNet
{
    [UsedImplicitly]
    public sealed class DotNetAppLaunchMessageFactory : IDotNetAppLaunchMessageFactory
    {
        public IDotNetAppLaunchMessage Create(IDotNetApp dotNetApp, LaunchParameters launchParameters)
        {
            return new DotNetAppLaunchMessage(dotNetApp, launchParameters);
        }
    }
}

/*
 * Creates executable launch messages, pairing the app with its launch parameters in a new
 * ExeAppLaunchMessage on each call.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Exe;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe
{
    using Applications.Contracts;

    internal sealed class ExeAppLaunchMessageFactory : IExeAppLaunchMessageFactory
    {
        public IExeAppLaunchMessage Create(IExeApp app, LaunchParameters launchParameters)
        {
            return new ExeAppLaunchMessage(app, launchParameters);
        }
    }
}

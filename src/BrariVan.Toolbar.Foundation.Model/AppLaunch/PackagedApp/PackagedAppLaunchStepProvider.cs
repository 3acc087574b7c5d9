using System.Collections.Generic;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedApp
{
    /// <summary>
    /// The launch steps of the packaged apps (.NET, Electron, Magneto bundle and packaged Java),
    /// which start their package's process as an exe app does: the same checks, then the
    /// parameters, environment and startup token that the package runners hand to the process, so
    /// they take the exe app launch steps.
    /// </summary>
    internal sealed class PackagedAppLaunchStepProvider : IPackagedAppLaunchStepProvider
    {
        private readonly IExeAppLaunchStepProvider _exeAppLaunchStepProvider;

        public PackagedAppLaunchStepProvider(IExeAppLaunchStepProvider exeAppLaunchStepProvider)
        {
            _exeAppLaunchStepProvider = exeAppLaunchStepProvider;
        }

        public IEnumerable<ILaunchStep> LaunchSteps()
        {
            return _exeAppLaunchStepProvider.LaunchSteps();
        }
    }
}

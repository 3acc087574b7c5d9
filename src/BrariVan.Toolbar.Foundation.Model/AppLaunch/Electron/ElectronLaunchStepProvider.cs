/*
 * Supplies the launch steps for Electron apps by returning exactly what the packaged-app step
 * provider returns, so both app kinds share one step sequence.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedApp;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Electron
{
    internal sealed class ElectronLaunchStepProvider : IElectronLaunchStepProvider
    {
        private readonly IPackagedAppLaunchStepProvider _packagedAppLaunchStepProvider;

        public ElectronLaunchStepProvider(IPackagedAppLaunchStepProvider packagedAppLaunchStepProvider)
        {
            _packagedAppLaunchStepProvider = packagedAppLaunchStepProvider;
        }

        public IEnumerable<ILaunchStep> LaunchSteps()
        {
            return _packagedAppLaunchStepProvider.LaunchSteps();
        }
    }
}

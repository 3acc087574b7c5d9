/*
 * Satisfies the bundle launch-step contract by delegating to the packaged-app step provider
 * injected at construction, so the bundle interface and the packaged interface can be resolved
 * separately while still yielding one step sequence.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Bundle;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle
{
    /// <summary>
    /// Bundle apps take exactly the launch steps of packaged apps. Changing the packaged steps
    /// changes these too.
    /// </summary>
    internal class MagnetoBundleAppLaunchStepProvider : IMagnetoBundleAppLaunchStepProvider
    {
        private readonly IPackagedAppLaunchStepProvider _packagedAppLaunchStepProvider;

        public MagnetoBundleAppLaunchStepProvider(IPackagedAppLaunchStepProvider packagedAppLaunchStepProvider)
        {
            _packagedAppLaunchStepProvider = packagedAppLaunchStepProvider;
        }

        public IEnumerable<ILaunchStep> LaunchSteps()
        {
            // The sequence is passed through as returned, without copying, filtering or
            // materialising it.
            return _packagedAppLaunchStepProvider.LaunchSteps();
        }
    }
}

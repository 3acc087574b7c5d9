/*
 * Supplies the launch steps for packaged Java apps by passing the request straight to the general
 * packaged app step provider. Java packages therefore run exactly the same step sequence as other
 * packaged apps.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedJava;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedApp;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedJava
{
    internal class PackagedJavaAppLaunchStepProvider : IPackagedJavaAppLaunchStepProvider
    {
        private readonly IPackagedAppLaunchStepProvider _packagedAppLaunchStepProvider;

        public PackagedJavaAppLaunchStepProvider(IPackagedAppLaunchStepProvider packagedAppLaunchStepProvider)
        {
            _packagedAppLaunchStepProvider = packagedAppLaunchStepProvider;
        }

        public IEnumerable<ILaunchStep> LaunchSteps()
        {
            // No Java-specific steps are added; the inner provider's sequence is returned
            // unchanged.
            return _packagedAppLaunchStepProvider.LaunchSteps();
        }
    }
}

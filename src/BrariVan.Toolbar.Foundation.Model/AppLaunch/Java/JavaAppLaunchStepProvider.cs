using System.Collections.Generic;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedApp;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java
{
    /// <summary>
    /// A Java Web Start app is started as a process on its runtime with the launch parameters,
    /// environment and startup token, as a packaged Java app is, so it takes the packaged-app
    /// launch steps.
    /// </summary>
    internal sealed class JavaAppLaunchStepProvider : IJavaAppLaunchStepProvider
    {
        private readonly IPackagedAppLaunchStepProvider _packagedAppLaunchStepProvider;

        public JavaAppLaunchStepProvider(IPackagedAppLaunchStepProvider packagedAppLaunchStepProvider)
        {
            _packagedAppLaunchStepProvider = packagedAppLaunchStepProvider;
        }

        public IEnumerable<ILaunchStep> LaunchSteps()
        {
            return _packagedAppLaunchStepProvider.LaunchSteps();
        }
    }
}

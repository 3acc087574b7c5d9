/*
 * Gives .NET apps the same launch steps as packaged apps by returning whatever the packaged app
 * step provider yields, with nothing added or removed.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedApp;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DotNet
{
    internal sealed class DotNetLaunchStepProvider : IDotNetLaunchStepProvider
    {
        private readonly IPackagedAppLaunchStepProvider _packagedAppLaunchStepProvider;

        public DotNetLaunchStepProvider(IPackagedAppLaunchStepProvider packagedAppLaunchStepProvider)
        {
            _packagedAppLaunchStepProvider = packagedAppLaunchStepProvider;
        }

        public IEnumerable<ILaunchStep> LaunchSteps()
        {
            return _packagedAppLaunchStepProvider.LaunchSteps();
        }
    }
}

/*
 * Builds an IApplicationRunningState from an ILaunchable.
 */
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication;

internal interface IApplicationRunningStateFactory
{
    IApplicationRunningState Create(ILaunchable launchable);
}

/*
 * Orders area launch tasks, which carry nullable area keys, into an array by launch priority.
 */
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy
{
    internal interface IAreaPriorityStrategy
    {
        LaunchTask<UiKey?>[] PrioritizeAppsToLaunch(System.Collections.Generic.IEnumerable<LaunchTask<UiKey?>> launchRequests);
    }
}

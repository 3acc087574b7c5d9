/*
 * Keeps launch requests in the order they arrive, copying them to an array without reordering, for
 * use when visibility-based ordering is switched off.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation;
using System.Collections.Generic;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy
{
    [ManualRegistration]
    internal class NonPrioritizedAreaStrategy : IAreaPriorityStrategy
    {
        public LaunchTask<UiKey?>[] PrioritizeAppsToLaunch(IEnumerable<LaunchTask<UiKey?>> launchRequests)
        {
            return launchRequests.ToArray();
        }
    }
}

/*
 * Pairs an optional area key with a deferred function that starts an app, so a launch can be
 * described before it runs.
 */
using BrariVan.Shell.Contracts.Modularity;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy;

public class AppToLaunch
{
    public AppToLaunch(UiKey? areaId, Func<Task> launchAppFunc)
    {
        AreaId = areaId;
        LaunchAppFunc = launchAppFunc;
    }

    public UiKey? AreaId { get; }
    public Func<Task> LaunchAppFunc { get; }
}

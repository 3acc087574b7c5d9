/*
 * Workspace states: not found, running or unloaded. With no explicit values, NotFound is 0 and so
 * is the enum's default.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation;
using IImmutableDictionary = System.Collections.Immutable.IImmutableDictionary<string, string>;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces
{
    public enum WorkspaceStatus
    {
        NotFound,
        Running,
        Unloaded
    }
}

/*
 * A named, read-only list of application view models, with a flag marking single-application
 * groups.
 */
using BrariVan.Toolbar.Foundation.Collections;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces
{
    public interface IApplicationGroupItemViewModel
    {
        string GroupName { get; }

        IReadOnlyArray<IApplicationItemViewModel> Applications { get; }

        bool IsSingleApplicationGroup { get; }
    }
}

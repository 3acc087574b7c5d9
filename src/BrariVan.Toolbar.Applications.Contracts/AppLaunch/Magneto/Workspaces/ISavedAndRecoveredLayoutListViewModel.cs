/*
 * Two-column list view model: the left column holds app groups and the right holds layout items.
 * Each column has a window-count text and a flag for showing an empty label.
 */
using BrariVan.Toolbar.Foundation.Collections;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces
{
    public interface ISavedAndRecoveredLayoutListViewModel
    {
        IReadOnlyArray<IApplicationGroupItemViewModel> LeftColumnAppsGroup { get; }
        IReadOnlyArray<ILayoutItemViewModel> RightColumnAppsGroup { get; }
        string RightColumnWindowsCountText { get; }
        string LeftColumnWindowsCountText { get; }
        bool ShowEmptyRightLayoutLabel { get; }
        bool ShowEmptyLeftLayoutLabel { get; }

    }
}

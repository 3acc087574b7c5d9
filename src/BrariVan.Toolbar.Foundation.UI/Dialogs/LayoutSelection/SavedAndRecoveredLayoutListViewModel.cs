using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.Extensions;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutSelection
{
    /// <summary>
    /// The two columns of the layout selection dialog: the windows running now (left) and the
    /// saved layouts (right), each with its count and an empty label when it has nothing.
    /// </summary>
    internal class SavedAndRecoveredLayoutListViewModel : ISavedAndRecoveredLayoutListViewModel
    {
        public SavedAndRecoveredLayoutListViewModel(IApplicationGroupItemViewModel[] runningWindows, ILayoutItemViewModel[] savedLayouts)
        {
            LeftColumnAppsGroup = runningWindows.ToReadOnlyArray();
            RightColumnAppsGroup = savedLayouts.ToReadOnlyArray();
            LeftColumnWindowsCountText = CountText(runningWindows.Length, "window");
            RightColumnWindowsCountText = CountText(savedLayouts.Length, "layout");
        }

        public IReadOnlyArray<IApplicationGroupItemViewModel> LeftColumnAppsGroup { get; }

        public IReadOnlyArray<ILayoutItemViewModel> RightColumnAppsGroup { get; }

        public string RightColumnWindowsCountText { get; }

        public string LeftColumnWindowsCountText { get; }

        public bool ShowEmptyRightLayoutLabel => RightColumnAppsGroup.Length == 0;

        public bool ShowEmptyLeftLayoutLabel => LeftColumnAppsGroup.Length == 0;

        private static string CountText(int count, string noun) => $"{count} {StringHelper.Pluralize(count, noun, noun + "s")}";
    }
}

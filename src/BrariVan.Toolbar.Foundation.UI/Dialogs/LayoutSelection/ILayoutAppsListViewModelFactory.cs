/*
 * Builds the view models for layout selection lists from saved LayoutDto arrays and running
 * WindowLayoutItem entries.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Shell.Contracts.Modularity;
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutSelection
{
    public interface ILayoutAppsListViewModelFactory
    {
        /// <summary>
        /// Combines the recent layout name, the saved layouts and the running windows into one list
        /// view model, with suggestedLayoutId marking a layout.
        /// </summary>
        ISavedAndRecoveredLayoutListViewModel CreateListOfLayouts(string recentLayoutName, LayoutDto[] savedLayouts,
            WindowLayoutItem[] runningWindows, UiKey suggestedLayoutId);


        IApplicationGroupItemViewModel[] CreateListOfAppGroups(IEnumerable<WindowLayoutItem> windows);

        ILayoutItemViewModel[] CreateListOfLayouts(LayoutDto[] savedLayouts);

        /// <summary>
        /// Overload of the saved-layouts list that also takes a suggested layout key.
        /// </summary>
        ILayoutItemViewModel[] CreateListOfLayouts(LayoutDto[] savedLayouts, UiKey suggestedLayoutId);
    }
}

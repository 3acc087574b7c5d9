/*
 * Words the layout choice dialog for an expired session: a warning icon, a question about which
 * layout to restart with, and the remember checkbox. All commands and the result come from the
 * base class.
 */
using System;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutSelection;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;

namespace BrariVan.Toolbar.UI.Screens.LayoutSelection
{
    /// <summary>
    /// The layout choice at the weekly cut-off: which layout the toolbar restarts with, and
    /// whether to remember that choice.
    /// </summary>
    public class OnExpiredLayoutSelectionViewModel : BaseLayoutSelectionViewModel
    {
        public OnExpiredLayoutSelectionViewModel(LayoutDto[] savedLayouts, WindowLayoutItem[] runningWindows, UiKey suggestedLayoutId,
            string currentLayoutName, ILayoutAppsListViewModelFactory layoutAppsListViewModelFactory,
            IUserMessageService userMessageService, Lazy<IShutdownService> shutdownService)
            : base(savedLayouts, runningWindows, suggestedLayoutId, currentLayoutName, layoutAppsListViewModelFactory, userMessageService, shutdownService)
        {
        }

        public override string Title => "Session Expired";
        public override string DialogText => "Your session has expired and the toolbar will restart. Which layout would you like to restart with?";
        public override bool ShowWarningIcon => true;
        /// <summary>
        /// With the checkbox shown, the user can set RememberMyChoice; the base class toggles it
        /// but does not act on it itself.
        /// </summary>
        public override bool ShowRememberCheckBox => true;
    }
}

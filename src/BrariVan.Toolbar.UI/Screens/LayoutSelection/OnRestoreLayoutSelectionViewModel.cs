/*
 * Words the layout choice dialog shown when the running windows differ from the saved layout. It
 * has no warning icon and no remember checkbox, and its question names the current layout.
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
    /// The layout choice at startup, when the windows left running differ from the saved layout.
    /// </summary>
    public class OnRestoreLayoutSelectionViewModel : BaseLayoutSelectionViewModel
    {
        public OnRestoreLayoutSelectionViewModel(LayoutDto[] savedLayouts, WindowLayoutItem[] runningWindows, UiKey suggestedLayoutId,
            string currentLayoutName, ILayoutAppsListViewModelFactory layoutAppsListViewModelFactory,
            IUserMessageService userMessageService, Lazy<IShutdownService> shutdownService)
            : base(savedLayouts, runningWindows, suggestedLayoutId, currentLayoutName, layoutAppsListViewModelFactory, userMessageService, shutdownService)
        {
        }

        public override string Title => "Restore Layout";
        /// <summary>
        /// Uses the name passed to the base constructor, so for a current layout named Main the
        /// text ends with "your saved layout 'Main'" followed by the question.
        /// </summary>
        public override string DialogText => $"The windows running now differ from your saved layout '{CurrentLayoutName}'. Which one would you like to continue with?";
        public override bool ShowWarningIcon => false;
        public override bool ShowRememberCheckBox => false;
    }
}

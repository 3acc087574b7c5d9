/*
 * Holds the shared logic of the layout choice dialogs; subclasses supply only texts and flags. The
 * layout list is built once, by the factory, from the saved layouts, the running windows and the
 * suggested id. Each command ends the dialog in its own way: with a saved layout, with the running
 * windows, or with Exit, which closes without a choice and starts a confirmed shutdown.
 */
using System;
using System.Linq;
using System.Windows.Input;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutSelection;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using ShutdownReason = BrariVan.Toolbar.Foundation.UserSettings.ShutdownReason;

namespace BrariVan.Toolbar.UI.Screens.LayoutSelection
{
    /// <summary>
    /// The layout selection dialog: the saved layouts next to the windows running now. Choosing
    /// one closes the dialog with it in Result; closing the window leaves CloseWindow there, and
    /// Exit also asks the toolbar to shut down.
    /// </summary>
    public abstract class BaseLayoutSelectionViewModel : DialogViewModelBase, ILayoutSelectionViewModel
    {
        private readonly UiKey _suggestedLayoutId;
        private readonly Lazy<IShutdownService> _shutdownService;
        private bool _rememberMyChoice;

        protected BaseLayoutSelectionViewModel(LayoutDto[] savedLayouts, WindowLayoutItem[] runningWindows, UiKey suggestedLayoutId,
            string currentLayoutName, ILayoutAppsListViewModelFactory layoutAppsListViewModelFactory,
            IUserMessageService userMessageService, Lazy<IShutdownService> shutdownService)
        {
            _suggestedLayoutId = suggestedLayoutId;
            _shutdownService = shutdownService;
            CurrentLayoutName = currentLayoutName;
            SavedAndRecoveredLayoutListViewModel = layoutAppsListViewModelFactory.CreateListOfLayouts(currentLayoutName, savedLayouts, runningWindows, suggestedLayoutId);

            // The saved layout's id is put into the result as a string, while the running-layout
            // choice carries no id.
            SelectSavedLayoutCommand = new ActionCommand(() => CloseWith(new LayoutSelectionDialogResult(LayoutSelectionDialogAction.SelectSavedLayout, SelectedSavedLayoutId().ToString())));
            SelectRunningLayoutCommand = new ActionCommand(() => CloseWith(new LayoutSelectionDialogResult(LayoutSelectionDialogAction.SelectRunningLayout)));
            // The toggle goes through the property so that its change notification still fires.
            RememberMyChoiceCommand = new ActionCommand(() => RememberMyChoice = !RememberMyChoice);
            ExitCommand = new ActionCommand(Exit);
        }

        protected string CurrentLayoutName { get; }

        /// <summary>
        /// Starts as CloseWindow, so closing the window or choosing Exit leaves this value in
        /// place; only the two select commands replace it.
        /// </summary>
        public LayoutSelectionDialogResult Result { get; private set; } = new LayoutSelectionDialogResult(LayoutSelectionDialogAction.CloseWindow);

        public abstract string DialogText { get; }
        public abstract bool ShowWarningIcon { get; }
        public abstract bool ShowRememberCheckBox { get; }
        public virtual bool CanClose => true;
        public virtual string CloseWindowButtonTooltip => null;

        public bool RememberMyChoice
        {
            get => _rememberMyChoice;
            set
            {
                if (value == _rememberMyChoice) return;
                _rememberMyChoice = value;
                OnPropertyChanged();
            }
        }

        public ISavedAndRecoveredLayoutListViewModel SavedAndRecoveredLayoutListViewModel { get; }

        public ICommand SelectSavedLayoutCommand { get; }
        public ICommand SelectRunningLayoutCommand { get; }
        public ICommand RememberMyChoiceCommand { get; }
        public ICommand ExitCommand { get; }

        /// <summary>
        /// The saved layout ticked in the list, else the suggested one.
        /// </summary>
        private UiKey SelectedSavedLayoutId()
        {
            // Takes the first selected entry in the right column. If the list, the group or a
            // selection is missing, for example when nothing is ticked, the suggested id is used
            // instead.
            var selected = SavedAndRecoveredLayoutListViewModel?.RightColumnAppsGroup?.FirstOrDefault(l => l.IsSelected);
            return selected?.LayoutId ?? _suggestedLayoutId;
        }

        private void CloseWith(LayoutSelectionDialogResult result)
        {
            // Result is set before closing, so anything that reacts to the close already sees the
            // choice.
            Result = result;
            Close(true);
        }

        private void Exit()
        {
            // The dialog closes with false first. The shutdown then runs without being awaited,
            // and any exception from it is logged rather than thrown.
            Close(false);
            TaskHelper.IgnoreAwait(_shutdownService.Value.ShutdownWithConfirmationAsync(ShutdownReason.ShutdownOnUserChooseExitOnLayoutSelection, ShutdownMethod.Standard),
                Log, "Exception while shutting down from the layout selection dialog");
        }
    }
}

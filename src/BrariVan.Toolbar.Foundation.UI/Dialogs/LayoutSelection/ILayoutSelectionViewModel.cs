/*
 * View model for choosing between a saved layout and the running layout. It provides dialog text,
 * a warning icon, a remember-my-choice option and an exit command.
 */
using System.Windows.Input;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutSelection
{
    public interface ILayoutSelectionViewModel : IDialogViewModel

    {

        string DialogText { get; }

        bool ShowWarningIcon { get; }

        bool ShowRememberCheckBox { get; }

        /// <summary>
        /// Two-way flag for the remember checkbox; ShowRememberCheckBox says whether that box
        /// appears.
        /// </summary>
        bool RememberMyChoice { get; set; }

        bool CanClose { get; }

        string CloseWindowButtonTooltip { get; }

        ISavedAndRecoveredLayoutListViewModel SavedAndRecoveredLayoutListViewModel { get; }

        ICommand SelectSavedLayoutCommand { get; }

        ICommand SelectRunningLayoutCommand { get; }

        ICommand RememberMyChoiceCommand { get; }

        ICommand ExitCommand { get; }
    }
}

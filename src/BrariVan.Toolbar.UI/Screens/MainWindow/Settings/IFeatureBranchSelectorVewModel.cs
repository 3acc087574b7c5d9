/*
 * Feature branch selection: available branches, an availability flag and the current branch name;
 * each branch item has a name and a command to switch to it.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    public interface IFeatureBranchSelectorVewModel
    {
        IEnumerable<IFeatureBranchItemViewModel> AvailableFeatureBranches { get; }
        bool FeatureBranchSelectionAvailable { get; }
        string CurrentFeatureBranchName { get; }
    }

    public interface IFeatureBranchItemViewModel
    {
        string FeatureBranchName { get; }

        ICommand SwitchToFeatureBranchCommand { get; }
    }
}

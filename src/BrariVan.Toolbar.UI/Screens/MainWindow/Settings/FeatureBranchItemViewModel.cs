using System.Windows.Input;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    /// <summary>
    /// One feature branch in the selector, with the command that switches the toolbar to it.
    /// </summary>
    public class FeatureBranchItemViewModel : IFeatureBranchItemViewModel
    {
        public FeatureBranchItemViewModel(string featureBranchName, ICommand switchToFeatureBranchCommand)
        {
            FeatureBranchName = featureBranchName;
            SwitchToFeatureBranchCommand = switchToFeatureBranchCommand;
        }

        public string FeatureBranchName { get; }

        public ICommand SwitchToFeatureBranchCommand { get; }
    }
}

/*
 * Design-time feature branch selector that reports selection as available, exposes a fixed current
 * branch name, and turns the branch names passed to its constructor into selectable items whose
 * commands do nothing.
 */
using BrariVan.Toolbar.Foundation.UI.Common;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.UI.Screens.MainWindow.Settings;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.DesignTime
{
    public class DesignFeatureBranchSelectorViewModel : NotifyPropertyChanged, IFeatureBranchSelectorVewModel
    {
        public bool FeatureBranchSelectionAvailable { get; } = true;

        public string CurrentFeatureBranchName { get; } = "AAP-12321";

        public IEnumerable<IFeatureBranchItemViewModel> AvailableFeatureBranches { get; }

        public DesignFeatureBranchSelectorViewModel(params string[] availableFeatureBranches)
        {
            // Select is lazy, so a new set of item view models, each with its own empty command,
            // is built every time a binding enumerates the list; passing no names gives an empty
            // list.
            AvailableFeatureBranches = availableFeatureBranches.Select(s => new FeatureBranchItemViewModel(s, new ActionCommand(() => { }))); 
        }
    }
}

/*
 * Turns the branch names returned by the feature branch service into item view models, each
 * carrying a command that launches that branch. The list is rebuilt and its properties are
 * re-announced whenever the service raises FeatureBranchesChanged. Dispose detaches that handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Model.FeatureBranchService;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    /// <summary>
    /// Lists the feature branches the manifest offers besides the running one; picking one
    /// restarts the toolbar on it.
    /// </summary>
    public class FeatureBranchSelectorViewModel : NotifyPropertyChanged, IFeatureBranchSelectorVewModel, IDisposable
    {
        private readonly IFeatureBranchService _featureBranchService;
        private IFeatureBranchItemViewModel[] _availableFeatureBranches;

        public FeatureBranchSelectorViewModel(IFeatureBranchService featureBranchService)
        {
            _featureBranchService = featureBranchService;
            // Subscribes before the first build, so a change raised during construction is not
            // missed.
            _featureBranchService.FeatureBranchesChanged += OnFeatureBranchesChanged;
            _availableFeatureBranches = CreateItems();
        }

        public IEnumerable<IFeatureBranchItemViewModel> AvailableFeatureBranches => _availableFeatureBranches;

        /// <summary>
        /// False when the service returns no names, which lets the view hide the selector.
        /// </summary>
        public bool FeatureBranchSelectionAvailable => _availableFeatureBranches.Any();

        public string CurrentFeatureBranchName => _featureBranchService.CurrentFeatureBranch;

        private IFeatureBranchItemViewModel[] CreateItems()
        {
            // Each lambda captures its own name. For example, names "x" and "y" yield two items
            // whose commands call LaunchSpecificVersion("x") and LaunchSpecificVersion("y").
            return _featureBranchService.GetAvailableFeatures()
                .Select(name => (IFeatureBranchItemViewModel)new FeatureBranchItemViewModel(name,
                    new AwaitableActionCommand(() => _featureBranchService.LaunchSpecificVersion(name))))
                .ToArray();
        }

        private void OnFeatureBranchesChanged()
        {
            // The array is replaced rather than edited, so bindings only see the new items after
            // the notifications below.
            _availableFeatureBranches = CreateItems();
            OnPropertyChanged(nameof(AvailableFeatureBranches));
            OnPropertyChanged(nameof(FeatureBranchSelectionAvailable));
        }

        public void Dispose()
        {
            // Without this, the service would keep calling into a disposed view model.
            _featureBranchService.FeatureBranchesChanged -= OnFeatureBranchesChanged;
        }
    }
}

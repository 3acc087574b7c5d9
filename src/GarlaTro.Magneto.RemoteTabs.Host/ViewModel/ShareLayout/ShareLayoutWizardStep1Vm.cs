/*
 * Keeps the select-all flag, the individual window boxes and the Next button consistent. Setting
 * AllWindowsSelected pushes the value down to every box. A change to a single box arrives through
 * ChangeSelectedWindowsCommand, which recomputes the flag from the boxes. Every path ends in
 * OnSelectionStateChanged, so Next is enabled only while the step is not loading and at least one
 * box is checked.
 */
using System;
using System.Linq;
using System.Windows.Input;
using BrariVan.Common;
using GarlaTro.Magneto.UI.Flyout;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel.ShareLayout
{
    /// <summary>
    /// First step of the layout-sharing wizard: the user checks the running windows to share.
    /// Next hands the checked windows on and waits (Loading) for the link; Cancel closes the wizard.
    /// </summary>
    internal sealed class ShareLayoutWizardStep1Vm : NotificationModel, IShareLayoutWizardStep1Vm
    {
        private static readonly Guid NextGuid = Guid.Parse("{5C1F0B7E-3D52-4B8A-9E61-2A7D4C9F1E03}");
        private static readonly Guid SelectAllGuid = Guid.Parse("{8E4A6D21-7B90-4F3C-A5E2-6C1D9B0F4A87}");

        private bool _allWindowsSelected;
        private bool _loading;

        public ShareLayoutWizardStep1Vm(LayoutWindowCheckBoxViewModel[] runningWindows, Action next, Action cancel)
        {
            RunningWindows = runningWindows;
            // Computed from the boxes as given. An empty array makes All true, so select-all
            // starts checked while Next stays disabled.
            _allWindowsSelected = runningWindows.All(w => w.IsChecked);

            // Toggles the flag. For example, with two of three boxes checked the flag is false, so
            // a click checks all three.
            SelectAllCommand = new FlyoutGenericContentAction(SelectAllGuid, "Select all", new DelegateCommand(() => AllWindowsSelected = !AllWindowsSelected));
            // The checkbox view must execute this after each box change, because the boxes' own
            // PropertyChanged is not observed here.
            ChangeSelectedWindowsCommand = new DelegateCommand(OnSelectedWindowsChanged);
            NextCommand = new FlyoutGenericContentAction(NextGuid, "Next", new DelegateCommand(next, () => NextButtonEnabledState), true);
            CancelCommand = new FlyoutGenericContentAction(FlyoutResult.Cancel.Key, "Cancel", new DelegateCommand(cancel));
        }

        public bool AllWindowsSelected
        {
            get { return _allWindowsSelected; }
            set
            {
                // Every box is written even when the flag did not change, so writing the same
                // value brings any differing boxes back into line.
                UpdateProperty(() => AllWindowsSelected, ref _allWindowsSelected, value);
                foreach (LayoutWindowCheckBoxViewModel window in RunningWindows)
                {
                    window.IsChecked = value;
                }

                OnSelectionStateChanged();
            }
        }

        public LayoutWindowCheckBoxViewModel[] RunningWindows { get; }

        public bool Loading
        {
            get { return _loading; }
            set
            {
                // Loading leaves the boxes alone and affects only the Next state.
                if (UpdateProperty(() => Loading, ref _loading, value))
                {
                    OnSelectionStateChanged();
                }
            }
        }

        public bool NextButtonEnabledState => !Loading && RunningWindows.Any(w => w.IsChecked);

        public FlyoutGenericContentAction SelectAllCommand { get; }

        public ICommand ChangeSelectedWindowsCommand { get; }

        public FlyoutGenericContentAction NextCommand { get; }

        public FlyoutGenericContentAction CancelCommand { get; }

        private void OnSelectedWindowsChanged()
        {
            // Uses UpdateProperty directly rather than the setter. The setter would push the
            // computed value back down, and when not all boxes are checked it would uncheck every
            // one of them.
            UpdateProperty(() => AllWindowsSelected, ref _allWindowsSelected, RunningWindows.All(w => w.IsChecked));
            OnSelectionStateChanged();
        }

        private void OnSelectionStateChanged()
        {
            // The command cannot watch the boxes or Loading itself, so both the property and
            // CanExecute are re-announced here.
            RaisePropertyChanged(() => NextButtonEnabledState);
            ((DelegateCommand)NextCommand.Command).RaiseCanExecuteChanged();
        }
    }
}

/*
 * First share-layout wizard step. The user selects running windows through check boxes or a
 * select-all toggle. Loading and the next-button state control when the user can continue.
 */
using System.Windows.Input;
using GarlaTro.Magneto.UI.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel.ShareLayout
{
    internal interface IShareLayoutWizardStep1Vm
    {
        bool AllWindowsSelected { get; set; }

        /// <summary>
        /// Uses the concrete LayoutWindowCheckBoxViewModel type rather than its interface.
        /// </summary>
        LayoutWindowCheckBoxViewModel[] RunningWindows { get; }

        bool Loading { get; set; }

        bool NextButtonEnabledState { get; }

        /// <summary>
        /// The select-all, next and cancel actions are concrete FlyoutGenericContentAction
        /// instances. Changing the selected windows uses a plain ICommand.
        /// </summary>
        FlyoutGenericContentAction SelectAllCommand { get; }

        ICommand ChangeSelectedWindowsCommand { get; }

        FlyoutGenericContentAction NextCommand { get; }
        FlyoutGenericContentAction CancelCommand { get; }

    }
}

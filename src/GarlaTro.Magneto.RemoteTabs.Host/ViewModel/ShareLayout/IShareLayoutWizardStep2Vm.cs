/*
 * Second share-layout wizard step. It shows the generated link and the selected windows, and
 * offers copy-to-clipboard and email commands. Back and finish actions move between steps. Error
 * handlers can be added.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel.ShareLayout
{
    internal interface IShareLayoutWizardStep2Vm
    {
        IFlyoutGenericContentAction BackCommand { get; }
        IFlyoutGenericContentAction FinishCommand { get; }
        ICommand CopyLinkToClipboardCommand { get; }
        ICommand SendViaEmailCommand { get; }
        string LinkUrl { get; set; }
        /// <summary>
        /// The selected window keys are held as a HashSet, so each key appears at most once.
        /// </summary>
        HashSet<UiKey> SelectedWindowKeys { get; set; }
        List<ISelectedWindowInfo> SelectedWindows { get; set; }
        bool IsWindowListExpanded { get; set; }
        /// <summary>
        /// Read-only flag that reports when an email is being prepared.
        /// </summary>
        bool PreparingEmail { get; }

        void AddErrorHandler(Action onError);
    }
}

/*
 * View model contract for the close-layout flyout. It extends the layout-name flyout with
 * validation, an empty-layout flag, and the remember-my-choice option whose result is a
 * DontAskExitChoice. It also adds discard and save-and-exit actions, plus an optional extra
 * content block.
 */
using System.ComponentModel;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    internal interface ICloseLayoutFlyoutVm : IChangeLayoutNameFlyout
    {
        bool ValidationVisiable { get; }
        bool IsEmptyLayout { get; }
        /// <summary>
        /// RememberChoice is writable, while DontAskExitChoice is read-only, so the view sets the
        /// checkbox and the exit code reads the resulting choice.
        /// </summary>
        bool RememberChoice { get; set; }
        bool DontAskVisibility { get; }
        string DontAskText { get; }
        DontAskExitChoice DontAskExitChoice { get; }
        string Description { get; set; }

        IFlyoutGenericContentAction DiscardCommand { get; }
        IFlyoutGenericContentAction SaveAndExitCommand { get; }
        /// <summary>
        /// The check and uncheck actions give the remember option separate commands for each
        /// direction.
        /// </summary>
        IFlyoutGenericContentAction CheckMyChoiceCommand { get; }
        IFlyoutGenericContentAction UnCheckMyChoiceCommand { get; }

        IFlyoutContent AdditionalContent { get; }
    }
}

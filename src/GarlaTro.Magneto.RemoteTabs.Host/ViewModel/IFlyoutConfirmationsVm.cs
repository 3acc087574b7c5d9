/*
 * Flyout content that lists area-before-close results and offers a command to bring an item's
 * window to the front. It also provides header text.
 */
using System.Collections.Generic;
using System.Windows.Input;
using GarlaTro.Magneto.RemoteTabs.Host.Model;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    public interface IFlyoutConfirmationsVm:IFlyoutContent
    {
        IEnumerable<AreaBeforeCloseResult> Confirmations { get; }
        ICommand BringToFrontCommand { get; }
        string HeaderText { get; }
    }
}

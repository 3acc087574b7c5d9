/*
 * Describes a flyout for saving a window under an editable title, offering save, cancel and
 * discard actions along with read-only description text.
 */
using System.ComponentModel;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    internal interface IWindowSaveAsFlyoutVm : IFlyoutContentWithActions
    {
        string WindowTitle { get; set; }

        /// <summary>
        /// Nested content hosted inside the flyout, separate from its action commands.
        /// </summary>
        IFlyoutContent FlyoutContent { get; }

        IFlyoutGenericContentAction CancelCommand { get; }
        IFlyoutGenericContentAction SaveCommand { get; }
        /// <summary>
        /// Closes without saving.
        /// </summary>
        IFlyoutGenericContentAction DiscardCommand { get; }
        string Description { get; }
    }
}

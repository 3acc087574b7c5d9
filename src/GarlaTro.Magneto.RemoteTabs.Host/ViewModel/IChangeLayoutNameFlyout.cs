/*
 * Declares the contract shared by flyouts that edit a layout name: an editable name with a maximum
 * length, a title, and cancel and apply actions.
 */
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    internal interface IChangeLayoutNameFlyout : IFlyoutContentWithActions
    {
        string LayoutName { get; set; }
        /// <summary>
        /// The longest layout name the flyout accepts.
        /// </summary>
        int MaxNameLength { get; }
        IFlyoutGenericContentAction CancelCommand { get; }
        IFlyoutGenericContentAction ApplyCommand { get; }
        string FlyoutTitle { get; }
    }
}

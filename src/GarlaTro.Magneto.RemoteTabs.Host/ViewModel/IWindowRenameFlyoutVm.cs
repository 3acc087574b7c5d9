/*
 * Window rename flyout contract. It has an editable title, cancel and apply actions, and conflict
 * data for when a title is not unique.
 */
using System.Windows;
using System.Windows.Controls;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    internal interface IWindowRenameFlyoutVm : IFlyoutContentWithActions
    {
        string WindowTitle { get; set; }
        /// <summary>
        /// NotUniqueWindowTitle and HasConflict report a clash with an existing window title so the
        /// view can show it.
        /// </summary>
        string NotUniqueWindowTitle { get; }
        IFlyoutGenericContentAction CancelCommand { get; }
        IFlyoutGenericContentAction ApplyCommand { get; }
        bool HasConflict { get; }
    }
}

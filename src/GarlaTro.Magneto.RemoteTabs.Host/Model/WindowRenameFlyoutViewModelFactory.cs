/*
 * Builds the flyout view model for renaming a window, pairing the given rename view model and
 * title with an icon taken from the application's resources.
 */
using System.Windows;
using System.Windows.Shapes;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;
using GarlaTro.Magneto.UI.Flyout;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal class WindowRenameFlyoutViewModelFactory : IWindowRenameFlyoutViewModelFactory
    {
        public IFlyoutViewModel CreateWindowRenameFlyout(IWindowRenameFlyoutVm windowRenameViewModel, string title)
        {
            // The icon is looked up in Application.Current resources on every call, since the
            // property does not cache it.
            return new FlyoutViewModel(title,
                ContextHelpIcon,
                windowRenameViewModel,
                405,
                true);
        }

        /// <summary>
        /// Throws InvalidCastException if the resource is not a Shape.
        /// </summary>
        private static Shape ContextHelpIcon => (Shape)System.Windows.Application.Current.Resources["ContextHelpIcon"];
    }
}

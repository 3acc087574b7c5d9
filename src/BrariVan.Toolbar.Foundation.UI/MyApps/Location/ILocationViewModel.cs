using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.Location
{
    /// <summary>
    /// One location row of an app in Location Settings.
    /// </summary>
    public interface ILocationViewModel
    {
        string Name { get; }
        bool IsDefault { get; }
        bool IsEditable { get; }
        /// <summary>
        /// Makes this location the app's default.
        /// </summary>
        ICommand ChangeDefaultLocationCommand { get; }

        /// <summary>
        /// Opens dialog where user can edit location name and switch to this location.
        /// This command is disabled for predefined locations, since it does not make 
        /// sense to allow the user to edit this.
        /// </summary>
        ICommand EditLocationCommand { get; }

        /// <summary>
        /// Deletes current location
        /// </summary>
        ICommand DeleteLocationCommand { get; }


        /// <summary>
        /// Deletes current location without asking for confirmation
        /// </summary>
        ICommand DeleteLocationWithoutConfirmationCommand { get; }
    }
}

using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.CustomLocation
{
    /// <summary>
    ///  Creates view model for the dialog where user can add or edit a row in Location Settings datagrid
    /// </summary>
    internal interface ILocationDialogViewModelFactory
    {
        /// <summary>
        /// Creates an empty dialog for a new location of the app.
        /// </summary>
        ILocationDialogViewModel CreateNew(IToolbarApp toolbarApp);
        /// <summary>
        /// Creates the dialog prefilled with an existing location for editing.
        /// </summary>
        ILocationDialogViewModel CreateEdit(IToolbarApp toolbarApp, AppLocation location);
    }
}

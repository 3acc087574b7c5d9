/*
 * Creates the login selection view model from the required authentication and its provider, or
 * returns the current one.
 */
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LoginSelection
{
    public interface ILoginSelectionViewModelFactory
    {

        /// <summary>
        /// prevLoginType is optional and defaults to null.
        /// </summary>
        ILoginSelectionViewModel Create(RequiredAuthentication requiredAuthentication,
            IRequiredAuthenticationProvider requiredAuthenticationProvider, LoginType? prevLoginType = null);

        ILoginSelectionViewModel GetCurrentLoginSelectionViewModel();
    }
}

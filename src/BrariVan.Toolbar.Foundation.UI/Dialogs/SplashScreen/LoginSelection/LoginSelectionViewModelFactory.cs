/*
 * Creates login selection view models and remembers the last one created, so other code can reach
 * it through GetCurrentLoginSelectionViewModel.
 */
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LoginSelection;

internal class LoginSelectionViewModelFactory : ILoginSelectionViewModelFactory
{
    private ILoginSelectionViewModel _loginSelectionViewModel;
    
    public ILoginSelectionViewModel Create(RequiredAuthentication requiredAuthentication, IRequiredAuthenticationProvider requiredAuthenticationProvider, LoginType? prevLoginType = null)
    {
        return _loginSelectionViewModel = new LoginSelectionViewModel(requiredAuthentication, requiredAuthenticationProvider, prevLoginType);
    }

    /// <summary>
    /// Returns null until Create has run; each Create replaces the remembered instance.
    /// </summary>
    public ILoginSelectionViewModel GetCurrentLoginSelectionViewModel()
    {
        return _loginSelectionViewModel;
    }
}

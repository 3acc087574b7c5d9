namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.PasswordLoginForm
{
    /// <summary>
    /// Sign-in form for a password or a Digipass code.
    /// </summary>
    internal interface IPasswordLoginFormViewModel : ILoginFormViewModel
    {
    }
}

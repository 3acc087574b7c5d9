namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen
{
    /// <summary>
    /// The catch-all tile for users who don't know their department; picking it opens the general
    /// contacts.
    /// </summary>
    public interface IUnknownDepartment : IDepartment
    {
    }
}

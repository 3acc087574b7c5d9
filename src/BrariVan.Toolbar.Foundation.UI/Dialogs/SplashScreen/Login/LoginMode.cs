/*
 * Whether a login workflow runs as the primary login or a secondary one.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    public enum LoginMode
    {
        Primary,
        Secondary
    }
}

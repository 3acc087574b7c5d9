/*
 * Minimal contract for anything shown inside the splash screen: it can be closed.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen
{
    public interface ISplashScreenContent
    {
        void Close();
    }
}

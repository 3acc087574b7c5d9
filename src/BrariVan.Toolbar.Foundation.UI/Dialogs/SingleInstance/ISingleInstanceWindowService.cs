/*
 * Shows and closes one window for splash-screen-style content of type T, set up either by optional
 * settings or by a title.
 */
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SingleInstance
{
    public interface ISingleInstanceWindowService<T> where T : ISplashScreenContent
    {
        void Show(T content, SplashScreenSettings settings = null);

        void Show(T content, string title);

        void Close();
    }
}

/*
 * Creates splash progress state in one of two ways: for launching one app, from a progress
 * description, a login mode and the app, or preset for the full or the lite toolbar startup.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;

namespace BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress
{
    public interface ISplashScreenProgressViewModelFactory
    {
        ISplashScreenProgressViewModel Create(ProgressInfo progressInfo, LoginMode loginMode, ILaunchable app);
        ISplashScreenProgressViewModel CreateToolbarStartupProgress();
        ISplashScreenProgressViewModel CreateLiteStartupProgress();
    }
}

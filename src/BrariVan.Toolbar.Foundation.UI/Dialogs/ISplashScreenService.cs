/*
 * Contract that shows a splash screen, optionally with initial content and settings, and returns
 * its window view model.
 */
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	public interface ISplashScreenService
	{
		ISplashScreenWindowViewModel ShowSplashScreen(ISplashScreenContent initialContent = null, SplashScreenSettings settings = null);
	}
}

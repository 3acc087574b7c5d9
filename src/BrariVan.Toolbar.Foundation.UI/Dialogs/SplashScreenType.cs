/*
 * Splash window styles passed to IWindowFactory.CreateSplashScreenWindow: Default or DialogLike.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	public enum SplashScreenType
	{
		Default,
		DialogLike
	}
}

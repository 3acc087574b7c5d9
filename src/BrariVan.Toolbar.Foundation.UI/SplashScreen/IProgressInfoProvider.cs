/*
 * Supplies the progress descriptions for the full toolbar startup and for the lite startup.
 */
using BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress;

namespace BrariVan.Toolbar.Foundation.UI.SplashScreen
{
    public interface IProgressInfoProvider
    {
        ProgressInfo GetToolbarStartupProgressInfo();
        ProgressInfo GetLiteStartupProgressInfo();
    }
}

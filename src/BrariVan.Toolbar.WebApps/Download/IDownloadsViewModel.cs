/*
 * Groups one previewer and one display view model behind a single ISplashScreenContent.
 */
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;

namespace BrariVan.Toolbar.WebApps.Download {
    public interface IDownloadsViewModel : ISplashScreenContent {
        IDownloadPreviewer PreviewViewModel { get; }
        IDownloadDisplay DisplayViewModel { get; }
    }
}

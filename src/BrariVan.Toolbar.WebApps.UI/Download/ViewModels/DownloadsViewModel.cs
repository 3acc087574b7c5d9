/*
 * Groups the download preview and download list view models so a view can bind to both. Close
 * shuts them together: preview first, then display, skipping either one that is null.
 */
using BrariVan.Toolbar.Foundation.UI;
using BrariVan.Toolbar.WebApps.Download;

namespace BrariVan.Toolbar.WebApps.UI.Download.ViewModels
{
    public class DownloadsViewModel : ViewModelBase, IDownloadsViewModel
    {
        public IDownloadPreviewer PreviewViewModel { get; }
        public IDownloadDisplay DisplayViewModel { get; }

        public DownloadsViewModel(IDownloadPreviewer previewViewModel, IDownloadDisplay displayViewModel)
        {
            PreviewViewModel = previewViewModel;
            DisplayViewModel = displayViewModel;
        }

        public void Close()
        {
            PreviewViewModel?.Close();
            DisplayViewModel?.Close();
        }
    }
}

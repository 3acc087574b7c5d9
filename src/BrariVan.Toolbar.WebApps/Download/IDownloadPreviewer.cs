/*
 * Declares a download preview step that also extends ISplashScreenContent. Downloads are previewed
 * or removed one DownloadInfo at a time. Save requests reach the owner through setter-only
 * callbacks that carry a target path or file name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;

namespace BrariVan.Toolbar.WebApps.Download {
    public interface IDownloadPreviewer : ISplashScreenContent {
        void PreviewDownload(DownloadInfo download);
        void RemoveDownload(DownloadInfo download);

        Action<IEnumerable<DownloadInfo>, string> SaveAllCallback { set; }
        Action<DownloadInfo, string> SaveCallback { set; }
        Action<DownloadInfo> OpenCallback { set; }
        Action<DownloadInfo> CancelCallback { set; }
        
        IEnumerable<DownloadInfo> Downloads { get; }
        
        ICommand SaveAllCommand { get; }
        ICommand SaveAsCommand { get; }
        ICommand OpenCommand { get; }
        ICommand CancelCommand { get; }
        ICommand CancelAllCommand { get; }

        void SaveAll(string path);
        void Save(DownloadInfo download, string fileName);

        /// <summary>
        /// Nullable, so the total size can be reported as unknown.
        /// </summary>
        long? TotalBytes { get; }
        int Count { get; }
    }
}

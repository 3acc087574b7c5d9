/*
 * Declares a download list that extends ISplashScreenContent. Downloads are added and removed one
 * DownloadInfo at a time. Setter-only callbacks let the owner supply what cancel, show, open,
 * remove, delete and clear actually do, and the matching ICommand properties expose those actions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;

namespace BrariVan.Toolbar.WebApps.Download {
    public interface IDownloadDisplay : ISplashScreenContent {
        void AddDownload(DownloadInfo download);
        void RemoveDownload(DownloadInfo download);

        /// <summary>
        /// Setter-only: the interface gives no way to read a callback back once it is set.
        /// </summary>
        Action<DownloadInfo> CancelCallback { set; }
        Action<DownloadInfo> ShowFileCallback { set; }
        Action<DownloadInfo> OpenFileCallback { set; }
        Action<DownloadInfo> RemoveFromHistoryCallback { set; }
        Action<DownloadInfo> DeleteFileCallback { set; }
        Action ClearDownloadHistoryCallback { set; }

        IEnumerable<DownloadInfo> Downloads { get; }
        
        ICommand CancelCommand { get; }
        ICommand ShowFileCommand { get; }
        ICommand OpenCommand { get; }
        ICommand RemoveCommand { get; }
        ICommand DeleteFileCommand { get; }
        ICommand ClearDownloadHistoryCommand { get; }

        void ClearDownloadHistory();
    }
}

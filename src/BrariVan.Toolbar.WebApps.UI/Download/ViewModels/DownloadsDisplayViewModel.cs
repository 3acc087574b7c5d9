/*
 * Backs the downloads list view: an observable list of DownloadInfo items, newest first, plus
 * commands to cancel, show, open, remove, delete and clear history. Each command handler only
 * forwards to a callback property that the owner assigns, so the real work happens outside this
 * class. AddDownload, RemoveDownload and ClearDownloadHistory can be called from any thread. They
 * make their list changes synchronously on the application dispatcher, because the list is bound
 * to the UI. Every list change raises a property change for DownloadsCount.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.WebApps.Download;
using BrariVan.Toolbar.Foundation.Logging;

namespace BrariVan.Toolbar.WebApps.UI.Download.ViewModels
{
    public class DownloadsDisplayViewModel : ViewModelBase, IDownloadDisplay
    {
        public DownloadsDisplayViewModel()
        {
            CancelCommand = new ActionCommand<DownloadInfo>(CancelCommandHandler);
            ShowFileCommand = new ActionCommand<DownloadInfo>(ShowFileCommandHandler);
            OpenCommand = new ActionCommand<DownloadInfo>(OpenCommandHandler);
            RemoveCommand = new ActionCommand<DownloadInfo>(RemoveCommandHandler);
            DeleteFileCommand = new ActionCommand<DownloadInfo>(DeleteFileCommandHandler);
            ClearDownloadHistoryCommand = new ActionCommand(ClearDownloadHistoryCommandHandler);

            // ObservableCollection only reports item changes, so the count binding is refreshed
            // here on each add, remove or clear.
            _downloads.CollectionChanged += (sender, args) => { OnPropertyChanged(nameof(DownloadsCount)); };
        }

        public IEnumerable<DownloadInfo> Downloads => _downloads;

        public ICommand CancelCommand { get; }

        public ICommand ShowFileCommand { get; }

        public ICommand OpenCommand { get; }

        public ICommand RemoveCommand { get; }

        public ICommand ClearDownloadHistoryCommand { get; }

        public ICommand DeleteFileCommand { get; }

        public int DownloadsCount => _downloads.Count;

        /// <summary>
        /// Changed only inside dispatcher calls, so bindings see the changes on the UI thread.
        /// </summary>
        private readonly ObservableCollection<DownloadInfo> _downloads = new ObservableCollection<DownloadInfo>();

        private Action<DownloadInfo> _cancelCallback;
        private Action<DownloadInfo> _showFileCallback;
        private Action<DownloadInfo> _openFileCallback;
        private Action<DownloadInfo> _removeFromHistoryCallback;
        private Action _clearDownloadHistoryCallback;
        private Action<DownloadInfo> _deleteFileCallback;

        public Action<DownloadInfo> CancelCallback
        {
            get => _cancelCallback;
            set
            {
                // Skipping equal values avoids raising PropertyChanged when the same delegate is
                // assigned again. The other callback setters follow the same pattern.
                if (Equals(value, _cancelCallback)) return;
                _cancelCallback = value;
                OnPropertyChanged();
            }
        }

        public Action<DownloadInfo> ShowFileCallback
        {
            get => _showFileCallback;
            set
            {
                if (Equals(value, _showFileCallback)) return;
                _showFileCallback = value;
                OnPropertyChanged();
            }
        }

        public Action<DownloadInfo> OpenFileCallback
        {
            get => _openFileCallback;
            set
            {
                if (Equals(value, _openFileCallback)) return;
                _openFileCallback = value;
                OnPropertyChanged();
            }
        }

        public Action<DownloadInfo> RemoveFromHistoryCallback
        {
            get => _removeFromHistoryCallback;
            set
            {
                if (Equals(value, _removeFromHistoryCallback)) return;
                _removeFromHistoryCallback = value;
                OnPropertyChanged();
            }
        }

        public Action ClearDownloadHistoryCallback
        {
            get => _clearDownloadHistoryCallback;
            set
            {
                if (Equals(value, _clearDownloadHistoryCallback)) return;
                _clearDownloadHistoryCallback = value;
                OnPropertyChanged();
            }
        }

        public Action<DownloadInfo> DeleteFileCallback
        {
            get => _deleteFileCallback;
            set
            {
                if (Equals(value, _deleteFileCallback)) return;
                _deleteFileCallback = value;
                OnPropertyChanged();
            }
        }

        public void AddDownload(DownloadInfo download)
        {
            // Invoke blocks the caller until the UI thread has made the change. A download already
            // in the list, by the collection's equality check, is ignored, so repeated adds do not
            // duplicate rows. New downloads go to index 0 to keep the newest first.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (_downloads.Contains(download))
                    return;

                _downloads.Insert(0, download);
            });
        }

        public void RemoveDownload(DownloadInfo download)
        {
            // A download that is not in the list leaves the list unchanged; the boolean from
            // Remove is dropped.
            Application.Current.Dispatcher.Invoke(() => { return _downloads.Remove(download); });
        }

        public void ClearDownloadHistory()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Walking backwards keeps the indexes not yet visited valid after RemoveAt. For
                // statuses [Complete, other, Failed] it removes index 2, keeps index 1 and removes
                // index 0, leaving only the other one. Downloads in any status except Failed or
                // Complete stay.
                for (var index = _downloads.Count - 1; index >= 0; index--)
                {
                    var download = _downloads[index];
                    if (download.Status == DownloadStatus.Failed || download.Status == DownloadStatus.Complete)
                        _downloads.RemoveAt(index);
                }
            });
        }

        /// <summary>
        /// A null parameter from the binding is ignored. Otherwise the callback runs directly, so
        /// CancelCallback must be assigned before the command can fire. The other item handlers
        /// work the same way with their own callbacks.
        /// </summary>
        private void CancelCommandHandler(DownloadInfo download)
        {
            // The context from CreateCorrelationIdContext stays open while the callback runs and
            // is disposed when the handler returns.
            using (LogContextExtensions.CreateCorrelationIdContext("DownloadsDisplayViewModel.CancelCommandHandler"))
            {
                if (download == null)
                    return;

                CancelCallback(download);
            }
        }

        private void ShowFileCommandHandler(DownloadInfo download)
        {
            using (LogContextExtensions.CreateCorrelationIdContext("DownloadsDisplayViewModel.ShowFileCommandHandler"))
            {
                if (download == null)
                    return;

                ShowFileCallback(download);
            }
        }

        private void OpenCommandHandler(DownloadInfo download)
        {
            using (LogContextExtensions.CreateCorrelationIdContext("DownloadsDisplayViewModel.OpenCommandHandler"))
            {
                if (download == null)
                    return;

                OpenFileCallback(download);
            }
        }

        private void RemoveCommandHandler(DownloadInfo download)
        {
            using (LogContextExtensions.CreateCorrelationIdContext("DownloadsDisplayViewModel.RemoveCommandHandler"))
            {
                if (download == null)
                    return;

                RemoveFromHistoryCallback(download);
            }
        }

        private void ClearDownloadHistoryCommandHandler()
        {
            using (LogContextExtensions.CreateCorrelationIdContext("DownloadsDisplayViewModel.ClearDownloadHistoryCommandHandler"))
            {
                // The callback is invoked without a null check, so it must be set first.
                ClearDownloadHistoryCallback();
            }
        }

        private void DeleteFileCommandHandler(DownloadInfo download)
        {
            using (LogContextExtensions.CreateCorrelationIdContext("DownloadsDisplayViewModel.DeleteFileCommandHandler"))
            {
                if (download == null)
                    return;

                DeleteFileCallback(download);
            }
        }

        /// <summary>
        /// Nothing to release; DownloadsViewModel.Close reaches this through IDownloadDisplay.
        /// </summary>
        public void Close()
        {
        }
    }
}

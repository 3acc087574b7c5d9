/*
 * Holds pending downloads in an observable collection. Changes are marshalled onto the WPF
 * dispatcher, and Count and TotalBytes are re-raised on every collection change. Commands run the
 * owner-assigned callbacks at execution time, so the callbacks must be set before any command
 * fires. Save commands first show a folder picker that starts in the user's Downloads folder, and
 * do nothing if the user does not confirm.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.WebApps.Download;
using BrariVan.Toolbar.WebApps.UI.Download.Dialogs;

namespace BrariVan.Toolbar.WebApps.UI.Download.ViewModels
{
    /// <summary>
    /// Incoming downloads waiting for the user to save, open or cancel them. Saving asks for a
    /// folder; the chosen path goes to the callbacks that the owner assigns.
    /// </summary>
    public class DownloadPreviewViewModel : ViewModelBase, IDownloadPreviewer
    {
        private readonly IFolderSelectDialogProvider _folderSelectDialogProvider;
        /// <summary>
        /// Modified only through Dispatcher.Invoke in PreviewDownload and RemoveDownload, so
        /// changes and their change events happen on the UI thread.
        /// </summary>
        private readonly ObservableCollection<DownloadInfo> _downloads = new ObservableCollection<DownloadInfo>();

        public DownloadPreviewViewModel(IFolderSelectDialogProvider folderSelectDialogProvider)
        {
            _folderSelectDialogProvider = folderSelectDialogProvider;
            SaveAllCommand = new ActionCommand(() => SelectFolder(SaveAll));
            // A null suggested name becomes an empty string. Path.Combine then returns just the
            // folder, so Save gets the folder path itself.
            SaveAsCommand = new ActionCommand<DownloadInfo>(d => SelectFolder(folder => Save(d, Path.Combine(folder, d.SuggestedFileName ?? string.Empty))));
            // The lambdas read the callback properties when they run, so assigning a callback
            // after construction takes effect. One still unset when its command fires makes the
            // call throw.
            OpenCommand = new ActionCommand<DownloadInfo>(d => OpenCallback(d));
            CancelCommand = new ActionCommand<DownloadInfo>(d => CancelCallback(d));
            // ToList takes a snapshot, so a cancel callback that removes items from the collection
            // cannot break the loop over it.
            CancelAllCommand = new ActionCommand(() => _downloads.ToList().ForEach(d => CancelCallback(d)));
            // Any add, remove or clear re-raises both derived properties, so bindings recompute
            // them.
            _downloads.CollectionChanged += (sender, args) =>
            {
                OnPropertyChanged(nameof(Count));
                OnPropertyChanged(nameof(TotalBytes));
            };
        }

        /// <summary>
        /// Setters are public and getters private, so the owner supplies the behaviour and only
        /// this class invokes it.
        /// </summary>
        public Action<IEnumerable<DownloadInfo>, string> SaveAllCallback { private get; set; }
        public Action<DownloadInfo, string> SaveCallback { private get; set; }
        public Action<DownloadInfo> OpenCallback { private get; set; }
        public Action<DownloadInfo> CancelCallback { private get; set; }

        public IEnumerable<DownloadInfo> Downloads => _downloads;

        public ICommand SaveAllCommand { get; }
        public ICommand SaveAsCommand { get; }
        public ICommand OpenCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand CancelAllCommand { get; }

        /// <summary>
        /// If any item's size is unknown the total is null. Sizes 100 and 250 give 350. An empty
        /// collection gives 0, because Any is false and Sum over nothing is 0.
        /// </summary>
        public long? TotalBytes => _downloads.Any(d => d.TotalBytes == null) ? (long?)null : _downloads.Sum(d => d.TotalBytes.Value);

        public int Count => _downloads.Count;

        public void PreviewDownload(DownloadInfo download)
        {
            // Invoke blocks the caller until the UI thread has run the change. Contains keeps the
            // same item from being listed twice.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (!_downloads.Contains(download))
                    _downloads.Add(download);
            });
        }

        public void RemoveDownload(DownloadInfo download)
        {
            Application.Current.Dispatcher.Invoke(() => _downloads.Remove(download));
        }

        public void SaveAll(string path)
        {
            // The callback gets a copy of the current items. Nothing is removed here, so any
            // removal is left to the callback's owner.
            SaveAllCallback(_downloads.ToList(), path);
        }

        public void Save(DownloadInfo download, string fileName)
        {
            SaveCallback(download, fileName);
        }

        public void Close()
        {
        }

        private void SelectFolder(Action<string> onSelected)
        {
            // Built from the user profile path plus "Downloads". It only sets where the picker
            // starts.
            var downloadsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
            var result = _folderSelectDialogProvider.Show(downloadsFolder, "Save downloads to");
            // When the dialog is not confirmed the callback is never called, so a save command
            // then has no effect.
            if (result.Result)
                onSelected(result.FileName);
        }
    }
}

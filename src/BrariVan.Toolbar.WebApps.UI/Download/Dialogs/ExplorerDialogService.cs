/*
 * Shows the save-file and choose-folder dialogs for downloads. The save dialog starts from a
 * suggested path, split into directory, file name and extension. When the registry has a
 * description for that extension, the dialog's filter list gets an extra entry at the front. The
 * folder dialog is handed straight to the injected folder provider. Both return a ShowDialogResult
 * with whether the user confirmed and the chosen path.
 */
using System;
using System.IO;
using Common.Logging;
using Microsoft.Win32;
using BrariVan.Toolbar.Foundation.WinRegistry;
using BrariVan.Toolbar.Foundation.IO;

namespace BrariVan.Toolbar.WebApps.UI.Download.Dialogs
{
    public class ExplorerDialogService : IExplorerDialogService
    {
        private readonly IWinRegistryService _winRegistryService;
        private readonly IFolderSelectDialogProvider _folderSelectDialogProvider;
        private readonly IPathService _pathService;
        private static readonly ILog Log = LogManager.GetLogger<ExplorerDialogService>();

        public ExplorerDialogService(IWinRegistryService winRegistryService, IFolderSelectDialogProvider folderSelectDialogProvider, IPathService pathService)
        {
            _winRegistryService = winRegistryService;
            _folderSelectDialogProvider = folderSelectDialogProvider;
            _pathService = pathService;
        }

        /// <summary>
        /// Looks the extension up in HKEY_CLASSES_ROOT, reads that key's default value as a class
        /// name, then returns the default value of the class key. It returns null when the
        /// extension key or its default value is missing. Any exception while opening the keys is
        /// logged as a warning and also gives null.
        /// </summary>
        private string GetExtensionDescription(string extension)
        {
            IWinRegistryKey key = null;

            try
            {
                var extKey = _winRegistryService.OpenRegistryKey(Registry.ClassesRoot, extension, false);
                var extDefaultValue = extKey?.GetDefaultValue();
                if (extDefaultValue == null) return null;
                key = _winRegistryService.OpenRegistryKey(Registry.ClassesRoot, extDefaultValue, false);
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }

            return key?.GetDefaultValue();
        }

        public ShowDialogResult ShowSaveFileDialog(string suggestedFilePath, bool allowLongPaths = false)
        {
            var suggestedFileExtension = Path.GetExtension(suggestedFilePath);
            var directoryFullName = _pathService.GetDirectoryName(suggestedFilePath);
            var fileName = Path.GetFileName(suggestedFilePath);

            // ReSharper disable once StringLiteralTypo
            var wildCardFilter = @"All files (*.*)|*.*";
            if (!string.IsNullOrEmpty(suggestedFileExtension))
            {
                var extensionDescription = GetExtensionDescription(suggestedFileExtension);
                if (extensionDescription != null)
                {
                    var primaryFilter = extensionDescription + @" (*" + suggestedFileExtension + @")";
                    // If the description is Text Document and the extension is .txt, the filter
                    // becomes Text Document (*.txt)|*.txt|All files (*.*)|*.*, so the typed entry
                    // comes first and is selected by default.
                    wildCardFilter = primaryFilter + @"|*" + suggestedFileExtension + @"|" + wildCardFilter;
                }
            }

            // Name validation is turned off when long paths are allowed.
            var filePathDialog = new SaveFileDialog
            {
                InitialDirectory = directoryFullName,
                FileName = fileName,
                DefaultExt = suggestedFileExtension,
                Filter = wildCardFilter,
                ValidateNames = !allowLongPaths
            };

            var result = filePathDialog.ShowDialog();

            // ShowDialog returns a nullable bool, so only an explicit true counts as confirmed.
            // FileName is returned either way, so callers must check Result.
            return new ShowDialogResult(result == true, filePathDialog.FileName);
        }

        public ShowDialogResult ShowChooseFolderDialog(string suggestedFilePath, IntPtr windowHandle)
        {
            // The suggested path is passed as the initial directory, under a fixed title.
            return _folderSelectDialogProvider.Show(suggestedFilePath, @"Save files", windowHandle);
        }
    }
}

/*
 * Picks a folder with a modern dialog provider and falls back to the XP-style FolderBrowserDialog.
 * The fallback is chosen up front on Windows versions whose major number is below 6. It is also
 * chosen, for the rest of the instance's life, once the modern provider throws. ShowDialogResult
 * carries the outcome and the selected path back to callers.
 */
using System;
using System.Windows.Forms;
using Common.Logging;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.WebApps.UI.Download.Dialogs
{
    [ManualRegistration]
    public class FolderSelectDialogProvider : IFolderSelectDialogProvider
    {
        private readonly ModernFolderSelectDialogProvider _modernFolderSelectDialogProvider;
        private readonly XpFolderSelectDialogProvider _xpFolderSelectDialogProvider;
        private bool _useFallbackDialogStrategy;
        private ILog Log = LogManager.GetLogger<FolderSelectDialogProvider>();

        public FolderSelectDialogProvider()
        {
            _useFallbackDialogStrategy = Environment.OSVersion.Version.Major < 6;
            _xpFolderSelectDialogProvider = new XpFolderSelectDialogProvider();
            _modernFolderSelectDialogProvider = new ModernFolderSelectDialogProvider();
        }
        
        public ShowDialogResult Show(string initialDirectory, string title)
        {
            // A zero handle means no owner window is passed on.
            return Show(initialDirectory, title, IntPtr.Zero);
        }

        /// <summary>
        /// An exception from the modern provider is logged, and the same call carries on with the
        /// fallback. An exception from the fallback is not caught.
        /// </summary>
        public ShowDialogResult Show(string initialDirectory, string title, IntPtr hWndOwner)
        {
            if (!_useFallbackDialogStrategy)
            {
                try
                {
                    return _modernFolderSelectDialogProvider.Show(initialDirectory, title, hWndOwner);
                }
                catch (Exception e)
                {
                    Log.Error("Failed to create modern dialog, try fallback", e);
                    // This stays set, so later calls skip the modern provider.
                    _useFallbackDialogStrategy = true;
                }
            }

            return _xpFolderSelectDialogProvider.Show(initialDirectory, title, hWndOwner);
        }
    }
    
    public class ShowDialogResult
    {
        public bool Result { get; }
        public string FileName { get; }

        public ShowDialogResult(bool result, string fileName)
        {
            Result = result;
            FileName = fileName;
        }
    }
}

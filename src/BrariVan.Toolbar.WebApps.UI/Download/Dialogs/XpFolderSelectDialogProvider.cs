/*
 * Shows a WinForms FolderBrowserDialog owned by a raw window handle, wrapped so WinForms accepts
 * it as an IWin32Window.
 */
using System;
using System.Windows;

namespace BrariVan.Toolbar.WebApps.UI.Download.Dialogs
{
    public class XpFolderSelectDialogProvider
    {
        private class WindowWrapper : System.Windows.Forms.IWin32Window
        {
            public WindowWrapper(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }

        public ShowDialogResult Show(string initialDirectory, string title, IntPtr ownerHandle)
        {
            var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = title,
                SelectedPath = initialDirectory,
                ShowNewFolderButton = false
            };
            
            using (folderBrowserDialog)
            {
                // Only DialogResult.OK counts as confirmed. SelectedPath is returned either way,
                // and the dialog is disposed after it is read.
                var result = folderBrowserDialog.ShowDialog(new WindowWrapper(ownerHandle)) == System.Windows.Forms.DialogResult.OK;
                return new ShowDialogResult(result, folderBrowserDialog.SelectedPath);
            }
        }
    }
}

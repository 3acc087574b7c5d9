/*
 * Contract for folder pickers, with and without an owner window handle.
 */
using System;

namespace BrariVan.Toolbar.WebApps.UI.Download.Dialogs
{
    public interface IFolderSelectDialogProvider
    {
        ShowDialogResult Show(string initialDirectory, string title, IntPtr ownerHandle);
        ShowDialogResult Show(string initialDirectory, string title);
    }
}

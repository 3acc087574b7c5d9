/*
 * Contract for showing the save-file and choose-folder dialogs, each returning a ShowDialogResult.
 */
using System;

namespace BrariVan.Toolbar.WebApps.UI.Download.Dialogs
{
    public interface IExplorerDialogService
    {
        ShowDialogResult ShowSaveFileDialog(string suggestedFilePath, bool allowLongPaths = false);
        ShowDialogResult ShowChooseFolderDialog(string suggestedFilePath, IntPtr windowHandle);
    }
}

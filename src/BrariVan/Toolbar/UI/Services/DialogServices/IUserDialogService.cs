using D = System.Diagnostics;
using BrariVan.Toolbar.Foundation.UI.Windows;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;

namespace BrariVan.Toolbar.UI.Services.DialogServices
{
    /// <summary>
    /// Utility service related to caller notifications.
    /// </summary>
    public interface IUserDialogService
    {
        /// <summary>
        /// open save as dialog for user where he/she can choose the new file name and location
        /// </summary>
        /// <param name="desiredFileName">initial file name suggested</param>
        /// <param name="chosenFileName">chosen file name from dialog</param>
        /// <returns>True if chosed new file name and clicked on "Save", False if file name is same as old file name,
        /// null if dialog was cancelled</returns>
        bool? ChoseNewFileName(string desiredFileName, out string chosenFileName);
    }
}

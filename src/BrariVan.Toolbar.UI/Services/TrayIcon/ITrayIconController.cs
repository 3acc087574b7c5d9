/*
 * Tray icon controller: context menu item view models, closing, tooltip updates, and toasts with
 * or without a title, each toast resolving to a ToastResult.
 */
using BrariVan.Toolbar.UI.Screens.MainWindow.Settings;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services.TrayIcon
{
    public interface ITrayIconController
    {
        IEnumerable<IMenuItemViewModel> ContextMenuItems { get; }
        void Close();
        Task<ToastResult> Toast(string message);
        Task<ToastResult> Toast(string title, string message);
        Task SetToolTip(string toolTip);
    }
}

/*
 * Tray icon contract: close, a toast resolving to a ToastResult, tooltip updates, and a
 * double-click event.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services.TrayIcon
{
    public interface IToolbarTrayIcon
    {
        void Close();
        Task<ToastResult> Toast(string title, string message);
        Task SetToolTip(string toolTip);
        event Action TrayMouseDoubleClick;
    }
}

/*
 * Builds a tray icon controller around the given toolbar tray icon.
 */
namespace BrariVan.Toolbar.UI.Services.TrayIcon
{
    internal interface ITrayIconControllerFactory
    {
        ITrayIconController Create(IToolbarTrayIcon toolbarTrayIcon);
    }
}

/*
 * Tray icon service set up by Initialize with a non-null main window events service.
 */
using BrariVan.Toolbar.UI.Framework.MainWindow;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.UI.Services.TrayIcon
{
    public interface IToolbarTrayIconService
    {
        void Initialize([NotNull]
        IMainWindowEventsService mainWindowEvents);
    }
}

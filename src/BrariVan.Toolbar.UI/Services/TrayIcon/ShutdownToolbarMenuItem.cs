/*
 * Adds a tray context-menu entry that shuts the toolbar down after asking for confirmation. Its
 * command ignores the modifier keys it receives and calls the lazily resolved shutdown service, so
 * that service is only created when the entry is first used.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.UI.Screens.MainWindow.Settings;

namespace BrariVan.Toolbar.UI.Services.TrayIcon;

internal class ShutdownToolbarMenuItem : BaseCogMenuItemViewModel
{
    private readonly Lazy<IShutdownService> _shutdownServiceFactory;
    private readonly AwaitableActionCommand<ModifierKeys> _command;

    public ShutdownToolbarMenuItem(Lazy<IShutdownService> shutdownServiceFactory)
    {
        _shutdownServiceFactory = shutdownServiceFactory;
        _command = new AwaitableActionCommand<ModifierKeys>(_ => Shutdown());

        Text = "Exit LanriTia";
    }

    private async Task Shutdown()
    {
        // The confirmation flow is started through TaskHelper.RunOnThreadPool and awaited, so the
        // command's task lasts until the shutdown call finishes.
        await TaskHelper.RunOnThreadPool(() => _shutdownServiceFactory.Value.ShutdownWithConfirmationAsync(ShutdownReason.ShutdownFromToolbarTrayMenu, ShutdownMethod.Standard));
    }

    public override IAsyncCommand<ModifierKeys> Command => _command;
}

/*
 * Opens the proxy settings dialog, either on its own or over an owner dialog, and the awaitable
 * overloads return a boolean. GetCurrent returns the open dialog, or null when none is open.
 */
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.Proxy;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.Services.Proxy
{
    public interface IProxySettingsService
    {
        Task<bool> ShowProxySettingsDialog(bool restartRequired);
        Task<bool> ShowProxySettingsDialog(IDialogViewModel ownerDialog);
        void ShowProxySettings();
        IProxySettingsDialogViewModel? GetCurrent();
    }
}

/*
 * Proxy settings dialog contract. It has bound fields for the proxy type, host, port and optional
 * credentials, plus apply, cancel and connection test commands and embedded client diagnostics.
 */
using System.Security;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.Proxy {
  public interface IProxySettingsDialogViewModel : IDialogViewModel {
    IClientDiagnosticsDialogViewModel ClientDiagnostics { get; }
    IAsyncCommand ApplyCommand { get; }
    /// <summary>
    /// Write-only: callers can set it, but the interface gives no way to read it back.
    /// </summary>
    bool RestartRequired { set; }
    ICommand CancelCommand { get; }
    ICommand TestConnectionCommand { get; }
    bool IsBusy { get; }

    ProxySettingsType Type { get; set;  }

    string Host { get; set; }
    string Port { get; set; }

    bool UseCredential { get; set; }
    string UserName { get; set; }
    /// <summary>
    /// The password is held as a SecureString rather than a plain string.
    /// </summary>
    SecureString Password { get; set; }
    string Domain { get; set; }
  }
}

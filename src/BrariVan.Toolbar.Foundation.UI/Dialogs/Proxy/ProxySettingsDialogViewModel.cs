/*
 * The constructor stores its services, builds the commands and starts Load without awaiting it.
 * Load fills the editable fields from the saved settings while IsBusy keeps Apply disabled. Apply
 * and TestConnection both go through BuildSettings, which checks the fields and returns null with
 * a message in Error when they fail. Apply then saves the settings, configures the process proxy,
 * closes the dialog, and restarts only if RestartRequired was set beforehand. TestConnection
 * passes the settings to the diagnostics view model without saving them.
 */
using System;
using System.Net;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Foundation.Model.Proxy;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using BrariVan.Toolbar.Model.RestartService;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.Proxy
{
    /// <summary>
    /// The proxy settings dialog: it opens on the saved settings; Apply saves the edited settings,
    /// makes them the process's proxy and closes with true, then restarts the toolbar when the
    /// caller said applying needs it; a failed save shows the save error; Cancel closes with false; Test connection runs the embedded
    /// diagnostics with the edited settings, unsaved. A manual proxy needs a host and a port from
    /// 1 to 65535; otherwise Apply and Test only set Error.
    /// </summary>
    [ManualRegistration]
    internal class ProxySettingsDialogViewModel : DialogViewModelBase, IProxySettingsDialogViewModel
    {
        private readonly IProxySettingsRepository _proxySettingsRepository;
        private readonly IProxyConfigurator _proxyConfigurator;
        private readonly Lazy<IRestartToolbarService> _restartToolbarService;
        private readonly Func<IUserMessageService> _userMessageServiceFactory;
        private ProxySettingsType _type;
        private string _host;
        private string _port;
        private bool _useCredential;
        private string _userName;
        /// <summary>
        /// Kept as a SecureString from loading to building the credential; this class never turns
        /// it into plain text.
        /// </summary>
        private SecureString _password;
        private string _domain;
        private string _error;
        private bool _isBusy;
        /// <summary>
        /// Set by the caller through RestartRequired before Apply; it has no getter.
        /// </summary>
        private bool _restartRequired;

        public ProxySettingsDialogViewModel(IProxySettingsRepository proxySettingsRepository, IProxyConfigurator proxyConfigurator,
            Lazy<IRestartToolbarService> restartToolbarService, Func<IUserMessageService> userMessageServiceFactory,
            IClientDiagnosticsDialogViewModel clientDiagnostics)
        {
            _proxySettingsRepository = proxySettingsRepository;
            _proxyConfigurator = proxyConfigurator;
            _restartToolbarService = restartToolbarService;
            _userMessageServiceFactory = userMessageServiceFactory;
            ClientDiagnostics = clientDiagnostics;
            ApplyCommand = new AwaitableActionCommand(Apply, () => !IsBusy);
            CancelCommand = new ActionCommand(() => Close(false));
            TestConnectionCommand = new AwaitableActionCommand(TestConnection, () => !IsBusy);
            // A constructor cannot await, so the load task goes to TaskHelper.IgnoreAwait together
            // with the log and a message.
            TaskHelper.IgnoreAwait(Load(), Log, "Failed to load the proxy settings");
        }

        public override string Title => "Proxy Settings";

        public IClientDiagnosticsDialogViewModel ClientDiagnostics { get; }

        public IAsyncCommand ApplyCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand TestConnectionCommand { get; }

        public bool RestartRequired
        {
            set => _restartRequired = value;
        }

        public bool IsBusy
        {
            get => _isBusy;
            private set
            {
                if (value == _isBusy) return;
                _isBusy = value;
                OnPropertyChanged();
                // Apply's enabled state depends on IsBusy, so its command is told to query it
                // again.
                ApplyCommand.RaiseCanExecuteChanged();
            }
        }

        public string Error
        {
            get => _error;
            private set
            {
                if (value == _error) return;
                _error = value;
                OnPropertyChanged();
            }
        }

        public ProxySettingsType Type
        {
            get => _type;
            set { if (value == _type) return; _type = value; OnPropertyChanged(); }
        }

        public string Host
        {
            get => _host;
            set { if (value == _host) return; _host = value; OnPropertyChanged(); }
        }

        public string Port
        {
            get => _port;
            set { if (value == _port) return; _port = value; OnPropertyChanged(); }
        }

        public bool UseCredential
        {
            get => _useCredential;
            set { if (value == _useCredential) return; _useCredential = value; OnPropertyChanged(); }
        }

        public string UserName
        {
            get => _userName;
            set { if (value == _userName) return; _userName = value; OnPropertyChanged(); }
        }

        public SecureString Password
        {
            get => _password;
            // There is no equality check, so every assignment notifies.
            set { _password = value; OnPropertyChanged(); }
        }

        public string Domain
        {
            get => _domain;
            set { if (value == _domain) return; _domain = value; OnPropertyChanged(); }
        }

        private async Task Load()
        {
            // While loading, commands whose predicates test IsBusy report that they cannot run.
            IsBusy = true;
            try
            {
                var saved = await _proxySettingsRepository.LoadProxySettingsAsync();
                Type = saved.Type;
                var address = saved.Details?.Address;
                Host = address?.Host;
                // With no saved address, Host and Port are null, which BuildSettings rejects for a
                // manual proxy.
                Port = address?.Port.ToString();
                var credential = saved.Details?.Credential;
                // The checkbox follows whether a credential was saved, and the credential fields
                // are filled either way, null when there is none.
                UseCredential = credential != null;
                UserName = credential?.UserName;
                Domain = credential?.Domain;
                Password = credential?.SecurePassword;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The edited settings, or null (with Error set) when a manual proxy lacks a valid host or
        /// port. Every type carries details, as the repository saves them for each type.
        /// </summary>
        private ProxySettings BuildSettings()
        {
            // For non-manual types the host, port and credential fields are not read.
            if (Type != ProxySettingsType.Manual)
                return new ProxySettings(Type, new ProxyDetails(null, null));

            if (string.IsNullOrWhiteSpace(Host))
            {
                Error = "Enter the proxy host.";
                return null;
            }

            // Example: "8080" passes, while "0", "65536" or "80a" fail.
            if (!int.TryParse(Port, out var port) || port < 1 || port > 65535)
            {
                Error = "Enter a proxy port from 1 to 65535.";
                return null;
            }

            Uri address;
            try
            {
                // UriBuilder defaults the scheme to http, so a host with port 8080 gives an http
                // URI on port 8080. A host it cannot accept throws UriFormatException.
                address = new UriBuilder { Host = Host.Trim(), Port = port }.Uri;
            }
            catch (UriFormatException)
            {
                Error = "The proxy host is not valid.";
                return null;
            }

            // A credential without a password gets an empty SecureString.
            var credential = UseCredential ? new NetworkCredential(UserName, Password ?? new SecureString(), Domain) : null;
            // Error is cleared only when a manual proxy passes every check.
            Error = null;
            return new ProxySettings(ProxySettingsType.Manual, new ProxyDetails(address, credential));
        }

        private async Task Apply()
        {
            var settings = BuildSettings();
            // Invalid input stops here, before IsBusy is set, and leaves only Error changed.
            if (settings == null)
                return;

            IsBusy = true;
            try
            {
                // Saving comes first, so a failed save leaves the process proxy as it was.
                await _proxySettingsRepository.SaveProxySettingsAsync(settings);
                _proxyConfigurator.Configure(settings);
                // The dialog closes with true before any restart, and a restart runs only after
                // the settings are saved and applied.
                Close(true);
                if (_restartRequired)
                    await _restartToolbarService.Value.RestartAsync(ShutdownReason.RestartAfterUserChangedProxySettings, false);
            }
            catch (Exception e)
            {
                // A failure in the save, the configuration or the restart is logged and reported
                // as a save error; the dialog is already closed when a restart fails.
                Log.Error("Failed to apply the proxy settings", e);
                await _userMessageServiceFactory().Show(UserMessageType.ErrorOnSaveProxySettings);
            }
            finally
            {
                // Runs on success and failure alike, so Apply is enabled again.
                IsBusy = false;
            }
        }

        private async Task TestConnection()
        {
            var settings = BuildSettings();
            if (settings == null)
                return;

            // The settings go only to the diagnostics; nothing is saved and the process proxy is
            // not changed.
            await ClientDiagnostics.CheckConnectivity(settings);
        }
    }
}

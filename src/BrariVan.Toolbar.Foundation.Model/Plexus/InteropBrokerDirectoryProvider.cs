/*
 * Resolves the file system paths the interop broker uses. Every path is a Lazy computed on first
 * access. Most sit under a per-user working directory for PlexusBroker in app data, while the log
 * and synapse metadata directories come straight from the toolbar directories provider.
 */
using System;
using System.IO;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.Plexus {
    [ManualRegistration]
    internal sealed class InteropBrokerDirectoryProvider : IInteropBrokerDirectoryProvider {
        const string MetadataDirName = "metadata";
        const string MetadataZipFileName = "metadata.zip";
        const string ServerSettingsDirName = "servers";
        const string WebSocketServerSettingsDirName = "ws-v1";
        const string WebSocketSecureServerSettingsDirName = "wss-v1";
        const string NamedPipeServerSettingsDirName = "np-v1";
        const string AddressFileName = "address";
        const string BrokerProcessLockFileName = "plexus-interop-broker-lock";

        readonly Lazy<string> _workingDir;
        readonly Lazy<string> _metadataDir;
        readonly Lazy<string> _synapseMetadataDir;
        readonly Lazy<string> _metadataZipFile;
        readonly Lazy<string> _logDir;
        readonly Lazy<string> _webSocketAddressFile;
        readonly Lazy<string> _webSocketSecureAddressFile;
        readonly Lazy<string> _namedPipeServerAddressFile;
        readonly Lazy<string> _brokerProcessLockFile;

        public InteropBrokerDirectoryProvider(IToolbarContext toolbarContext, IToolbarDirectoriesProvider toolbarDirectoriesProvider) {
            // Being lazy, the user name is read only when a path under WorkingDir is first
            // requested, and that result then stays fixed for this instance.
            _workingDir = new Lazy<string>(() => toolbarDirectoriesProvider.GetAppDataDirectory(toolbarContext.UserNameAfterFirstAuthentication,"PlexusBroker"));
            // Dependent paths read WorkingDir, forcing _workingDir first; Lazy's default
            // thread-safe mode runs each factory at most once even under concurrent first access.
            _metadataDir = new Lazy<string>(() => Path.Combine(WorkingDir, MetadataDirName));
            _synapseMetadataDir = new Lazy<string>(() => toolbarDirectoriesProvider.SynapseMetadataDirectory);
            _metadataZipFile = new Lazy<string>(() => Path.Combine(WorkingDir, MetadataZipFileName));
            _logDir = new Lazy<string>(() => toolbarDirectoriesProvider.GetAppLogDirectory("PlexusBroker"));
            // Server address files follow WorkingDir/servers/<transport>/address with ws-v1,
            // wss-v1 or np-v1 as the transport folder, e.g. WorkingDir\servers\ws-v1\address for
            // WebSocket.
            _webSocketAddressFile = new Lazy<string>(() => Path.Combine(WorkingDir, ServerSettingsDirName, WebSocketServerSettingsDirName, AddressFileName));
            _webSocketSecureAddressFile = new Lazy<string>(() => Path.Combine(WorkingDir, ServerSettingsDirName, WebSocketSecureServerSettingsDirName, AddressFileName));
            _namedPipeServerAddressFile = new Lazy<string>(() => Path.Combine(WorkingDir, ServerSettingsDirName, NamedPipeServerSettingsDirName, AddressFileName));
            // The lock file sits directly in WorkingDir, beside metadata and metadata.zip, not
            // under servers.
            _brokerProcessLockFile = new Lazy<string>(() => Path.Combine(WorkingDir, BrokerProcessLockFileName));
        }

        public string NamedPipeServerAddressFile => _namedPipeServerAddressFile.Value;
        public string WorkingDir => _workingDir.Value;
        public string MetadataDir => _metadataDir.Value;
        public string SynapseMetadataDir => _synapseMetadataDir.Value;
        public string MetadataZipFile => _metadataZipFile.Value;
        public string BrokerProcessLockFile => _brokerProcessLockFile.Value;
        public string LogDir => _logDir.Value;
        public string WebSocketServerAddressFile => _webSocketAddressFile.Value;
        public string WebSocketSecureServerAddressFile => _webSocketSecureAddressFile.Value;
    }
}

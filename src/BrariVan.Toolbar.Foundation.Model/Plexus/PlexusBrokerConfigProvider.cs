/*
 * Supplies the settings the Plexus broker process is launched with. Directories and the Synapse
 * endpoint are passed straight through from injected settings. The environment variables are built
 * once, on first read, by a lazy factory. That factory downloads a certificate blob and a JSON
 * config over HTTP and writes the blob to a new file under the toolbar's temp directory. It then
 * combines that file's path and the password from the JSON with the process id, log directory, key
 * storage flags and broker feature bits. The TLS 1.2 override is added only when the features
 * provider asks for it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model.Synapse;
using Plexus;
using LogManager = Common.Logging.LogManager;

namespace BrariVan.Toolbar.Foundation.Model.Plexus
{
    [ManualRegistration]
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class PlexusBrokerConfigProvider : IPlexusBrokerConfigProvider
    {
        /// <summary>
        /// Passed to the broker as the enum's integer value, not its name.
        /// </summary>
        private const X509KeyStorageFlags PlexusKeyStorageFlags = X509KeyStorageFlags.MachineKeySet;

        private static readonly ILog Log = LogManager.GetLogger<PlexusBrokerConfigProvider>();

        private readonly IInteropBrokerDirectoryProvider _interopBrokerDirectoryProvider;
        private readonly ISynapseSettings _synapseSettings;
        private readonly IPlexusBrokerFeaturesProvider _featuresProvider;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        /// <summary>
        /// The result is built on the first read of EnvironmentVariablesForPlexusBroker and then
        /// reused, so later reads see the same certificate path and password. With the default Lazy
        /// mode, an exception thrown by the factory is cached and rethrown on every later read.
        /// </summary>
        private readonly Lazy<IDictionary<string, string>> _environmentVariablesForPlexusBroker;

        public string SynapseMetadataDirectory => _interopBrokerDirectoryProvider.SynapseMetadataDir;

        public string BrokerWorkingDir => _interopBrokerDirectoryProvider.WorkingDir;

        public IDictionary<string, string> EnvironmentVariablesForPlexusBroker => _environmentVariablesForPlexusBroker.Value;

        public string SynapseEndpoint => _synapseSettings.SynapseEndpoint;

        public PlexusBrokerConfigProvider(IInteropBrokerDirectoryProvider interopBrokerDirectoryProvider,
            ISynapseSettings synapseSettings,
            IPlexusBrokerFeaturesProvider featuresProvider,
            IHttpClientFactory httpClientFactory,
            IToolbarDirectoriesProvider toolbarDirectoriesProvider)
        {
            _interopBrokerDirectoryProvider = interopBrokerDirectoryProvider;
            _synapseSettings = synapseSettings;
            _featuresProvider = featuresProvider;
            _httpClientFactory = httpClientFactory;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _environmentVariablesForPlexusBroker = new Lazy<IDictionary<string, string>>(GetEnvironmentVariablesForPlexusBroker);
        }

        private IDictionary<string, string> GetEnvironmentVariablesForPlexusBroker()
        {
            // Runs synchronously: each async HTTP call is blocked on with
            // GetAwaiter().GetResult(), so the first reader of the property waits for both
            // downloads.
            var httpClient = _httpClientFactory.Create(RequestOption.EnableKeepAlive, RequestOption.TimeoutIs40Sec, RequestOption.EnableRetry);
            var certUrl = new Uri("/tbws/api/download/PLEXUS_CONFIG/GLOBAL/active.zip/blob.bin", UriKind.Relative);
            var certPasswordUrl = new Uri("/tbws/api/download/PLEXUS_CONFIG/GLOBAL/active.zip/config.json", UriKind.Relative);
            // A fresh GUID file name on each build keeps certificate files from colliding in the
            // shared temp directory.
            var certificatePath = Path.Combine(_toolbarDirectoriesProvider.RootTempDirectory, Guid.NewGuid().ToString());

            var certResponse = httpClient.GetAsync(certUrl).GetAwaiter().GetResult();
            // A non-success status throws here, before any bytes are written to the certificate
            // path.
            certResponse.EnsureSuccessStatusCode();
            var bytes = certResponse.ReadAsByteArrayAsync().GetAwaiter().GetResult();
            File.WriteAllBytes(certificatePath, bytes);

            var certPasswordResponse = httpClient.GetAsync(certPasswordUrl).GetAwaiter().GetResult();
            certPasswordResponse.EnsureSuccessStatusCode();
            // A null body or a missing property2 falls back to an empty password rather than
            // failing.
            var certificatePassword = certPasswordResponse.ReadContentAsAsync<PlexusConfig>().GetAwaiter().GetResult()?.property2 ?? string.Empty;

            // Enum values are sent as integers. The features entry holds the combined
            // BrokerFeatures bits, so the broker receives the OR of IdValidation and Wss for
            // whichever of them are on.
            var environmentVariables = new Dictionary<string, string>
            {
                {"PLEXUS_PARENT_PROCESS_ID", Process.GetCurrentProcess().Id.ToString()},
                {"PLEXUS_BROKER_LOG_DIR", _interopBrokerDirectoryProvider.LogDir},
                {"PLEXUS_CERTIFICATE_PATH", certificatePath},
                {"PLEXUS_CERTIFICATE_PASSWORD", certificatePassword}, 
                {"PLEXUS_CERTIFICATE_KEY_STORAGE_FLAGS", ((int) PlexusKeyStorageFlags).ToString()}, 
                {"PLEXUS_BROKER_FEATURES", ((int) _featuresProvider.Features).ToString()},
            };

            // Evaluated only once here because the dictionary is cached. The key is absent unless
            // the flag or command-line switch asks for TLS 1.2, and its value is the enum name
            // "Tls12".
            if (_featuresProvider.ForceTls12())
            {
                environmentVariables["PLEXUS_SSL_PROTOCOLS"] = SslProtocols.Tls12.ToString();
            }

            return environmentVariables;
        }
        
        /// <summary>
        /// Shape of the downloaded JSON; only property2 is read, and it is used as the certificate
        /// password.
        /// </summary>
        private class PlexusConfig
        {
            public string property2 { get; set; }
        }
    }
}

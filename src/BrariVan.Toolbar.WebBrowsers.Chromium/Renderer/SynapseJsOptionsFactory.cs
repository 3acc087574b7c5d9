/*
 * Builds Synapse JS options for each browser from settings resolved by browser identifier, and
 * supplies each browser's application instance id once that browser reports its configuration.
 * Create looks up the settings and attaches a deferred instance-id factory. OnBrowserConnected
 * stores the AppConfigurationResponseMessage in an awaitable dictionary, and the factory awaits
 * that stored entry for the same identifier, so options can be created before the configuration
 * message arrives.
 */
namespace BrariVan.Toolbar.WebBrowsers.Chromium.Renderer
{
    using System;
    using System.Threading.Tasks;

    using global::BrariVan.Synapse.WebBrowser;

    using BrariVan.Toolbar.Foundation.Collections;
    using BrariVan.Toolbar.WebBrowsers.Chromium.Common;

    using SynapseJsOptions = global::BrariVan.Synapse.WebBrowser.SynapseJsOptions;

    /// <summary>
    /// Provides synapse settings for each browser.
    /// Valid for main renderer process only (browser thread).
    /// </summary>
    public sealed class SynapseJsOptionsFactory : ISynapseJsOptionsFactorySafe, ISynapseJsOptionsFactory, ISynapseJsOptionsFactorySync
    {
        public SynapseJsOptionsFactory(string endpoint, string metadataDir, TimeSpan defaultActionTimeout)
            : this(new SynapseSettings(metadataDir, endpoint, defaultActionTimeout))
        {
        }

        /// <summary>
        /// Every browser identifier resolves to this same settings instance.
        /// </summary>
        public SynapseJsOptionsFactory(SynapseSettings synapseSettings)
            : this(_ => synapseSettings)
        {
        }

        public SynapseJsOptionsFactory(Func<int, SynapseSettings> synapseSettingsResolver)
        {
            _synapseSettingsResolver = synapseSettingsResolver;
        }
        
        public ISynapseJsOptions Create(int identifier)
        {
            var synapseSettings = _synapseSettingsResolver(identifier);
            // A null from the resolver means no options for this browser, so Create returns null
            // instead of building options.
            if (synapseSettings == null)
                return null;

            return new SynapseJsOptions(synapseSettings.Endpoint,
                                        synapseSettings.MetadataDir,
                                        appInstanceIdFactory: () => GetApplicationInstanceId(identifier),
                                        connectionTimeout: ConnectionTimeout,
                                        defaultInvocationTimeout: synapseSettings.ActionTimeout);
        }

        public void OnBrowserConnected(int identifier, AppConfigurationResponseMessage connectionMessage)
        {
            // The key must be the same identifier later passed to Create, because
            // GetApplicationInstanceId looks the entry up by that id.
            _browserAppConfigurations.SetValue(identifier, connectionMessage);
        }

        private async Task<string> GetApplicationInstanceId(int cefBrowserId)
        {
            // Awaits the dictionary entry stored for this browser id, then takes only the instance
            // id from the stored message.
            var value = await _browserAppConfigurations.GetValue(cefBrowserId);
            return value.ApplicationInstanceId;
        }

        private readonly AwaitableDictionary<int, AppConfigurationResponseMessage> _browserAppConfigurations =
           new AwaitableDictionary<int, AppConfigurationResponseMessage>();

        /// <summary>
        /// A fixed 30-second connection timeout goes to every options instance, separate from the
        /// per-action timeout taken from SynapseSettings.
        /// </summary>
        private static readonly TimeSpan ConnectionTimeout = TimeSpan.FromSeconds(30);
        
        private readonly Func<int, SynapseSettings> _synapseSettingsResolver;
    }
}

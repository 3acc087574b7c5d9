/*
 * Implements both Synapse options factory interfaces with members that do nothing.
 */
using BrariVan.Synapse.WebBrowser;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    public sealed class NopSynapseJsOptionsFactory : ISynapseJsOptionsFactorySafe, ISynapseJsOptionsFactorySync
    {
        /// <summary>
        /// Returns null for every identifier, so callers get no options object.
        /// </summary>
        public ISynapseJsOptions Create(int identifier)
        {
            return null;
        }

        public void OnBrowserConnected(int identifier, AppConfigurationResponseMessage connectionMessage)
        {
        }
    }
}

/*
 * Immutable settings for the JS bridge: the endpoint, the metadata directory, and two timeouts
 * that fall back to defaults when null is passed. The app instance id is not stored; it is
 * produced by a caller-supplied async factory.
 */
using System;
using System.Threading.Tasks;

using Common.Logging;


namespace BrariVan.Synapse.WebBrowser
{
    public sealed class SynapseJsOptions : ISynapseJsOptions
    {
        /// <summary>
        /// Used when the constructor gets null for connectionTimeout.
        /// </summary>
        private static readonly TimeSpan DefaultConnectionTimeout = TimeSpan.FromSeconds(20);
        /// <summary>
        /// Used when the constructor gets null for defaultInvocationTimeout, which is exposed as
        /// DefaultActionTimeout.
        /// </summary>
        private static readonly TimeSpan DefaultInvocationTimeout = TimeSpan.FromMinutes(5);

        /// <summary>
        /// Called on every GetAppInstanceId; the result is never cached here.
        /// </summary>
        private readonly Func<Task<string>> _appInstanceIdFactory;

        public SynapseJsOptions(string endpoint, string metadataDirectory, Func<Task<string>> appInstanceIdFactory,
                                TimeSpan? connectionTimeout = null, TimeSpan? defaultInvocationTimeout = null)
        {
            this.Endpoint = endpoint;
            this.MetadataDirectory = metadataDirectory;
            // For example, passing null gives 20 seconds, while an explicit TimeSpan.Zero is kept
            // as zero.
            this.ConnectionTimeout = connectionTimeout ?? DefaultConnectionTimeout;
            this.DefaultActionTimeout = defaultInvocationTimeout ?? DefaultInvocationTimeout;

            _appInstanceIdFactory = appInstanceIdFactory;
        }

        public string Endpoint { get; }

        public string MetadataDirectory { get; }

        public TimeSpan ConnectionTimeout { get; }

        public TimeSpan DefaultActionTimeout { get; }


        public Task<string> GetAppInstanceId()
        {
            return _appInstanceIdFactory();
        }

        /// <summary>
        /// Lists the four stored settings; the app instance id factory is left out.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(Endpoint)}: {this.Endpoint}, {nameof(MetadataDirectory)}: {this.MetadataDirectory}, {nameof(ConnectionTimeout)}: {this.ConnectionTimeout}, {nameof(DefaultActionTimeout)}: {this.DefaultActionTimeout}";
        }
    }
}

/*
 * Builds Synapse connections from an endpoint fixed when the factory is made, either from a given
 * string or from the process command line. Every Connect overload checks its arguments, then
 * creates a fresh ConnectionFactory for that endpoint and awaits its Connect with an
 * UntypedClientConfig made from the login and, when given, the action host object. The overloads
 * differ only in whether a timeout goes to the ConnectionFactory constructor or a cancellation
 * token goes to its Connect call.
 */
namespace BrariVan.Synapse.Client
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Common.Logging;
    using Internal;
    using JetBrains.Annotations;
    using Untyped;

    /// <summary>
    /// Marked obsolete, so callers get a compiler warning pointing them at ConnectionFactory; since
    /// the constructor is private, instances come only from the static Create methods.
    /// </summary>
    [Obsolete("Will be removed in the next major version. Please use class ConnectionFactory from assembly BrariVan.Synapse.Client assembly to create connections to Synapse")]
    internal sealed class SynapseClientFactory : ISynapseClientFactory
    {
        private static readonly ILog Log = LogManager.GetCurrentClassLogger();

        private readonly Endpoint _endpoint;

        private SynapseClientFactory(Endpoint endpoint)
        {
            _endpoint = endpoint;
        }

        public static ISynapseClientFactory Create(string endpoint)
        {
            // Rejects null before the string is turned into an Endpoint through the implicit
            // conversion used by the constructor call below.
            if (endpoint == null) { throw new ArgumentNullException("endpoint"); }

            Log.DebugFormat("Creating Synapse client factory using provided endpoint '{0}'", endpoint);
            return new SynapseClientFactory(endpoint);
        }

        public static ISynapseClientFactory CreateUsingCommandLineArguments()
        {
            Log.DebugFormat("Initializing Synapse client factory using command line arguments");
            // The endpoint is resolved once here and stored, so later connections reuse it rather
            // than rereading the command line.
            return new SynapseClientFactory(Endpoint.FromCommandLine());
        }

        [NotNull, ItemNotNull]
        public async Task<ISynapseClient> Connect(ApplicationReference login, object actionHostObj, CancellationToken cancellationToken)
        {
            // Because the method is async, these exceptions are not thrown at the call but stored
            // in the returned Task and surface when it is awaited.
            if (login == null) { throw new ArgumentNullException("login"); }
            if (actionHostObj == null) { throw new ArgumentNullException("actionHostObj"); }

            return await new ConnectionFactory(_endpoint).Connect(new UntypedClientConfig(login, actionHostObj), cancellationToken);
        }

        [NotNull, ItemNotNull]
        public async Task<ISynapseClient> Connect(ApplicationReference login, object actionHostObj, TimeSpan timeout)
        {
            if (login == null) { throw new ArgumentNullException("login"); }
            if (actionHostObj == null) { throw new ArgumentNullException("actionHostObj"); }

            // The timeout is handed to the ConnectionFactory constructor rather than to its
            // Connect call.
            return await new ConnectionFactory(_endpoint, timeout).Connect(new UntypedClientConfig(login, actionHostObj));
        }

        [NotNull, ItemNotNull]
        public async Task<ISynapseClient> Connect(ApplicationReference login, object actionHostObj)
        {
            if (login == null) { throw new ArgumentNullException("login"); }
            if (actionHostObj == null) { throw new ArgumentNullException("actionHostObj"); }

            return await new ConnectionFactory(_endpoint).Connect(new UntypedClientConfig(login, actionHostObj));
        }

        [NotNull, ItemNotNull]
        public async Task<ISynapseClient> Connect(ApplicationReference login, CancellationToken cancellationToken)
        {
            if (login == null) { throw new ArgumentNullException("login"); }

            return await new ConnectionFactory(_endpoint).Connect(new UntypedClientConfig(login), cancellationToken);
        }

        [NotNull, ItemNotNull]
        public async Task<ISynapseClient> Connect(ApplicationReference login, TimeSpan timeout)
        {
            if (login == null) { throw new ArgumentNullException("login"); }

            return await new ConnectionFactory(_endpoint, timeout).Connect(new UntypedClientConfig(login));
        }

        [NotNull, ItemNotNull]
        public async Task<ISynapseClient> Connect(ApplicationReference login)
        {
            if (login == null) { throw new ArgumentNullException("login"); }

            return await new ConnectionFactory(_endpoint).Connect(new UntypedClientConfig(login));
        }
    }
}

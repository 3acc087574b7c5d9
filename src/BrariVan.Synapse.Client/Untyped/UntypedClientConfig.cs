/*
 * Client configuration whose interface type is ISynapseClient and whose implementation type is
 * UntypedSynapseClient, with an optional action host object.
 */
using BrariVan.Synapse.Client.Internal;

namespace BrariVan.Synapse.Client.Untyped
{
    public sealed class UntypedClientConfig : ClientConfig<ISynapseClient, UntypedClientConfig>
    {
        /// <summary>
        /// Passes a null host, which gives an ActionHost with no actions.
        /// </summary>
        public UntypedClientConfig(ApplicationReference login)
            : base(new ClientOptions(typeof(ISynapseClient), typeof(UntypedSynapseClient), login, null))
        {}

        public UntypedClientConfig(ApplicationReference login, object actionHost)
            : base(new ClientOptions(typeof(ISynapseClient), typeof(UntypedSynapseClient), login, actionHost))
        {}

        /// <summary>
        /// Uses the given options as they stand, without fixing the types.
        /// </summary>
        internal UntypedClientConfig(ClientOptions options) : base(options)
        {
        }
    }
}

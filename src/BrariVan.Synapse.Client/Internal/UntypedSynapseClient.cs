/*
 * Exposes an ISynapseClient through ClientBase, adding no members.
 */
namespace BrariVan.Synapse.Client.Internal
{
    internal sealed class UntypedSynapseClient : ClientBase
    {
        public UntypedSynapseClient(ISynapseClient synapseClient)
            : base(synapseClient)
        {}
    }
}

/*
 * Adds no members to ClientBase; it passes the client to the base constructor.
 */
namespace BrariVan.Synapse.Client.Internal
{
    internal sealed class UntypedSynapseClient : ClientBase
    {
        public UntypedSynapseClient(ISynapseClient synapseClient) : base(synapseClient)
        {
        }
    }
}

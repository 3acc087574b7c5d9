/*
 * Config type for untyped clients, passing options straight to the generic ClientConfig base.
 */
namespace BrariVan.Synapse.Client.Untyped
{
    internal sealed class UntypedClientConfig : ClientConfig<ISynapseClient, UntypedClientConfig>
    {
        internal UntypedClientConfig(ClientOptions options) : base(options)
        {
        }
    }
}

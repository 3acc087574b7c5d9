/*
 * Builds an ISynapseJsOptions for a given integer identifier.
 */
namespace BrariVan.Synapse.WebBrowser
{
    public interface ISynapseJsOptionsFactory
    {
        ISynapseJsOptions Create(int identifier);
    }
}

/*
 * Creates an IActionHost for an application reference within the context named by contextId.
 */
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.WebBrowser.Internal
{
    internal interface ISynapseJsActionHostFactory
    {
        IActionHost Create(IApplicationReference applicationReference, string contextId);
    }
}

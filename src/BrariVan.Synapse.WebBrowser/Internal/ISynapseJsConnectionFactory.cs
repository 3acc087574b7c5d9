/*
 * Opens an ISynapseJsConnection for an application reference and context id asynchronously, and
 * takes a cancellation token so the caller can abandon the attempt.
 */
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.WebBrowser.Internal
{
    internal interface ISynapseJsConnectionFactory
    {
        Task<ISynapseJsConnection> Connect(IApplicationReference appReference, string contextId, CancellationToken cancellationToken);
    }
}

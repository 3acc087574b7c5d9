/*
 * Base handler contract; Completion lets callers await it without knowing the result type.
 */
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal interface IMessagingHandler
    {
        Task Completion { get; }
    }
}

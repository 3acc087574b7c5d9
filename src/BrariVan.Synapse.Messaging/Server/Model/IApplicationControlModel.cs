/*
 * Resolves an application connection request into a response asynchronously through a single
 * method.
 */
using System.Threading.Tasks;
using BrariVan.Synapse.Environment.Application;

namespace BrariVan.Synapse.Messaging.Server.Model
{
    internal interface IApplicationControlModel
    {
        Task<ApplicationConnectionResponse> ResolveConnectionAsync(ApplicationConnectionRequest request);
    }
}

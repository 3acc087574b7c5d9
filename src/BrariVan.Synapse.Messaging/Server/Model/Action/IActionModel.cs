using System.Threading.Tasks;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.Request.Action;

namespace BrariVan.Synapse.Messaging.Server.Model.Action
{
    /// <summary>
    /// Starts action calls and routes their replies back to the calls.
    /// </summary>
    internal interface IActionModel
    {
        Task<Response> StartInvocationAsync(IAction request, IApplicationConnection applicationConnection);
        Task<Response> CompleteInvocationAsync(IActionResult response, IApplicationConnection connection);
    }
}

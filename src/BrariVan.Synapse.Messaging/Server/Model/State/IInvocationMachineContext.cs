/*
 * Combines start state with request-response state, and adds the initial request and a count of
 * application starts.
 */
namespace BrariVan.Synapse.Messaging.Server.Model.State
{

    internal interface IInvocationMachineContext : IApplicationStartContext, IRequestResponseContext
    {
        BrariVan.Synapse.Messaging.Server.Model.Request.Request InitialRequest { get; set; }
        int ApplicationStartCount { get; set; }
    }
}

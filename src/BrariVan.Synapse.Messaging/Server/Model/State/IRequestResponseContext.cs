/*
 * Holds state machine context for one disposable request-response exchange: a settable Guid id,
 * request, response and timeout subscription, and a read-only source connection.
 */
using System;
using BrariVan.Synapse.Messaging.Server.StateMachine;

namespace BrariVan.Synapse.Messaging.Server.Model.State
{

    internal interface IRequestResponseContext : IMachineContext, IDisposable
    {
        Guid Id { get; set; }
        BrariVan.Synapse.Messaging.Server.Model.Request.Request Request { get; set; }
        BrariVan.Synapse.Messaging.Server.Model.Request.Response Response { get; set; }
        IApplicationConnection Source { get; }
        IDisposable TimeoutSubscription { get; set; }
    }

}
